/*
 * Drives the phone-number entry screen for saving points or stamps against the entry named by
 * TempID. Keypad taps build a dash-formatted phone number. OK asks the server about the member's
 * marketing status and shows the agreement grid or the marketing grid as needed; otherwise it goes
 * straight to Save. The agreement checkboxes, terms toggles and cancel popups find named grids and
 * buttons on the page and change their visibility or image. Save sends the phone and TempID, then
 * tells the socket the entry is finished and opens the point or stamp result page, or a cancel
 * page when the result is false.
 */
using System;
using System.Collections.Generic;
using RalsaRio;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace SolmeLor
{
    class PaySaveViewModel : BaseViewModel
    {
        public PaySaveViewModel(PaySavePointPage page)
        {
            Page = page;
        }

        /// <summary>
        /// The commands look up named grids and checkbox buttons on this page with FindByName; the
        /// constructor sets it once.
        /// </summary>
        PaySavePointPage Page;
        bool IsSaveing = false;

        /// <summary>
        /// Image sources swapped onto the check_1 to check_3 buttons as each agreement box is
        /// toggled.
        /// </summary>
        string _CheckImg = "btn_agreement_checkbox_marked_s.png";
        string _UnCheckImg = "btn_agreement_checkbox_blank2_s.png";
        /// <summary>
        /// TextImage picks one of these header images: the point one for point shops, the stamp one
        /// otherwise.
        /// </summary>
        string _TxtPoint = "img_temp_point.png";
        string _TxtStamp = "img_temp_stamp.png";


        /// <summary>
        /// Starting text of the phone field. A field initializer bypasses the setter, so this value
        /// shows as given until the first edit.
        /// </summary>
        string phone = Urls.DISPLAY_PHONE;

        public string Phone
        {
            get { return phone; }
            // Strips dashes and, for at most 11 digits, re-inserts them in 3-3-4 or 3-4-4 groups.
            // Longer input is dropped without notification, which is how the keypad caps entry at
            // 11 digits.
            set
            {
                string str = value.Replace("-", "");
                if (str.Length > 11)
                {
                    return;
                }

                phone = str;

                // Each later check overwrites the one before, so only the longest matching layout
                // survives: '010' becomes '010-', '0101234' becomes '010-123-4', '0101234567'
                // becomes '010-123-4567' and '01012345678' becomes '010-1234-5678'.
                if (str.Length > 2)
                {
                    phone = str.Substring(0, 3) + "-" + str.Substring(3);
                }

                if (str.Length > 6)
                {
                    phone = str.Substring(0, 3) + "-" + str.Substring(3, 3) + "-" + str.Substring(6);
                }

                if (str.Length > 10)
                {
                    phone = str.Substring(0, 3) + "-" + str.Substring(3, 4) + "-" + str.Substring(7);
                }

                OnPropertyChanged("Phone");
            }
        }

        public string TempID { get; set; }

        /// <summary>
        /// Unit suffix shown after counts: 'p' for point shops, otherwise the stamp counter word.
        /// </summary>
        public string CountText
        {
            get
            {
				if (ShopService.Shop.IsPoint)
					return "p";
                return "개";
            }
        }

        public string TextImage
        {
            get
            {
                if (ShopService.Shop.IsPoint)
                    return _TxtPoint;

                return _TxtStamp; 
            }
        }

        private int _Count = 0;
        /// <summary>
        /// Stored as an int; the getter adds thousands separators, so setting '1500' reads back as
        /// '1,500'.
        /// </summary>
        public string Count
        {
            get
            {
                return _Count.ToString("#,##0");
            }
            set
            {
                int num = HCommon.Str2Int(value);
                _Count = num;

                OnPropertyChanged("Count");
            }
        }

        /// <summary>
        /// Commands are expression-bodied, so each read builds a new Command. This one abandons the
        /// entry: it sends temp_cancel on the socket and returns to the main page.
        /// </summary>
        public Command CmdTempClose => new Command(() =>
        {
            SocketService.Current.Send("temp_cancel", 0);
            App.ViewMaingPage();
        });

        /// <summary>
        /// The key arrives as the command parameter string. Any key other than Back, Clear or OK is
        /// appended as text and then goes through the Phone setter's formatting and 11-digit cap.
        /// </summary>
        public Command CmdKeypad => new Command((o) =>
        {
            string key = (string)o;
            switch (key)
            {
                case "Back":
                    if (Phone == string.Empty)
                    {
                        return;
                    }

                    // Dropping the last character and re-running the setter removes a digit. When
                    // that character is a trailing dash, as in '010-', the setter adds it back, so
                    // the field stays '010-'.
                    Phone = Phone.Remove(Phone.Length - 1);
                    break;
                case "Clear":
                    // Resets the field to the three-digit prefix with its dash, the same form the
                    // setter produces for three digits.
                    Phone = "010-";
                    break;
                case "OK":
                    // At least 12 characters means at least 10 digits once the dashes are counted:
                    // '010-123-4567' passes, '010-123-456' does not.
                    if(Phone.Length < 12)
                    {
                        RalsaRio.HUI.ShowError("핸드폰번호를 정확히 입력하세요.");
                        break;
                    }
                    UserAgreeCheckAsync();
                    break;
                default:
                    Phone += key;
                    break;
            }
        });


        /// <summary>
        /// Asks the server about the marketing status for Phone and chooses what happens next: an
        /// error message, the agreement grid, the marketing grid, or an immediate Save. Because the
        /// method is async void, the keypad command does not wait for it.
        /// </summary>
        private async void UserAgreeCheckAsync()
        {
            HUI.ShowLoading();

            string url = Urls.MEMBER_MARKETING;

            var dic = new RalsaRio.HDic();
            dic.Add("id", ShopService.Shop.ID);
            dic.Add("auth_code", ShopService.Shop.AuthCode);
            dic.Add("phone", Phone);

            // The loading indicator stays up during the request. It is hidden only after the reply
            // parses, or in the catch.
            var rec = await HNet.HTTPGet(url, dic);
            HCommon.Log("마케팅 정보 수신 여부 확인 : " + rec);

            try
            {
                var obi = HCommon.Json(rec);

                HUI.HideLoading();

                // The checks run in order. A false result stops with the server's msg. A new
                // member sees the full agreement grid. An existing member who has not agreed sees
                // only the marketing grid. Only a member who passes all three reaches Save below.
                if(!(bool)obi["result"])
                {
                    HUI.ShowError((string)obi["msg"]);
                    return;
                }

                if((bool)obi["is_new"])
                {
                    var tab = Page.FindByName<Grid>("grid_agreement");
                    tab.IsVisible = true;
                    return;
                }

                if (!(bool)obi["is_agree"])
                {
                    var tab = Page.FindByName<Grid>("grid_marketing");
                    tab.IsVisible = true;
                    return;
                }

            }
            catch (Exception ex)
            {
                // Any exception from parsing the reply or reading its fields ends the flow here
                // without saving.
                HCommon.Log("UserAgreeCheckAsync err : " + ex.Message);
                HUI.HideLoading();
                HUI.Alert("오류가 발생했습니다.");
                return;
            }

            // Reached only when the member is neither new nor unagreed. The agreement and
            // marketing paths reach Save later through SetMarketingAgreeAsync.
            Save();
        }
        



        /// <summary>
        /// The three terms toggles each flip their own flag, but all of them drive the same
        /// grid_hide. Its visibility follows whichever toggle was tapped last.
        /// </summary>
        public Command CmdTerms1 => new Command((o) =>
        {
            ShowTerms1 = !ShowTerms1;
            var tab = Page.FindByName<Grid>("grid_hide");
            tab.IsVisible = ShowTerms1;
        });

        /// <summary>
        /// Raises change notifications for bindings; the commands also set grid visibility
        /// directly.
        /// </summary>
        private bool _ShowTerms1 = false;
        public bool ShowTerms1
        {
            get { return _ShowTerms1; }
            set
            {
                _ShowTerms1 = value;
                OnPropertyChanged("ShowTerms1");
            }
        }

        public Command CmdTerms2 => new Command((o) =>
        {
            ShowTerms2 = !ShowTerms2;
            var tab = Page.FindByName<Grid>("grid_hide");
            tab.IsVisible = ShowTerms2;
        });

        private bool _ShowTerms2 = false;
        public bool ShowTerms2
        {
            get { return _ShowTerms2; }
            set
            {
                _ShowTerms2 = value;
                OnPropertyChanged("ShowTerms2");
            }
        }

        public Command CmdTerms3 => new Command((o) =>
        {
            ShowTerms3 = !ShowTerms3;
            var tab = Page.FindByName<Grid>("grid_hide");
            tab.IsVisible = ShowTerms3;
        });

        private bool _ShowTerms3 = false;
        public bool ShowTerms3
        {
            get { return _ShowTerms3; }
            set
            {
                _ShowTerms3 = value;
                OnPropertyChanged("ShowTerms3");
            }
        }

        /// <summary>
        /// Flips the first agreement box and swaps its button image to match. CmdAgreeBtnOk reads
        /// the flag.
        /// </summary>
        public Command CmdAgreeCheck1 => new Command((o) =>
        {
            Checked1 = !Checked1;
            if (Checked1)
            {
                var check_1 = Page.FindByName<HImageButton>("check_1");
                check_1.Source = _CheckImg;
            }
            else
            {
                var check_1 = Page.FindByName<HImageButton>("check_1");
                check_1.Source = _UnCheckImg;
            }
        });

        private bool _Checked1 = false;
        public bool Checked1
        {
            get { return _Checked1; }
            set
            {
                _Checked1 = value;
                OnPropertyChanged("Checked1");
            }
        }

        /// <summary>
        /// Same toggle for the second box and its check_2 button.
        /// </summary>
        public Command CmdAgreeCheck2 => new Command((o) =>
        {
            Checked2 = !Checked2;
            if (Checked2)
            {
                var check_2 = Page.FindByName<HImageButton>("check_2");
                check_2.Source = _CheckImg;
            }
            else
            {
                var check_2 = Page.FindByName<HImageButton>("check_2");
                check_2.Source = _UnCheckImg;
            }
        });

        private bool _Checked2 = false;
        public bool Checked2
        {
            get { return _Checked2; }
            set
            {
                _Checked2 = value;
                OnPropertyChanged("Checked2");
            }
        }

        /// <summary>
        /// Same toggle for the third box and its check_3 button.
        /// </summary>
        public Command CmdAgreeCheck3 => new Command((o) =>
        {
            Checked3 = !Checked3;
            if (Checked3)
            {
                var check_3 = Page.FindByName<HImageButton>("check_3");
                check_3.Source = _CheckImg;
            }
            else
            {
                var check_3 = Page.FindByName<HImageButton>("check_3");
                check_3.Source = _UnCheckImg;
            }
        });

        private bool _Checked3 = false;
        public bool Checked3
        {
            get { return _Checked3; }
            set
            {
                _Checked3 = value;
                OnPropertyChanged("Checked3");
            }
        }

        /// <summary>
        /// Moves on to the marketing question only when all three boxes are checked. Otherwise it
        /// opens the grid_agreement_ok popup, which CmdAgreePopupOK closes. Neither path hides the
        /// agreement grid.
        /// </summary>
        public Command CmdAgreeBtnOk => new Command((o) =>
        {
            if(Checked1 && Checked2 && Checked3)
            {
                var tab = Page.FindByName<Grid>("grid_marketing");
                tab.IsVisible = true;
                return;
            }

            var tab2 = Page.FindByName<Grid>("grid_agreement_ok");
            tab2.IsVisible = true;
        });

        public Command CmdAgreePopupOK => new Command((o) =>
        {
            var tab2 = Page.FindByName<Grid>("grid_agreement_ok");
            tab2.IsVisible = false;
        });



        /// <summary>
        /// Opens a confirm popup. CmdAgreePopupCalcelYes abandons the entry the same way
        /// CmdTempClose does; CmdAgreePopupCalcelNo only closes the popup.
        /// </summary>
        public Command CmdAgreeBtnCancel => new Command((o) =>
        {
            var tab = Page.FindByName<Grid>("grid_agreement_calcel");
            tab.IsVisible = true;
        });

        /// <summary>
        /// The lambda is async but awaits nothing. It hides the popup before sending temp_cancel
        /// and leaving.
        /// </summary>
        public Command CmdAgreePopupCalcelYes => new Command(async (o) =>
        {
            var tab = Page.FindByName<Grid>("grid_agreement_calcel");
            tab.IsVisible = false;

            SocketService.Current.Send("temp_cancel", 0);
            App.ViewMaingPage();
        });

        public Command CmdAgreePopupCalcelNo => new Command((o) =>
        {
            var tab = Page.FindByName<Grid>("grid_agreement_calcel");
            tab.IsVisible = false;
        });

        /// <summary>
        /// Both answers are recorded, and both continue to Save.
        /// </summary>
        public Command CmdMarketingYes => new Command((o) =>
        {
            SetMarketingAgreeAsync("Y");
        });

        public Command CmdMarketingNo => new Command((o) =>
        {
            SetMarketingAgreeAsync("N");
        });

        /// <summary>
        /// Sends the marketing answer ('Y' or 'N') for Phone, logs the reply and then calls Save
        /// whatever the reply holds, so a failed update still leads to a save.
        /// </summary>
        private async void SetMarketingAgreeAsync(string val)
        {
            string url = Urls.MEMBER_MARKETING_AGREE;

            var dic = new RalsaRio.HDic();
            dic.Add("id", ShopService.Shop.ID);
            dic.Add("auth_code", ShopService.Shop.AuthCode);
            dic.Add("phone", Phone);
            dic.Add("is_agree", val);

            var rec = await HNet.HTTPGet(url, dic);
            HCommon.Log("마케팅 정보 수신 여부 변경 : " + rec);

            Save();
        }



        /// <summary>
        /// Final step of every path that saves. It sends the phone and TempID, then picks a result
        /// page from the shop type and the result flag.
        /// </summary>
        private async void Save()
        {
            // A second tap while the first request is going out sends nothing more.
            if (IsSaveing)
                return;
            IsSaveing = true;

            // Starts from the shop's auth fields and adds the phone and the entry id.
            var dic = ShopService.Instance.AuthInfo();
            dic["phone"] = Phone;
            dic["temp_id"] = TempID;

            var rec = await HNet.HTTPGet(Urls.TEMP_REALSAVE, dic, true);
            // A null reply is treated as a network failure. The alert is shown on the UI thread,
            // and the app returns to the main page once the alert is dismissed.
            if(rec == null)
            {
                Device.BeginInvokeOnMainThread(async() =>
                {                  
                    await RalsaRio.HUI.AlertASync("인터넷 오류가 발생하였습니다.");
                    App.ViewMaingPage();
                });
                
                return;
            }

            try
            {
                var obi = HCommon.Json(rec);
                // Both shop types read point and total_point from the same reply; only the target
                // view model differs.
                if (ShopService.Shop.IsPoint)
                {
                    if ((bool)obi["result"])
                    {
                        var bind = new SavePointViewModel();

                        bind.Point = ((int)obi["point"]).ToString();
                        bind.PointTotal = ((int)obi["total_point"]).ToString();

                        // The phone is set on the socket before temp_finish is sent, and only on
                        // success.
                        SocketService.Current.Phone = Phone;
                        SocketService.Current.Send("temp_finish", 0);

                        var page = new SavePointPage();
                        page.BindingContext = bind;

                        await App.getPage().Navigation.PushModalAsync(page);
                        return;
                    }
                    else
                    {
                        // On a false result SaveCancelPage is shown. Its UseCancelViewModel
                        // returns to the main page after three seconds.
                        var page = new SaveCancelPage();
                        var bind = new UseCancelViewModel();

                        page.BindingContext = bind;

                        await App.getPage().Navigation.PushModalAsync(page);
                        return;
                    }
                }
                else
                {
                    if ((bool)obi["result"])
                    {
                        var bind = new SaveStampViewModel();

                        bind.Count = ((int)obi["point"]).ToString();
                        bind.StampTotal = ((int)obi["total_point"]).ToString();

                        SocketService.Current.Phone = Phone;
                        SocketService.Current.Send("temp_finish", 0);

                        // Builds the benefit summary from a second request for the member's stamp
                        // benefits: the first item's name plus a count of the rest.
                        string benefit = "";
                        int benefit_count = 0;

                        var dic2 = ShopService.Instance.AuthInfo();
                        dic2["phone"] = Phone;
                        dic2["shop"] = ShopService.Shop.ID;

                        // temp_finish has already been sent at this point. A failure here still
                        // lands in the catch, which returns to the main page without showing the
                        // stamp result page.
                        var rec2 = await HNet.HTTPGet(Urls.MEMBER_STAMP, dic2);
                        var obi2 = HCommon.Json(rec2);

                        var obj2 = (IEnumerable<JToken>)obi2["list"];
                        foreach (JToken jb in obj2)
                        {
                            if (benefit == "")
                                benefit = (string)jb["name"];
                            else
                                benefit_count++;
                        }

                        // Example: three benefits give the first name followed by " 외 2개"; one
                        // benefit gives its name alone; an empty list leaves Benefit empty.
                        if (benefit_count == 0)
                            bind.Benefit = benefit;
                        else
                            bind.Benefit = (benefit + string.Format(" 외 {0:d}개", benefit_count));

                        var page = new SaveStampPage();
                        page.BindingContext = bind;

                        await App.getPage().Navigation.PushModalAsync(page);
                        return;
                    }
                    else
                    {
                        var page = new SaveCancelPage();
                        var bind = new UseCancelViewModel();

                        page.BindingContext = bind;

                        await App.getPage().Navigation.PushModalAsync(page);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the stamp benefit request, is logged and
                // alerted, and the app returns to the main page.
                HCommon.Log("Save err : " + ex.Message);
                await RalsaRio.HUI.AlertASync("오류가 발생했습니다.");
                App.ViewMaingPage();
            }
        }


    }
}
