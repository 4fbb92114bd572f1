/*
 * Runs a phone-entry screen that ends by sending save_point or save_stamp over SocketService for
 * the shop held in ShopService.Shop. Pressing OK checks the number's length and the socket
 * connection, then asks the server about the number's marketing status. A new number goes through
 * three terms checkboxes, a number that has not agreed sees the marketing prompt, and an agreed
 * number goes straight to Save. Either answer to the marketing prompt records the choice and also
 * calls Save, which gives the phone to SocketService, sends the message and opens SavingPage.
 * Popups are shown and hidden by name through Page.FindByName, so those names must match the page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using RalsaRio;
using Xamarin.Essentials;

namespace SolmeLor
{
    class SaveViewModel : BaseViewModel
    {
        SavePage Page;
        SavingPage _SavingPage;
        bool IsSaveing = false;

        string phone = Urls.DISPLAY_PHONE;
        /// <summary>
        /// These image sources are put on check_1 to check_3 as each agreement box is ticked or
        /// cleared.
        /// </summary>
        string _CheckImg = "btn_agreement_checkbox_marked_s.png";
        string _UnCheckImg = "btn_agreement_checkbox_blank2_s.png";

        public string Phone
        {
            get
            {
                return phone;
            }
            set
            {
                // The formatting is the same as the login screen's Phone: dashes are stripped,
                // input over 11 digits is ignored and the digits are regrouped, so "01012345678"
                // becomes "010-1234-5678".
                string _phone = value.Replace("-", "");
                if (_phone.Length > 11)
                {
                    return;
                }

                phone = _phone;
                if (_phone.Length > 2)
                {
                    phone = _phone.Substring(0, 3) + "-" + _phone.Substring(3);
                }
                if (_phone.Length > 6)
                {
                    phone = _phone.Substring(0, 3) + "-" + _phone.Substring(3, 3) + "-" + _phone.Substring(6);
                }

                if (_phone.Length > 10)
                {
                    phone = _phone.Substring(0, 3) + "-" + _phone.Substring(3, 4) + "-" + _phone.Substring(7);
                }

                OnPropertyChanged("Phone");
            }
        }

        public Command CmdKeypad
        {
            get
            {
                return new Command<object>((o) =>
                {
                    // The parameter is a string: "Back", "Clear", "OK" or a digit to append.
                    string param = (string)o;
                    switch (param)
                    {
                        case "Back":
                            if (Phone == string.Empty)
                            {
                                return;
                            }
                            // Trimming the formatted text and assigning it back regroups it, so
                            // "010-1234" becomes "010-123".
                            Phone = Phone.Remove(Phone.Length - 1);
                            break;
                        case "Clear":
                            Phone = "010-";
                            break;
                        case "OK":
                            // A formatted length under 12 means fewer than ten digits. For
                            // example, nine digits format as "010-123-456", which is 11
                            // characters.
                            if(this.Phone.Length < 12)
                            {
                                HUI.ShowError("핸드폰번호를 정확히 입력하세요.");
                                return;
                            }
                            // The connection is checked up front because Save sends over this same
                            // socket.
                            if (!SocketService.Current.IsConnected)
                            {
                                HUI.ShowError(Strings.MSG_ERROR_INTERNET);
                                return;
                            }
                            // This call is not awaited, so the command returns at once while the
                            // check runs with the loading spinner showing.
                            UserAgreeCheckAsync();
                            break;
                        default:
                            Phone += param;
                            break;
                    }
                });
            }
        }

        bool _ShowTerms1;
        public Command CmdTerms1
        {
            get
            {
                return new Command((o) =>
                {
                    ShowTerms1 = !ShowTerms1;

                    // All three terms toggles set the same grid_hide element, so its visibility
                    // follows whichever toggle ran last.
                    Page.FindByName<Grid>("grid_hide").IsVisible = ShowTerms1;
                });
            }
        }
        public bool ShowTerms1
        {
            get
            {
                return _ShowTerms1;
            }

            set
            {
                _ShowTerms1 = value;
                OnPropertyChanged("ShowTerms1");
            }
        }


        bool _ShowTerms2;
        public Command CmdTerms2
        {
            get
            {
                return new Command((o) =>
                {
                    ShowTerms2 = !ShowTerms2;

                    Page.FindByName<Grid>("grid_hide").IsVisible = ShowTerms2;
                });
            }
        }
        public bool ShowTerms2
        {
            get
            {
                return _ShowTerms2;
            }

            set
            {
                _ShowTerms2 = value;
                OnPropertyChanged("ShowTerms2");
            }
        }


        bool _ShowTerms3;
        public Command CmdTerms3
        {
            get
            {
                return new Command((o) =>
                {
                    ShowTerms3 = !ShowTerms3;
                    
                    Page.FindByName<Grid>("grid_hide").IsVisible = ShowTerms3;
                });
            }
        }
        public bool ShowTerms3
        {
            get
            {
                return _ShowTerms3;
            }

            set
            {
                _ShowTerms3 = value;
                OnPropertyChanged("ShowTerms3");
            }
        }


        bool _Checked1;
        public Command CmdAgreeCheck1
        {
            get
            {
                return new Command((o) =>
                {
                    Checked1 = !Checked1;
                    // The flag and the check_1 image change together, and boxes 2 and 3 follow the
                    // same pattern.
                    if(Checked1)
                    {
                        Page.FindByName<HImageButton>("check_1").Source = _CheckImg;
                    }
                    else
                    {
                        Page.FindByName<HImageButton>("check_1").Source = _UnCheckImg;
                    }
                   
                });
            }
        }
        public bool Checked1
        {
            get
            {
                return _Checked1;
            }

            set
            {
                _Checked1 = value;
                OnPropertyChanged("Checked1");
            }
        }

        bool _Checked2;
        public Command CmdAgreeCheck2
        {
            get
            {
                return new Command((o) =>
                {
                    Checked2 = !Checked2;
                    if (Checked2)
                    {
                        Page.FindByName<HImageButton>("check_2").Source = _CheckImg;
                    }
                    else
                    {
                        Page.FindByName<HImageButton>("check_2").Source = _UnCheckImg;
                    }
                });
            }
        }
        public bool Checked2
        {
            get
            {
                return _Checked2;
            }

            set
            {
                _Checked2 = value;
                OnPropertyChanged("Checked2");
            }
        }

        bool _Checked3;
        public Command CmdAgreeCheck3
        {
            get
            {
                return new Command((o) =>
                {
                    Checked3 = !Checked3;
                    if (Checked3)
                    {
                        Page.FindByName<HImageButton>("check_3").Source = _CheckImg;
                    }
                    else
                    {
                        Page.FindByName<HImageButton>("check_3").Source = _UnCheckImg;
                    }
                });
            }
        }
        public bool Checked3
        {
            get
            {
                return _Checked3;
            }

            set
            {
                _Checked3 = value;
                OnPropertyChanged("Checked3");
            }
        }

        public Command CmdAgreeBtnOk
        {
            get
            {
                return new Command((o) =>
                {
                    // All three boxes must be ticked to go on to the marketing prompt. Otherwise
                    // grid_agreement_ok is shown, and CmdAgreePopupOK hides it again.
                    if(Checked1 && Checked2 && Checked3)
                    {
                        Page.FindByName<Grid>("grid_marketing").IsVisible = true;

                    }
                    else
                    {
                        Page.FindByName<Grid>("grid_agreement_ok").IsVisible = true;
                    }
                    
                });
            }
        }

        public Command CmdAgreePopupOK
        {
            get
            {
                return new Command((o) =>
                {
                    Page.FindByName<Grid>("grid_agreement_ok").IsVisible = false;
                });
            }
        }

        public Command CmdAgreeBtnCancel
        {
            get
            {
                return new Command((o) =>
                {
                    Page.FindByName<Grid>("grid_agreement_calcel").IsVisible = true;
                });
            }
        }

        public Command CmdAgreePopupCalcelYes
        {
            get
            {
                return new Command<object>(async (o) =>
                {
                    // Hides the confirm popup, then opens SaveCancelPage as a modal on
                    // App.getPage(), bound to a new UseCancelViewModel.
                    Page.FindByName<Grid>("grid_agreement_calcel").IsVisible = false;

                    SaveCancelPage page = new SaveCancelPage();
                    page.BindingContext = new UseCancelViewModel();
                    await App.getPage().Navigation.PushModalAsync(page);
                });
            }
        }

        public Command CmdAgreePopupCalcelNo
        {
            get
            {
                return new Command<object>((o) =>
                {
                    Page.FindByName<Grid>("grid_agreement_calcel").IsVisible = false;
                });
            }
        }

        public Command CmdMarketingYes
        {
            get
            {
                return new Command<object>((o) =>
                {
                    // SetMarketingAgreeAsync is not awaited, so Save starts without waiting for
                    // the choice to be recorded.
                    SetMarketingAgreeAsync("Y");
                    Save();
                });
            }
        }

        public Command CmdMarketingNo
        {
            get
            {
                return new Command<object>((o) =>
                {
                    // Same as CmdMarketingYes, but records "N".
                    SetMarketingAgreeAsync("N");
                    Save();
                });
            }
        }

        async void SetMarketingAgreeAsync(string val)
        {
            // Sends the choice along with the shop's ID and auth code and the formatted phone. The
            // reply is only logged, so a failure here does not stop the save.
            string url = Urls.MEMBER_MARKETING_AGREE;
            string rp = await HNet.HTTPGet(url, new HDic
            {
                {"id", ShopService.Shop.ID },
                {"auth_code", ShopService.Shop.AuthCode },
                {"phone", Phone },
                {"is_agree", val }
            }, false);

            HCommon.Log("마케팅 정보 수신 여부 변경 : " + rp);
        }
        async void UserAgreeCheckAsync()
        {
            // Each path through the try or the catch hides this spinner again.
            HUI.ShowLoading();
            string url = Urls.MEMBER_MARKETING;
            string rp = await HNet.HTTPGet(url, new HDic
            {
                {"id", ShopService.Shop.ID },
                {"auth_code", ShopService.Shop.AuthCode },
                {"phone", Phone }
            }, false);

            HCommon.Log("마케팅 정보 수신 여부 확인 : " + rp);
            try
            {
                var obj = HCommon.Json(rp);
                HUI.HideLoading();
                if (!(bool)obj["result"])
                {
                    HUI.ShowError((string)obj["msg"]);

                    return;
                }

                // A new member sees the terms first. A known member who has not agreed sees the
                // marketing prompt. Only an agreed member goes straight on to Save; a failed check
                // shows an alert and stays on the keypad.
                if ((bool)obj["is_new"])
                {
                    Page.FindByName<Grid>("grid_agreement").IsVisible = true;
                    return;
                }

                if (!(bool)obj["is_agree"])
                {
                    Page.FindByName<Grid>("grid_marketing").IsVisible = true;
                    return;
                }
            }
            catch (Exception e)
            {
                HCommon.Log("UserAgreeCheckAsync err : " + e.Message);
                HUI.HideLoading();
                HUI.Alert("오류가 발생했습니다.");
                return;
            }

            // Reached only when the number is already known and has agreed, because every other
            // branch above returns first.
            Save();
        }

        async void Save()
        {
            // A second tap while the first request is going out sends nothing more.
            if (IsSaveing)
                return;
            IsSaveing = true;
            // The phone is given to SocketService before sending. Shop.IsPoint, set in
            // ViewDisplayPageAsync from the display info, picks which message goes out.
            SocketService.Current.Phone = Phone;
            if (ShopService.Shop.IsPoint)
            {
                SocketService.Current.Send("save_point", 0);
            }
            else
            {
                SocketService.Current.Send("save_stamp", 0);
            }

            // SavingPage is pushed as a modal after the message is sent.
            _SavingPage = new SavingPage();
            await Page.Navigation.PushModalAsync(_SavingPage);
        }

        public SaveViewModel(SavePage page)
        {
            // The page is kept so the commands can find named elements on it and push modals from
            // it.
            this.Page = page;
        }
    }
}
