/*
 * Tappable Forms controls. HImageButton extends EventImage's tap handling with a selected look and
 * a choice to keep the pressed image. HLabel adds the same command-on-tap to a label. FitLabel
 * carries a line limit, and TransparentWebView clears its background. Each tap goes through a
 * TapGestureRecognizer added when the control is built, and a command runs only when it is set and
 * CanExecute allows it.
 */
using System.Windows.Input;
using Xamarin.Forms;
using XLib.Renderer;

namespace RalsaRio
{
    /// <summary>
    /// An image button: a tap runs Command with CommandParameter and shows ImgOn, which stays when
    /// Recovery is false; ImgSelect is shown while Selected.
    /// </summary>
    public class HImageButton : EventImage
    {
        /// <summary>
        /// Two-way by default, so setting Selected from code also updates a bound source. Each
        /// change re-runs ShowSelected.
        /// </summary>
        public static readonly BindableProperty SelectedProperty =
            BindableProperty.Create(nameof(Selected), typeof(bool), typeof(HImageButton), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((HImageButton)b).ShowSelected());

        /// <summary>
        /// Changing ImgSelect also re-runs ShowSelected, so it does not matter whether Selected or
        /// ImgSelect is set first.
        /// </summary>
        public static readonly BindableProperty ImgSelectProperty =
            BindableProperty.Create(nameof(ImgSelect), typeof(string), typeof(HImageButton), null,
                propertyChanged: (b, o, n) => ((HImageButton)b).ShowSelected());

        /// <summary>
        /// Defaults to true, so an HImageButton that does not set it flashes ImgOn like a plain
        /// EventImage.
        /// </summary>
        public static readonly BindableProperty RecoveryProperty =
            BindableProperty.Create(nameof(Recovery), typeof(bool), typeof(HImageButton), true);

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public string ImgSelect
        {
            get { return (string)GetValue(ImgSelectProperty); }
            set { SetValue(ImgSelectProperty, value); }
        }

        public bool Recovery
        {
            get { return (bool)GetValue(RecoveryProperty); }
            set { SetValue(RecoveryProperty, value); }
        }

        /// <summary>
        /// EventImage reads this on each tap. With Recovery false, the image stays on ImgOn after a
        /// tap until Source is set again, for example by ShowSelected.
        /// </summary>
        protected override bool RestoreAfterTap => Recovery;

        /// <summary>
        /// The Source shown before the first selection, kept so that deselecting can put it back.
        /// </summary>
        ImageSource NormalSource;

        void ShowSelected()
        {
            // Without an ImgSelect, Selected changes nothing on screen.
            if (string.IsNullOrEmpty(ImgSelect))
                return;
            // Captured only while still null, at the first call that has an ImgSelect. With Source
            // a.png and ImgSelect b.png, selecting shows b.png and deselecting shows a.png again.
            if (NormalSource == null)
                NormalSource = Source;
            Source = Selected ? ImgSelect : NormalSource;
        }
    }

    /// <summary>
    /// A label that runs Command with CommandParameter when tapped.
    /// </summary>
    public class HLabel : Label
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(HLabel), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(HLabel), null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public HLabel()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // A null Command, or CanExecute returning false, makes the tap do nothing.
                if (Command != null && Command.CanExecute(CommandParameter))
                    Command.Execute(CommandParameter);
            };
            GestureRecognizers.Add(tap);
        }
    }

    /// <summary>
    /// A label whose text the Android renderer fits to its size, on at most MaxLine lines.
    /// </summary>
    public class FitLabel : Label
    {
        /// <summary>
        /// Defaults to a single line.
        /// </summary>
        public static readonly BindableProperty MaxLineProperty =
            BindableProperty.Create(nameof(MaxLine), typeof(int), typeof(FitLabel), 1);

        public int MaxLine
        {
            get { return (int)GetValue(MaxLineProperty); }
            set { SetValue(MaxLineProperty, value); }
        }
    }

    /// <summary>
    /// A web view with a transparent background, for HTML on a coloured panel.
    /// </summary>
    public class TransparentWebView : WebView
    {
        public TransparentWebView()
        {
            BackgroundColor = Color.Transparent;
        }
    }
}
