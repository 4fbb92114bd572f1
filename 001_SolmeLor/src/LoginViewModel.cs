/*
 * Drives the login screen, where a phone number and a four-digit code are typed on an on-screen
 * keypad, a code is requested and then checked over HTTP, and on success the shop's display data
 * is fetched before the main page becomes DisplayPage. IsFocusPhone is set by the focus commands
 * and decides whether keypad presses edit the phone or the code. BtnSubAdminSelect switches both
 * the request and the check to the second pair of endpoints. ExeLogin and AutoLogin both fill
 * ShopService.Shop and then call ViewDisplayPageAsync, which reads its ID and AuthCode, so Shop
 * must be set first. Credentials are kept in Preferences for the next start only when
 * SelectAutoLogin was on at login.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RalsaRio;
using Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace SolmeLor
{
    internal class LoginViewModel : BaseViewModel
    {
        LoginPage Page;

        public LoginViewModel(LoginPage obj)
        {
            Page = obj;
        }

        /// <summary>
        /// Restores a session from the Preferences keys that ExeLogin writes when SelectAutoLogin
        /// is on. If the flag is off or the stored ID or code is empty, it returns and leaves the
        /// login screen as it is. The Shop it builds carries only ID and AuthCode, and
        /// ViewDisplayPageAsync adds the display fields.
        /// </summary>
        public async void AutoLogin()
        {
            bool autoLogin = Preferences.Get(Strings.KEY_USE_AUTO_LOGIN, false);
            if(autoLogin == false)
            {
                return;
            }

            string id = Preferences.Get(Strings.KEY_LOGIN_ID, string.Empty);
            if(id == string.Empty)
            {
                return;
            }

            string auth = Preferences.Get(Strings.KEY_LOGIN_CODE, string.Empty);
            if(auth == string.Empty)
            {
                return;
            }

            ShopService.Shop = new Shop()
            {
                AuthCode = auth,
                ID = id
            };


            ViewDisplayPageAsync();
        }

        /// <summary>
        /// Chooses what CmdKeypad edits: true for the phone, false for the code. It starts as true,
        /// matching the initial PhoneFocus color, and only CmdPhoneFocus and FocusSMS change it.
        /// </summary>
        private bool IsFocusPhone = true;
        string phone = Urls.DISPLAY_PHONE;
        public string Phone
        {
            get
            {
                return phone;
            }
            set
            {
                // The setter strips dashes. It ignores input longer than 11 digits, without
                // raising a change, and otherwise regroups the digits as 3-rest, 3-3-rest or, at
                // 11 digits, 3-4-4. For example "0101234" becomes "010-123-4", "0101234567"
                // becomes "010-123-4567" and "01012345678" becomes "010-1234-5678". Because the
                // stored value is reformatted on every set, callers can append to or trim the
                // formatted text and assign it back.
                string _phone = value.Replace("-", "");
                if(_phone.Length > 11)
                {
                    return;
                }

                phone = _phone;
                if(_phone.Length > 2)
                {
                    phone = _phone.Substring(0, 3) + "-" + _phone.Substring(3);
                }
                if(_phone.Length > 6)
                {
                    phone = _phone.Substring(0, 3) + "-" + _phone.Substring(3, 3) + "-" + _phone.Substring(6);
                }

                if(_phone.Length > 10)
                {
                    phone = _phone.Substring(0, 3) + "-" + _phone.Substring(3, 4) + "-" + _phone.Substring(7);
                }

                OnPropertyChanged("Phone");
            }
        }

        string sms = Urls.DISPLAY_SMS;
        public string SMS
        {
            get
            {
                // An empty code reads back as Strings.SMS_AUTH, so the bound field shows that text
                // instead of nothing; code that needs the typed digits reads the sms field
                // instead.
                if(sms == string.Empty)
                {
                    return Strings.SMS_AUTH;
                }

                return sms;
            }
            set
            {
                // Keeps at most the first four characters, so "12345" becomes "1234", then sets
                // TxtSMSColor to the untyped or typed color depending on whether anything remains.
                sms = value;
                if(sms.Length > 4)
                {
                    sms = sms.Substring(0,4);
                }

                if(string.Empty == sms)
                {
                    TxtSMSColor = Color.FromHex(Strings.SMS_COLOR_UNTEXT);
                }
                else
                {
                    TxtSMSColor = Color.FromHex(Strings.SMS_COLOR_TEXT);
                }

                OnPropertyChanged("SMS");
            }
        }

        Color _TxtSMSColor = Color.FromHex(Strings.SMS_COLOR_UNTEXT);
        public Color TxtSMSColor
        {
            get
            {
                return _TxtSMSColor;
            }
            set
            {
                _TxtSMSColor = value;
                OnPropertyChanged("TxtSMSColor");
            }
        }

        /// <summary>
        /// F45B58 marks the field the keypad is editing and CCCCCC marks the other one.
        /// CmdPhoneFocus and FocusSMS always set both colors as a pair, so they never both show the
        /// same color.
        /// </summary>
        Color _PhoneFocus = Color.FromHex("F45B58");
        public Color PhoneFocus
        {
            get
            {
                return _PhoneFocus;
            }
            set
            {
                _PhoneFocus = value;
                OnPropertyChanged("PhoneFocus");
            }
        }

        Color _SMSFocus = Color.FromHex("CCCCCC");
        public Color SMSFocus
        {
            get
            {
                return _SMSFocus;
            }
            set
            {
                _SMSFocus = value;
                OnPropertyChanged("SMSFocus");
            }
        }

        /// <summary>
        /// The first button starts selected. BtnSubAdminSelect is the flag that ExeSMS and ExeLogin
        /// read to pick the sub-login endpoints.
        /// </summary>
        bool _BtnAdminSelect = true;
        public bool BtnAdminSelect
        {
            get
            {
                return _BtnAdminSelect;
            }

            set
            {
                _BtnAdminSelect = value;
                OnPropertyChanged("BtnAdminSelect");
            }
        }

        bool _BtnSubAdminSelect = false;
        public bool BtnSubAdminSelect
        {
            get
            {
                return _BtnSubAdminSelect;
            }

            set
            {
                _BtnSubAdminSelect = value;
                OnPropertyChanged("BtnSubAdminSelect");
            }
        }

        public Command CmdPhoneFocus
        {
            get
            {
                return new Command(() =>
                {
                    PhoneFocus = Color.FromHex("F45B58");
                    SMSFocus = Color.FromHex("CCCCCC");
                    IsFocusPhone = true;
                });
            }
        }

        public Command CmdSMSFocus
        {
            get
            {
                return new Command(() =>
                {
                    FocusSMS();
                });
            }
        }

        /// <summary>
        /// ExeSMS also calls this after a code is sent, so the keypad moves on to the code field
        /// without a tap.
        /// </summary>
        void FocusSMS()
        {
            PhoneFocus = Color.FromHex("CCCCCC");
            SMSFocus = Color.FromHex("F45B58");
            IsFocusPhone = false;
        }

        public Command CmdSMS
        {
            get
            {
                return new Command(async () =>
                {
                    if (Phone == "")
                    {
                        HUI.Alert("휴대폰 번호를 입력해 주세요.");
                        return;
                    }

                    // The length here includes the dashes. Ten digits format to 12 characters
                    // ("010-123-4567") and eleven digits to 13, while nine give 11
                    // ("010-123-456"), so only ten- or eleven-digit numbers pass.
                    if (Phone.Length < 12)
                    {
                        HUI.Alert("휴대폰 번호를 확인해 주세요.");
                        return;
                    }

                    await ExeSMS();
                });
            }
        }

        public Command CmdLogin
        {
            get
            {
                return new Command(async () =>
                {
                    if (Phone == "")
                    {
                        HUI.Alert("휴대폰 번호를 입력해 주세요.");
                        return;
                    }

                    if (Phone.Length < 12)
                    {
                        HUI.Alert("휴대폰 번호를 확인해 주세요.");
                        return;
                    }

                    // The checks run in order and stop at the first failure with its own alert.
                    // The code must be exactly four characters, and the SMS setter already cuts it
                    // at four.
                    if (SMS == "")
                    {
                        HUI.Alert("인증 번호를 입력해 주세요.");
                        return;
                    }

                    if (SMS.Length != 4)
                    {
                        HUI.Alert("인증 번호를 확인해 주세요.");
                        return;
                    }

                    await ExeLogin();
                });
            }
        }

        Command CmdSwitchResult;
        public Command CmdSwitch
        {
            get
            {
                // Each read builds a new Command and also stores it in CmdSwitchResult. Its
                // parameter must be an HImageButton, because ExeSwitch casts it to one.
                CmdSwitchResult = new Command((o) =>
                {
                    ExeSwitch(o);
                });

                return CmdSwitchResult;
            }
        }

        bool _SelectAutoLogin = false;
        public bool SelectAutoLogin
        {
            get
            {
                return _SelectAutoLogin;
            }

            set
            {
                _SelectAutoLogin = value;
                OnPropertyChanged("SelectAutoLogin");
            }
        }

        public Command CmdCheckLogin
        {
            get
            {
                return new Command(() =>
                {
                    // Toggles the flag that ExeLogin reads to decide whether to store or clear the
                    // saved credentials.
                    SelectAutoLogin = !SelectAutoLogin;
                });
            }
        }

        public Command CmdKeypad
        {
            get
            {
                return new Command<object>((o)=>
                {
                    // The parameter is cast to string, so the keypad must pass "Back", "Clear" or
                    // a digit as text.
                    string param = (string)o;
                    if(IsFocusPhone)
                    {
                        switch(param)
                        {
                            case "Back":
                                    if(Phone == string.Empty)
                                    {
                                        return;
                                    }
                                    // Removing the last character and assigning it back lets the
                                    // setter regroup. For example "010-1234" becomes "010-123",
                                    // since the digits "010123" format as 3-rest.
                                    Phone = Phone.Remove(Phone.Length - 1);
                                break;
                            case "Clear":
                                // Clear resets the field to the "010-" prefix, not to empty.
                                Phone = "010-";
                                break;
                            default:
                                    // Appending to the formatted text works because the setter
                                    // strips dashes first: "010-123" plus "4" gives "010-123-4".
                                    Phone += param;
                                break;
                        }

                    }
                    else
                    {
                        switch (param)
                        {
                            case "Back":
                                // This branch works on the field sms, not on SMS, because SMS's
                                // getter returns Strings.SMS_AUTH for an empty code and appending
                                // to that text would mix it into the digits.
                                if (sms == string.Empty)
                                {
                                    return;
                                }
                                SMS = sms.Remove(sms.Length - 1);
                                break;
                            case "Clear":
                                SMS = string.Empty;
                                break;
                            default:
                                // The field is appended first and then passed through the setter,
                                // which cuts it back to four characters, so a fifth digit is
                                // dropped: "1234" plus "5" stays "1234".
                                sms += param;
                                SMS = sms;
                                break;
                        }
                    }
                });
            }
        }

        void ExeSwitch(object sender)
        {
            // Does nothing when the tapped button is already selected. Otherwise it clears both
            // selection flags and then marks the tapped HImageButton as selected.
            if(((HImageButton)sender).Selected)
            {
                return;
            }

            BtnAdminSelect = false;
            BtnSubAdminSelect = false;
            ((HImageButton)sender).Selected = true;
        }

        async Task ExeSMS()
        {
            // IsBusy stops a second tap from starting another request while one is running. Every
            // exit below sets it back to false.
            if(IsBusy)
            {
                return;
            }
            IsBusy = true;
            HUI.ShowLoading();


            // The phone is sent formatted with dashes, as the Phone getter returns it.
            string url = Urls.LOGIN_SMS_REQUEST;
            if(BtnSubAdminSelect)
            {
                url = Urls.SUBLOGIN_SMS_REQUEST;
            }

            string rp = await HNet.HTTPGet(url, new HDic()
            {
                {"phone", Phone }
            }, false);

            HCommon.Log(rp);

            try
            {
                var obj = HCommon.Json(rp);
                HUI.HideLoading();
                // A failed call, or a response without a boolean "result" or that is not JSON,
                // throws and lands in the catch, which hides the spinner and shows an alert.
                if (!(bool)obj["result"])
                {
                    HUI.ShowError((string)obj["msg"]);
                    IsBusy = false;
                    return;
                }


                HUI.Alert("인증번호가 발송되었습니다.");

                FocusSMS();
            }
            catch (Exception e)
            {
                HCommon.Log("ExeSMS err : " + e.Message);

                HUI.HideLoading();
                HUI.Alert("오류가 발생했습니다.");
            }

            IsBusy = false;
        }

        async Task ExeLogin()
        {
            if(IsBusy)
            {
                return;
            }
            IsBusy = true;
            HUI.ShowLoading();

            string url = Urls.LOGIN_SMS_CHECK;
            if(BtnSubAdminSelect)
            {
                url = Urls.SUBLOGIN_SMS_CHECK;
            }

            string rp = await HNet.HTTPGet(url, new HDic()
            {
                {"phone", Phone },
                {"auth", SMS }
            }, true);

            // A null reply counts as a failed call and is handled here, before any parsing.
            if (rp == null)
            {
                HUI.HideLoading();
                HUI.Alert("오류가 발생했습니다.");

                IsBusy = false;
                return;
            }

            try
            {
                var obj = HCommon.Json(rp);
                HUI.HideLoading();
                IsBusy = false;
                if (!(bool)obj["result"])
                {
                    HUI.ShowError((string)obj["msg"]);

                   

                    return;
                }

                // On success the same reply is parsed a second time, now into a Shop, so its ID
                // and AuthCode come from the login response.
                Shop s = JsonConvert.DeserializeObject<Shop>(rp);
                // With auto-login on, the ID and code are stored for AutoLogin. With it off, the
                // flag is cleared and both keys are removed, so a later start does not log in with
                // old values.
                if(SelectAutoLogin)
                {
                    Preferences.Set(Strings.KEY_USE_AUTO_LOGIN, true);
                    Preferences.Set(Strings.KEY_LOGIN_ID, s.ID);
                    Preferences.Set(Strings.KEY_LOGIN_CODE, s.AuthCode);
                }
                else
                {
                    Preferences.Set(Strings.KEY_USE_AUTO_LOGIN, false);
                    Preferences.Remove(Strings.KEY_LOGIN_ID);
                    Preferences.Remove(Strings.KEY_LOGIN_CODE);
                }

                // Shop must be set before ViewDisplayPageAsync runs, because that method reads its
                // ID and AuthCode. The call is not awaited, so ExeLogin returns while the display
                // request is still running.
                ShopService.Shop = s;
                ViewDisplayPageAsync();
            }
            catch (Exception e)
            {
                HCommon.Log("ExeLogin err : " + e.Message);

                HUI.HideLoading();
                IsBusy = false;
                return;
            }           
        }

        async Task ViewDisplayPageAsync()
        {
            // Fills the current ShopService.Shop with its display data and only then replaces the
            // app's main page with DisplayPage. A null reply or any parse error shows an alert and
            // leaves the current page in place, but fields already set on Shop before the error
            // stay set.
            string url = Urls.DISPLAY_INFO;
            string rp = await HNet.HTTPGet(url, new HDic()
            {
                {"id", ShopService.Shop.ID },
                {"auth_code", ShopService.Shop.AuthCode }
            }, true);

            if (rp == null)
            {
                HUI.HideLoading();
                HUI.Alert("오류가 발생했습니다.");

                return;
            }

            // A missing key or a bad reply shows the same alert as a failed call.
            try
            {
                var obj = HCommon.Json(rp);
                // The image list is rebuilt from scratch, taking the "img" value of each item in
                // "list".
                ShopService.Shop.Images = new List<string>();
                foreach(var img in obj["list"])
                {
                    string _img = img["img"].ToString();
                    ShopService.Shop.Images.Add(_img);
                }

                ShopService.Shop.DisplayText = (string)obj["display_text"];
                ShopService.Shop.DisplayImage = (string)obj["display_img"];
                ShopService.Shop.IsPoint = (bool)obj["is_point"];
                // Turns on one of the two visibility flags: the text when the display image came
                // back empty, the image otherwise.
                if(ShopService.Shop.DisplayImage == string.Empty)
                {
                    ShopService.Shop.DisplayTextVisable = true;
                }
                else
                {
                    ShopService.Shop.DisplayImageVisable = true;
                }

                ShopService.Shop.BenefitHTML = (string)obj["benefit"] ;
            }
            catch (Exception e)
            {
                HCommon.Log("ViewDisplayPageAsync err : " + e.Message);

                HUI.HideLoading();
                HUI.Alert("오류가 발생했습니다.");
                return;
            }

            Application.Current.MainPage = new DisplayPage();
        }
    }
}
