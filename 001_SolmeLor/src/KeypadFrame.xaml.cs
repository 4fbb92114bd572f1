/*
 * Builds a keypad grid of three columns and four rows whose cell size depends on screen width,
 * then wires twelve buttons (ten digits, back and clear) to one handler. That handler turns each
 * button's parameter into a string and forwards it to the bindable Command, so a host binds one
 * command to receive every key press.
 */
using System;
using System.Windows.Input;
using RalsaRio;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLib.Renderer;
using Image = Xamarin.Forms.Image;

namespace SolmeLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeypadFrame : Grid
    {
        #region ICommand : Command

        /// <summary>
        /// Host-bound command that receives every key as a string; while unset, presses are
        /// dropped.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Defaults to null and binds two-way.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create<HImageButton, ICommand>(
            p => p.Command,
            null,
            BindingMode.TwoWay);
        #endregion
        public KeypadFrame()
        {
            // Must run before SetupKeypad, because the row, column and button fields it uses come
            // from the XAML this call loads.
            InitializeComponent();

            SetupKeypad();
        }
        private void SetupKeypad()
        {
            HCommon.Log(string.Format("KeypadFrame.....Screen Size : {0:d} x {1:d} ",App.ScreenWidth(),App.ScreenHeight()));

            HCommon.Log("App.ScreenWidth() :"+App.ScreenWidth().ToString()); 
            
            // Cells stay square, with one size for every row and column: widths under 400 give 60,
            // under 500 give 70, under 700 give 90, else 100. For example, width 480 fails the
            // first test and passes the second, giving 70, so the grid is 210 wide and 280 tall.
            if (App.ScreenWidth() < 400)
            {
                int wh = 60;
                col1.Width = wh;
                col2.Width = wh;
                col3.Width = wh;
                row1.Height = wh;
                row2.Height = wh;
                row3.Height = wh;
                row4.Height = wh;
            }
            else  if (App.ScreenWidth() < 500)
            {
                int wh = 70;
                col1.Width = wh;
                col2.Width = wh;
                col3.Width = wh;
                row1.Height = wh;
                row2.Height = wh;
                row3.Height = wh;
                row4.Height = wh;
            }
            else if (App.ScreenWidth() < 700)
            {
                int wh = 90;
                col1.Width = wh;
                col2.Width = wh;
                col3.Width = wh;
                row1.Height = wh;
                row2.Height = wh;
                row3.Height = wh;
                row4.Height = wh;
            }else
            {
                int wh = 100;
                col1.Width = wh;
                col2.Width = wh;
                col3.Width = wh;
                row1.Height = wh;
                row2.Height = wh;
                row3.Height = wh;
                row4.Height = wh;
            }
             

            // Each button passes its own command parameter, so one handler serves digits, back and
            // clear alike.
            BtnNum1.Command = new Command(t => { KeyNumber(t); });
            BtnNum2.Command = new Command(t => { KeyNumber(t); });
            BtnNum3.Command = new Command(t => { KeyNumber(t); });
            BtnNum4.Command = new Command(t => { KeyNumber(t); });
            BtnNum5.Command = new Command(t => { KeyNumber(t); });
            BtnNum6.Command = new Command(t => { KeyNumber(t); });
            BtnNum7.Command = new Command(t => { KeyNumber(t); });
            BtnNum8.Command = new Command(t => { KeyNumber(t); });
            BtnNum9.Command = new Command(t => { KeyNumber(t); });
            BtnNum0.Command = new Command(t => { KeyNumber(t); });
            BtnNumBack.Command = new Command(t => { KeyNumber(t); });
            BtnNumClear.Command = new Command(t => { KeyNumber(t); });
        }

        void KeyNumber(Object txt)
        {
            // The parameter must be non-null, since ToString is called on it directly.
            var mval = txt.ToString();
            // If no Command is bound, the press is ignored.
            Command?.Execute(mval);
        }
    }
}
