/*
 * Lets a member spend points. Keypad taps build an amount in Point. OK or CmdOK checks that amount
 * against the balance in PointCurrent and the minimum in PointAble, then sends use_point over the
 * socket and opens UsingPage. A tab command switches between the benefit view and a history view,
 * loading the history list from the server on the first switch. This class only reads Phone,
 * PointAble and PointCurrent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RalsaRio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace SolmeLor
{
    class UsePointViewModel : BaseViewModel
    {
        public UsePointViewModel(UsePointPage p)
        {
            Page = p;
        }

        /// <summary>
        /// Set on the first history load and never cleared here, so history is fetched at most once
        /// per view model.
        /// </summary>
        UsePointPage Page;
        bool IsLoadList = false;


        public string Phone { get; set; }


        public string PointAble { get; set; }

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


        private int _PointCurrent = 0;
        public string PointCurrent
        {
            get
            {
                return _PointCurrent.ToString("#,##0");
            }
            set
            {
                int num = RalsaRio.HCommon.Str2Int(value);
                _PointCurrent = num;

                OnPropertyChanged("PointCurrent");
            }
        }

        /// <summary>
        /// Holds the amount as plain digits. The getter re-parses them and adds separators, so
        /// '12345' reads as '12,345'.
        /// </summary>
        private string _Point = "0";
        public string Point
        {
            get
            {
                return int.Parse(_Point).ToString("#,##0");
            }
            set
            {
                int num = RalsaRio.HCommon.Str2Int(value);
                _Point = num.ToString();

                OnPropertyChanged("Point");
            }
        }

        public Command CmdKeypad => new Command((o) =>
        {
            string key = (string)o;
            switch (key)
            {
                case "Back":
                    // Compares the formatted text, so '0' means nothing has been entered.
                    if (Point == string.Empty || Point == "0")
                    {
                        return;
                    }

                    // Works on the raw digits rather than the formatted text, so '1234' becomes
                    // '123' without a stray separator.
                    Point = _Point.Remove(_Point.Length - 1);
                    break;
                case "Clear":
                    Point = "0";
                    break;
                case "OK":
                    Use();
                    break;
                default:
                    // Appends the key to the formatted text and leaves parsing of the result to
                    // Str2Int in the setter.
                    Point += key;
                    break;
            }
        });


        public Command CmdOK => new Command(() =>
        {
            Use();
        });


        /// <summary>
        /// IsUseTab follows the view shown after the switch, so each tap alternates between the
        /// benefit view and the history view, also when a second tap comes during the first load.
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
        /// Validates and sends a point spend; a zero amount does nothing.
        /// </summary>
        private void Use()
        {
            if (Point == "0")
                return;

            // Strips separators so that int.Parse can read the formatted values. For example,
            // 5,000 against a balance of 3,000 is rejected.
            string point = Point.Replace(",", "");
            string curr = PointCurrent.Replace(",", "");
            if (int.Parse(point) > int.Parse(curr))
            {
                RalsaRio.HUI.ShowError("보유 포인트를 확인하세요.");
                return;
            }

            // PointAble is compared with the balance, not the amount. With PointAble '1000' and a
            // balance of 500, any spend is refused.
            if(PointAble != null && PointAble != "")
            {
                if(int.Parse(PointAble) > int.Parse(curr))
                {
                    RalsaRio.HUI.ShowError(PointAble + "P 이상부터 사용가능 합니다.");
                    return;
                }
            }
            

            // The phone goes to the socket before the send. The modal push is not awaited.
            SocketService.Current.Phone = Phone;
            SocketService.Current.Send("use_point", int.Parse(point));
            Page.Navigation.PushModalAsync(new UsingPage());
        }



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

                // A false result leaves Lists empty, but CmdTab still switches to the history view
                // after the await.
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






        private bool _BtnTabSel = false;
        /// <summary>
        /// True while the history tab is selected, false on the benefit tab.
        /// </summary>
        public bool BtnTabSel
        {
            get { return _BtnTabSel; }
            set
            {
                _BtnTabSel = value;
                OnPropertyChanged("BtnTabSel");
            }
        }



        /// <summary>
        /// True while the benefit view is shown, meaning the next tab tap goes to history.
        /// </summary>
        bool IsUseTab = true;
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


    }
}
