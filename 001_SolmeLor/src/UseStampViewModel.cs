/*
 * Lets a member redeem one stamp benefit. Picking an item from Items checks it and unchecks the
 * rest. CmdOK then sends the selected item over the socket and opens UsingPage. The tab toggle and
 * the one-time history load work as on the points page, filling Lists from the shop's member
 * history. This class only reads Phone and only exposes TotalStamp.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using RalsaRio;

namespace SolmeLor
{
    class UseStampViewModel : BaseViewModel
    {
        public UseStampViewModel(UseStampPage page)
        {
            Page = page;
        }

        UseStampPage Page;
        /// <summary>
        /// Becomes true on the first history load and is never cleared here, so the history request
        /// runs at most once.
        /// </summary>
        bool IsLoadList;

        public string Phone { get; set; }

        private ObservableCollection<StampBenefit> _Items = new ObservableCollection<StampBenefit>();
        public ObservableCollection<StampBenefit> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
                OnPropertyChanged("Items");
            }
        }

        private ObservableCollection<History> _Lists = new ObservableCollection<History>();
        public ObservableCollection<History> Lists
        {
            get { return _Lists; }
            set
            {
                _Lists = value;
                OnPropertyChanged("Lists");
            }
        }

        /// <summary>
        /// Auto-property with no change notification, so bindings only pick up a value that is set
        /// before they read it.
        /// </summary>
        public string TotalStamp { get; set; }

        private StampBenefit _ItemSelect;
        public StampBenefit ItemSelect
        {
            get { return _ItemSelect; }
            // Checks the new selection and unchecks any item that was checked, so one checkmark
            // shows. CheckImg is raised on the selected item and on each item that loses its
            // check. Setting null unchecks everything.
            set
            {
                _ItemSelect = value;

                foreach (StampBenefit item in Items)
                {
                    if (item == ItemSelect)
                    {
                        item.Checked = true;
                        item.OnPropertyChanged("CheckImg");
                        continue;
                    }
                    if (item.Checked)
                    {
                        item.Checked = false;
                        item.OnPropertyChanged("CheckImg");
                        continue;
                    }
                }


                HCommon.Log(value);
            }
        }



        public Command CmdOK => new Command(() =>
        {
            // Without a selection the tap does nothing.
            if (ItemSelect == null)
            {
                return;
            }

            SocketService.Current.Phone = Phone;
            // The phone is set on the socket first so the stamp use goes out for that member. The
            // modal push is not awaited.
            SocketService.Current.SendUseStamp(ItemSelect);

            App.getPage().Navigation.PushModalAsync(new UsingPage());
        });




        private bool _ViewBenefit = true;
        public bool ViewBenefit
        {
            get { return _ViewBenefit; }
            set
            {
                _ViewBenefit = value;
                OnPropertyChanged("ViewBenefit");
            }
        }

        private bool _ViewHistory = false;
        public bool ViewHistory
        {
            get { return _ViewHistory; }
            set
            {
                _ViewHistory = value;
                OnPropertyChanged("ViewHistory");
            }
        }



        /// <summary>
        /// True while the history tab is selected.
        /// </summary>
        private bool _BtnTabSel = false;
        public bool BtnTabSel
        {
            get { return _BtnTabSel; }
            set
            {
                _BtnTabSel = value;
                OnPropertyChanged("BtnTabSel");
            }
        }


        bool IsUseTab = true;
        /// <summary>
        /// Same toggle as the points page: history loads on the first switch, and IsUseTab follows
        /// the view shown after each tap.
        /// </summary>
        public Command CmdTab => new Command(async () =>
        {
            if(IsUseTab)
            {
                await LoadList();
                ViewBenefit = false;
                ViewHistory = true;
                BtnTabSel = true;
            }
            else
            {
                ViewBenefit = true;
                ViewHistory = false;
                BtnTabSel = false;
            }
            IsUseTab = !ViewHistory;
        });

        /// <summary>
        /// Fetches the member's history for this shop and appends each list entry, deserialized as
        /// History, to Lists.
        /// </summary>
        private async Task LoadList()
        {
            if (IsLoadList)
                return;
            IsLoadList = true;

            HUI.ShowLoading();

            var dic = ShopService.Instance.AuthInfo();
            dic["phone"] = Phone;
            dic["shop"] = ShopService.Shop.ID;

            var rec = await HNet.HTTPGet(Urls.MEMBER_HISTORY, dic, true);
            if (rec == null)
            {
                // On a network failure the loading indicator is hidden before the app returns to
                // the main page.
                HUI.HideLoading();
                App.ViewMaingPage();
                return;
            }

            try
            {
                var obi = HCommon.Json(rec);

                HUI.HideLoading();

                // A false result leaves Lists empty, but the tab still switches to history.
                if (!(bool)obi["result"])
                    return;

                var obj = (IEnumerable<JToken>)obi["list"];
                foreach (JToken jb in obj)
                {
                    var h = JsonConvert.DeserializeObject<History>(jb.ToString());
                    Lists.Add(h);
                }

                OnPropertyChanged("Lists");
            }
            catch (Exception ex)
            {
                HCommon.Log("LoadList err : " + ex.Message);
                HUI.HideLoading();
            }
        }
    }
}
