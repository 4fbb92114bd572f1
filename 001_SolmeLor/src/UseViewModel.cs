/*
 * Takes a phone number from an on-screen keypad, keeps it formatted with dashes, and on OK asks
 * the server for that member's points or stamps. The Phone setter reformats every change.
 * CmdKeypad edits Phone and calls Use when OK is pressed. Use picks the point or stamp endpoint
 * from ShopService.Shop.IsPoint. It fills the matching view model from the JSON reply and pushes
 * its page as a modal.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalsaRio;
using Xamarin.Forms;

namespace SolmeLor
{
    class UseViewModel : BaseViewModel
    {
        /// <summary>
        /// The initial value is assigned directly to the field, so it skips the setter's
        /// formatting.
        /// </summary>
        string phone = Urls.DISPLAY_PHONE;
        public string Phone
        {
            get { return phone; }
            set
            {
                // The setter strips dashes first, so typed digits and reformatted text give the
                // same result. Input over 11 digits is dropped without notification. Each later
                // branch overwrites the earlier one. For example, "0101234567" has 10 digits and
                // becomes "010-123-4567", while "01012345678" has 11 and becomes "010-1234-5678".
                string ph = value.Replace("-", "");
                if (ph.Length > 11) return;

                phone = ph;

                if (ph.Length > 2)
                    phone = ph.Substring(0, 3) + "-" + ph.Substring(3);
                if (ph.Length > 6)
                    phone = ph.Substring(0, 3) + "-" + ph.Substring(3, 3) + "-" + ph.Substring(6);
                if (ph.Length > 10)
                    phone = ph.Substring(0, 3) + "-" + ph.Substring(3, 4) + "-" + ph.Substring(7);

                OnPropertyChanged("Phone");
            }
        }

        public UseViewModel()
        {
        }

        public Command CmdKeypad
        {
            get
            {
                return new Command((o) =>
                {
                    string str = (string)o;

                    switch (str)
                    {
                        case "Back":
                            // This guard stops Remove from being called with index -1 on an empty
                            // string.
                            if (Phone == string.Empty) return;
                            // The shortened string goes back through the setter, which strips and
                            // reinserts the dashes.
                            Phone = Phone.Remove(Phone.Length - 1);
                            break;

                        case "Clear":
                            Phone = "010-";
                            break;

                        case "OK":
                            // With dashes counted, 12 characters means at least 10 digits, as in
                            // "010-123-4567".
                            if (Phone.Length < 12)
                            {
                                HUI.ShowError("핸드폰번호를 정확히 입력하세요.");
                                return;
                            }
                            Use();
                            break;

                        default:
                            Phone += str;
                            break;
                    }
                });
            }
        }

        async void Use()
        {
            // Connectivity is checked before the loading indicator is shown, so this early return
            // needs no HideLoading.
            if (!SocketService.Current.IsConnected)
            {
                HUI.ShowError(Strings.MSG_ERROR_INTERNET);
                return;
            }
            HUI.ShowLoading();

            if (ShopService.Shop.IsPoint)
            {
                UsePointPage page = new UsePointPage();
                UsePointViewModel vm = new UsePointViewModel(page);
                vm.Phone = Phone;

                HDic dic = ShopService.Instance.AuthInfo();
                dic["member_phone"] = Phone;
                dic["type"] = "phone";

                // The reply is parsed inside the try, so a malformed or failed response ends in
                // the alert rather than a crash.
                string res = await HNet.HTTPGet(Urls.MEMBER_POINT, dic, false);

                try
                {
                    JObject jobj = HCommon.Json(res);
                    vm.PointCurrent = (string)jobj["point"];
                    vm.PointAble = (string)jobj["point_able"];

                    page.BindingContext = vm;

                    HUI.HideLoading();
                    await App.getPage().Navigation.PushModalAsync(page);
                }
                catch (Exception ex)
                {
                    HCommon.Log("Use err : " + ex.Message);
                    HUI.HideLoading();
                    HUI.Alert("오류가 발생했습니다.");
                    return;
                }

            }
            else
            {
                HDic dic = ShopService.Instance.AuthInfo();
                dic["phone"] = Phone;
                dic["shop"] = ShopService.Shop.ID;

                string res = await HNet.HTTPGet(Urls.MEMBER_STAMP, dic, false);

                try
                {
                    JObject res_jobj = HCommon.Json(res);

                    UseStampPage page = new UseStampPage();
                    UseStampViewModel vm = new UseStampViewModel(page);
                    vm.Phone = Phone;

                    // The benefit list is read only when "result" is true, but total_stamp is read
                    // either way.
                    if ((bool)res_jobj["result"])
                    {
                        foreach (var b in res_jobj["list"])
                        {
                            StampBenefit ben = JsonConvert.DeserializeObject<StampBenefit>(b.ToString());
                            vm.Items.Add(ben);
                        }
                    }

                    vm.TotalStamp = (string)res_jobj["total_stamp"];

                    HUI.HideLoading();

                    // When there are no benefits and no total_stamp, this gives the page "0" to
                    // show instead of null.
                    if (vm.Items.Count == 0 && vm.TotalStamp == null)
                        vm.TotalStamp = "0";

                    page.BindingContext = vm;
                    await App.getPage().Navigation.PushModalAsync(page);

                }
                catch (Exception ex)
                {
                    HCommon.Log("Use err : " + ex.Message);
                    HUI.HideLoading();
                    HUI.Alert("오류가 발생했습니다.");
                }
            }
        }
    }
}
