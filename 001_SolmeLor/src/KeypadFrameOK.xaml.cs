/*
 * A numeric keypad laid out as a grid of digit, back, clear and OK buttons, which forwards every
 * press to a single bindable Command as a string. The constructor builds the XAML, then sizes the
 * cells on iOS and wires each button to KeyNumber. KeyNumber passes the button's parameter on
 * unchanged, so the consumer of Command decides what each key means.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolmeLor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class KeypadFrameOK : Grid
	{

        /// <summary>
        /// Backing store for Command with a default of null, so presses do nothing until a consumer
        /// binds or sets a command.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
        BindableProperty.Create<RalsaRio.HImageButton, ICommand>(
            p => p.Command, null);

        /// <summary>
        /// The one outlet for all key presses; handlers tell keys apart only by the string they
        /// receive.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public KeypadFrameOK ()
        {
			InitializeComponent ();

            // Must run after InitializeComponent, because the named rows, columns and buttons it
            // touches are created there.
            SetupKeypad();
        }

     
        void SetupKeypad()
        {
            RalsaRio.HCommon.Log(string.Format("KeypadFrameOK.....Screen Size : {0:d} x {1:d} ",
                App.ScreenWidth(), App.ScreenHeight()));

            // Only iOS is resized here; on other platforms the cell sizes from the XAML stay as
            // they are.
            if (Device.RuntimePlatform == "iOS")
            {
                // Square cells grow with screen width in steps. For example, a width of 450 fails
                // the first test and passes the second, giving 60-unit cells, so a 3 by 4 pad is
                // 180 wide and 240 tall.
                if (App.ScreenWidth() < 400)
                {
                    int width = 50;
                    col1.Width = width;
                    col2.Width = width;
                    col3.Width = width;
                    row1.Height = width;
                    row2.Height = width;
                    row3.Height = width;
                    row4.Height = width;
                }
                else if (App.ScreenWidth() < 500)
                {
                    int width = 60;
                    col1.Width = width;
                    col2.Width = width;
                    col3.Width = width;
                    row1.Height = width;
                    row2.Height = width;
                    row3.Height = width;
                    row4.Height = width;
                }
                else if (App.ScreenWidth() < 700)
                {
                    int width = 75;
                    col1.Width = width;
                    col2.Width = width;
                    col3.Width = width;
                    row1.Height = width;
                    row2.Height = width;
                    row3.Height = width;
                    row4.Height = width;
                }
                else
                {
                    int width = 90;
                    col1.Width = width;
                    col2.Width = width;
                    col3.Width = width;
                    row1.Height = width;
                    row2.Height = width;
                    row3.Height = width;
                    row4.Height = width;
                }
            }

            // Back, clear and OK go through the same path as the digits, each with its own command
            // parameter.
            BtnNum1.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNum2.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNum3.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNum4.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNum5.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNum6.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNum7.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNum8.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNum9.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNum0.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNumBack.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnNumClear.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
            BtnOK.Command = new Command<object>((t) =>
            {
                KeyNumber(t);
            });
        }

        void KeyNumber(object txt)
        {
            // The parameter must be non-null, since ToString is called on it before Command is
            // checked.
            String buttonTxt = txt.ToString();
            // With no command set, the press is dropped silently.
            if (Command != null)
            {
                Command.Execute(buttonTxt);
            }
        }
	}
}
