/*
 * The base of HImageButton. The constructor attaches one tap gesture, and every tap goes through
 * the virtual OnTapped. OnTapped reads the virtual RestoreAfterTap to decide whether the pressed
 * image is undone, so a subclass can change either step.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace XLib.Renderer {
    /// <summary>
    /// An image that acts as a button: a tap shows ImgOn for a moment and runs Command with
    /// CommandParameter.
    /// </summary>
    public class EventImage : Image {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create (nameof (Command), typeof (ICommand), typeof (EventImage), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create (nameof (CommandParameter), typeof (object), typeof (EventImage), null);

        public static readonly BindableProperty ImgOnProperty =
            BindableProperty.Create (nameof (ImgOn), typeof (string), typeof (EventImage), null);

        public ICommand Command {
            get { return (ICommand) GetValue (CommandProperty); }
            set { SetValue (CommandProperty, value); }
        }

        public object CommandParameter {
            get { return GetValue (CommandParameterProperty); }
            set { SetValue (CommandParameterProperty, value); }
        }

        public string ImgOn {
            get { return (string) GetValue (ImgOnProperty); }
            set { SetValue (ImgOnProperty, value); }
        }

        public EventImage () {
            var tap = new TapGestureRecognizer ();
            tap.Tapped += (s, e) => OnTapped ();
            GestureRecognizers.Add (tap);
        }

        /// <summary>
        /// Whether the image goes back to its Source after ImgOn was shown.
        /// </summary>
        protected virtual bool RestoreAfterTap => true;

        protected virtual void OnTapped () {
            // With ImgOn null or empty, the picture never changes and only the command runs.
            if (!string.IsNullOrEmpty (ImgOn)) {
                // Kept before the swap, so the timer restores the image that was showing rather
                // than ImgOn.
                var source = Source;
                Source = ImgOn;
                // The timer fires once, 150 ms later, through Device.StartTimer on the main
                // thread. Its callback returns false so it does not repeat. When RestoreAfterTap
                // is false, ImgOn stays on screen.
                if (RestoreAfterTap)
                    Device.StartTimer (TimeSpan.FromMilliseconds (150), () => { Source = source; return false; });
            }
            // The command runs right after the swap, without waiting for the restore.
            if (Command != null && Command.CanExecute (CommandParameter))
                Command.Execute (CommandParameter);
        }
    }
}
