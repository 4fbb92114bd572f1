/*
 * Backs the shop display page. LoadImage copies the current shop's images, its display text or
 * image, and its benefit HTML from ShopService into bindable properties. It then registers the
 * shop with the socket service, tells the page it has loaded, and starts a five-second timer.
 * TimerBack uses that timer to move CurPostion through Imgs in a loop. WebView joins the base
 * display HTML with the benefit HTML, and the two commands open the save and use pages modally,
 * each guarded by its own busy flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;
using RalsaRio;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;

namespace SolmeLor
{
    class DisplayViewModel : BaseViewModel
    {
        private DisplayPage Page;
        private string _BASE_HTML = Strings.HTML_DISPLAY;
        private ObservableCollection<string> _imgs = new ObservableCollection<string>();
        private string _DisplayImage = string.Empty;
        private string _DisplayText = string.Empty;
        private int PageLoop = 0;
        private bool _IsUseBusy = false;
        private bool _IsSaveBusy = false;
        private int _CurPostion = 0;
        private bool _DisplayImageVisable = false;
        private bool _DisplayTextVisable = false;
        private string BenefitHTML;

        public DisplayViewModel(DisplayPage page)
        {
            Page = page;
        }

        /// <summary>
        /// Written by TimerBack on each tick that has at least two images. The setter raises a
        /// change notification even when the value does not change.
        /// </summary>
        public int CurPostion
        {
            get { return _CurPostion; }
            set
            {
                _CurPostion = value;
                OnPropertyChanged("CurPostion");
            }
        }

        /// <summary>
        /// Each read builds a new source from the base HTML plus BenefitHTML. Before LoadImage sets
        /// BenefitHTML it is null, so the result is the base HTML alone. Assigning to this property
        /// does nothing, and no change notification is raised for it.
        /// </summary>
        public HtmlWebViewSource WebView
        {
            get
            {
                return new HtmlWebViewSource() { Html = _BASE_HTML + BenefitHTML};
            }

            set
            {

            }
        }

        public ObservableCollection<string> Imgs
        {
            get { return _imgs; }
            set
            {
                _imgs = value;
                OnPropertyChanged("Imgs");
            }
        }


        public bool DisplayImageVisable
        {
            get { return _DisplayImageVisable; }

            set
            {
                _DisplayImageVisable = value;
                OnPropertyChanged("DisplayImageVisable");
            }
        }

        public bool DisplayTextVisable
        {
            get { return _DisplayTextVisable; }

            set
            {
                _DisplayTextVisable = value;
                OnPropertyChanged("DisplayTextVisable");
            }
        }

        public string DisplayImage
        {
            get { return _DisplayImage; }

            set
            {
                _DisplayImage = value;
                OnPropertyChanged("DisplayImage");
            }
        }

        public string DisplayText
        {
            get { return _DisplayText; }

            set
            {
                _DisplayText = value;
                OnPropertyChanged("DisplayText");
            }
        }


        // Button
        public Command CmdSave
        {
            get
            {
                // The busy flag drops further taps while the page is being pushed, and is cleared
                // once it is shown, so the button works again when the page is closed.
                return new Command(async () =>
                {
                    if (_IsSaveBusy)
                        return;
                    _IsSaveBusy = true;
                    await Page.Navigation.PushModalAsync(new SavePage());
                    _IsSaveBusy = false;
                });
            }
        }

        /// <summary>
        /// Uses the same guard as CmdSave but with its own flag, so a pending save push does not
        /// block this button.
        /// </summary>
        public Command CmdUse
        {
            get
            {
                return new Command(async () =>
                {
                    if (_IsUseBusy)
                        return;
                    _IsUseBusy = true;
                    await Page.Navigation.PushModalAsync(new UsePage());
                    _IsUseBusy = false;
                });
            }
        }

        public void LoadImage()
        {
            // Reading Current creates the socket service on first use, and setting Shop emits the
            // shop registration at once.
            SocketService.Current.Shop = ShopService.Shop.ID;

            // Images are appended to the existing collection without clearing it; the local list
            // is only used for its count.
            var arr = new List<String>();
            foreach (var url in ShopService.Shop.Images)
            {
                arr.Add(url);
                _imgs.Add(url);
            }
            // With no images, Imgs becomes null without a change notification, and TimerBack then
            // stops at its first tick.
            if (arr.Count > 0)
            {
                OnPropertyChanged("Imgs");
            }
            else
            {
                _imgs = null;
            }

            // An empty DisplayImage selects text mode. Only the chosen pair of properties is set,
            // and the other pair keeps its previous values.
            if (ShopService.Shop.DisplayImage == string.Empty)
            {
                DisplayTextVisable = ShopService.Shop.DisplayTextVisable;
                DisplayText = ShopService.Shop.DisplayText;
            }
            else
            {
                DisplayImageVisable = ShopService.Shop.DisplayImageVisable;
                DisplayImage = ShopService.Shop.DisplayImage;
            }

            this.BenefitHTML = ShopService.Shop.BenefitHTML;
            this.Page.Loaded();

            // Each call starts its own timer, which keeps firing while TimerBack returns true.
            Device.StartTimer(new TimeSpan(0, 0, 5), TimerBack);
        }


        /// <summary>
        /// Returning false ends the Xamarin timer for good, so with fewer than two images the
        /// position never advances. Example with three images: position 2 becomes 3, which is past
        /// the last index 2, so it wraps to 0.
        /// </summary>
        bool TimerBack()
        {
            if (Imgs == null || Imgs.Count < 2)
                return false;

            PageLoop = CurPostion;
            PageLoop++;
            if (PageLoop > Imgs.Count - 1)
            {
                PageLoop = 0;
            }
            CurPostion = PageLoop;
            return true;
        }
    }
}
