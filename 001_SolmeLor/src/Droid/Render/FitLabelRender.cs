/*
 * Registers an Android renderer for FitLabel that attaches an autofit helper to the native text
 * view so its text shrinks to fit. Each element change builds a new helper, sets max lines from
 * MaxLine, and picks a max text size from the current text length; later MaxLine changes update
 * the same helper.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(RalsaRio.FitLabel), typeof(SolmeLor.Droid.Render.FitLabelRender))]

namespace SolmeLor.Droid.Render
{
    using Android.Content;
    using Grantland.Widget;
    using RalsaRio;
    using System.ComponentModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    class FitLabelRender : LabelRenderer
    {
        AutofitHelper label;

        public FitLabelRender(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            label = AutofitHelper.Create(Control);

            label.SetEnabled(true);

            if (e.NewElement != null)
            {
                var customLabel = e.NewElement as FitLabel;

                label.SetMaxLines(customLabel.MaxLine);
            }

            // A 15-character text gets a 36 cap, while 16 or more characters get 20.
            if (Control.Text.Length < 16)
            {
                label.SetMaxTextSize(36);
            }
            else
            {
                label.SetMaxTextSize(20);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The helper is created only in OnElementChanged, so changes arriving before then are
            // skipped.
            if (e.PropertyName == FitLabel.MaxLineProperty.PropertyName && label != null)
            {
                var customLabel = Element as FitLabel;

                label.SetMaxLines(customLabel.MaxLine);
            }
        }
    }
}
