/*
 * Keeps one process-wide socket.io connection for the shop terminal, created on first read of
 * Current. The constructor sets up automatic reconnection, the connection handlers and a
 * one-minute ping timer. Setting Shop and then Phone registers the shop and the member with the
 * server, and Send and SendUseStamp report actions using those stored values. Server "info"
 * messages go through Info, which broadcasts them and queues the matching handlers on the main
 * thread. Those handlers query member points or stamps over HTTP and push a result page, or fall
 * back to an alert and the main page.
 */
using System;
using Quobject.SocketIoClientDotNet.Client;
using RalsaRio;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Plugin.DeviceInfo;

namespace SolmeLor
{
    class SocketService
    {

        private static SocketService _Current;
        /// <summary>
        /// Counts connect events that happen while a shop is set. It is pre-incremented, so the
        /// first such report carries 1.
        /// </summary>
        private int ConnectCount = 0;

        /// <summary>
        /// The first read constructs the instance, and the socket starts connecting right away
        /// because AutoConnect is on. Later reads return the same instance, including after Stop.
        /// </summary>
        public static SocketService Current
        {
            get
            {

                if (_Current == null)
                {
                    // Connect to Web Server
                    _Current = new SocketService();
                }
                return _Current;
            }
        }

        #region Var
        /// <summary>
        /// Set by the connect and disconnect handlers only; nothing here waits on it.
        /// </summary>
        public bool IsConnected = false;
        /// <summary>
        /// Pre-incremented before each ping, so the first ping sends 1.
        /// </summary>
        private uint CountPing = 0;
        private Socket Sock;
        private bool IsRunning = false;
        #endregion

        #region Construct
        /// <summary>
        /// Reconnection waits 2000 ms at first, growing to at most 5000 ms between tries, for up to
        /// 100000 attempts.
        /// </summary>
        public SocketService()
        {
            string url = Urls.SOCKET;
            var op = new Quobject.SocketIoClientDotNet.Client.IO.Options();
            op.AutoConnect = true;
            op.ReconnectionDelay = 2000;
            op.ReconnectionDelayMax = 5000;
            op.Reconnection = true;
            op.ReconnectionAttempts = 100000;
            Sock = Quobject.SocketIoClientDotNet.Client.IO.Socket(url, op);
            Sock.On(Socket.EVENT_DISCONNECT, () =>
            {
                IsConnected = false;
            });

            // Runs on the first connect as well as on every reconnect. Whenever Shop is already
            // set, it resends the shop with the device details, a "Reconnet" message and the
            // running connect count.
            Sock.On(Socket.EVENT_CONNECT, () =>
            {
                HCommon.Log("EVENT_CONNECT");
                IsConnected = true;
                if (Shop != null)
                {
                    var data = new JObject();
                    data.Add("shop", Shop);
                    data.Add("D_Msg", "Reconnet");
                    data.Add("D_ConnectCount", ++ConnectCount);

                    data.Add("D_DeviceModel", CrossDeviceInfo.Current.Model);
                    data.Add("D_DeviceVersion", CrossDeviceInfo.Current.Version);
                    data.Add("D_AppVersion", DependencyService.Get<INativeMethods>().GetVersion());

                    Sock.Emit("shop", data);
                }
            });

            // Registered once here, not in the connect callback, so a reconnect does not add them
            // again and one event runs its handler once.
            Sock.On("info", (data) =>
            {
                Info((JObject)data);
            });

            // Any server error shows an alert on the main thread and then returns to the main
            // page.
            Sock.On("err", (data) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await HUI.AlertASync("스탬프팡 포스 실행 및 로그인이 필요합니다.");
                    App.ViewMaingPage();
                });
            });

            // Timer
            IsRunning = true;
            // Sends a ping once a minute until Stop clears IsRunning, whatever the connection
            // state.
            Device.StartTimer(new TimeSpan(0, 1, 0), TimerPing);

        }

        /// <summary>
        /// Returning false stops the timer permanently, so after Stop the next tick ends it. Pings
        /// are emitted whether or not the socket is connected.
        /// </summary>
        private bool TimerPing()
        {
            if (!IsRunning)
                return false;

            Sock.Emit("ping", new object[] { ++CountPing });

            return true;
        }

        /// <summary>
        /// Clears the running flag before disconnecting so the ping timer ends on its next tick,
        /// while Current keeps returning this stopped instance.
        /// </summary>
        public void Stop()
        {
            IsRunning = false;
            Sock.Disconnect();
        }

        /// <summary>
        /// Only asks the socket to connect. The outcome shows up later through IsConnected via the
        /// connect and disconnect handlers.
        /// </summary>
        public bool ConnectionCheck()
        {
            Sock.Connect();
            return false;
        }

        #endregion

        #region Receive
        /// <summary>
        /// The whole payload is first broadcast as "Info" with Sender as the sender. Each of the
        /// four keys is then checked separately, so one payload can queue several handlers, and
        /// they run on the main thread in the order listed.
        /// </summary>
        private void Info(JObject data)
        {
            HCommon.Log(data);
            MessagingCenter.Send<App, JObject>(Sender, "Info", data);

            if (data["is_use"] != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsUse(data);
                });
            }

            if (data["is_save"] != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsSave(data);
                });
            }

            if (data["temp_save"] != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    TempSave(data);
                });
            }

            if (data["temp_cancel"] != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    TempSaveCancel(data);
                });
            }
        }

        async private void TempSaveCancel(JObject data)
        {
            App.ViewMaingPage();
        }

        /// <summary>
        /// Point and temp id are read as strings and handed to the payment-save view model, and the
        /// page is pushed modally on top of App.getPage().
        /// </summary>
        async private void TempSave(JObject data)
        {
            string point = (string)data["point"];
            string tempId = (string)data["temp_id"];
            var page = new PaySavePointPage();
            var vm = new PaySaveViewModel(page);
            vm.Count = point;
            vm.TempID = tempId;
            page.BindingContext = vm;
            await App.getPage().Navigation.PushModalAsync(page);
        }
        #endregion

        #region Send
        // Shop
        private string _Shop;
        /// <summary>
        /// Every assignment emits a "shop" message marked "Load", even if the value is unchanged.
        /// The stored value is reused by the connect handler, the Phone setter and both send
        /// methods.
        /// </summary>
        public string Shop
        {
            get { return _Shop; }

            set
            {
                _Shop = value;
                var data = new JObject();
                data.Add("shop", value);
                data.Add("D_Msg", "Load");
                data.Add("D_DeviceModel", CrossDeviceInfo.Current.Model);
                data.Add("D_DeviceVersion", CrossDeviceInfo.Current.Version);
                data.Add("D_AppVersion", DependencyService.Get<INativeMethods>().GetVersion());
                Sock.Emit("shop", data);
                HCommon.Log("shop:" + data.ToString());

            }
        }

        // Member
        private string _Phone;
        /// <summary>
        /// Dashes are removed before storing, so "12-34" is stored as "1234". The member request
        /// goes out only once a shop is set.
        /// </summary>
        public string Phone
        {
            get { return _Phone; }

            set
            {
                _Phone = value;
                _Phone = _Phone.Replace("-", "");

                // With no shop set yet (null or empty) no request is sent.
                if (string.IsNullOrEmpty(this.Shop))
                    return;

                var data = new JObject();
                data.Add("shop", this.Shop);
                data.Add("phone", _Phone);
                Sock.Emit("member", data);
                HCommon.Log("member:" + data.ToString());

            }
        }

        /// <summary>
        /// Uses the stored shop and phone, so Shop and Phone should be set first for the message to
        /// name a member.
        /// </summary>
        public void Send(string type, int count)
        {
            var data = new JObject();
            data.Add("shop", this.Shop);
            data.Add("phone", _Phone);
            data.Add("type", type);
            data.Add("count", count);
            Sock.Emit("member_send", data);
            HCommon.Log("member_send:" + data.ToString());
        }


        /// <summary>
        /// Same "member_send" event as Send, with type fixed to "use_stamp" and the card ids and
        /// name taken from the given benefit.
        /// </summary>
        public void SendUseStamp(StampBenefit stamp)
        {
            var data = new JObject();
            data.Add("shop", this.Shop);
            data.Add("phone", _Phone);
            data.Add("type", "use_stamp");
            data.Add("count", stamp.Count);
            data.Add("cards_id", stamp.CardID);
            data.Add("memcards_id", stamp.MemberCardID);
            data.Add("name", stamp.Name);
            Sock.Emit("member_send", data);
            HCommon.Log("member_send:" + data.ToString());
        }
        #endregion
        /// <summary>
        /// Used as the sender of the "Info" broadcast in Info.
        /// </summary>
        public App Sender { get; set; }

        /// <summary>
        /// Branches first on whether the shop works with points or stamps, then on the is_use flag.
        /// A cancelled use shows UseCancelPage on either path. A completed use fetches the member's
        /// current balance over HTTP and shows it next to the amount from the payload's "point".
        /// Any failure alerts and returns to the main page.
        /// </summary>
        private async void IsUse(JObject data)
        {
            bool IsUse = (bool)data["is_use"];
            if (ShopService.Shop.IsPoint)
            {
                if (IsUse)
                {
                    // Point lookup identifies the member by phone, with type "phone", on top of
                    // the shop's auth fields.
                    var PostDic = ShopService.Instance.AuthInfo();
                    PostDic["member_phone"] = Phone;
                    PostDic["type"] = "phone";
                    var MemInfo = await HNet.HTTPGet(Urls.MEMBER_POINT, PostDic, false);
                    
                    if (MemInfo == null)
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            await HUI.AlertASync("[오류]사용은 완료되었지만 사용내역을 표시할 수 없습니다.");
                            App.ViewMaingPage();
                        });
                        return;
                    }
                    else
                    {
                        try
                        {
                            var retJson = HCommon.Json(MemInfo);

                            var page = new UsedPointPage();
                            var vm = new UsedPointViewModel();
                            // The total comes from the server reply and the used amount comes from
                            // the socket payload.
                            vm.PointTotal = (string)retJson["point"];
                            vm.Point = (string)data["point"];
                            page.BindingContext = vm;
                            await App.getPage().Navigation.PushModalAsync(page);
                        }
                        catch (Exception e)
                        {
                            HCommon.Log("IsUse err : " + e.Message);
                            await HUI.AlertASync("[오류]사용은 완료되었지만 사용내역을 표시할 수 없습니다.");
                            App.ViewMaingPage();
                        }
                    }
                }
                else
                {
                    var page = new UseCancelPage();
                    var vm = new UseCancelViewModel();
                    page.BindingContext = vm;
                    await App.getPage().Navigation.PushModalAsync(page);
                }
            }
            else
            {
                if (IsUse)
                {
                    var vm = new UsedStampViewModel();
                    // The stamps used come in the payload's "point", as on the point path.
                    vm.Point = (string)data["point"];

                    // 스탬프 정보 조회

                    var dic = ShopService.Instance.AuthInfo();
                    dic["phone"] = Phone;
                    dic["shop"] = ShopService.Shop.ID;

                    // Unlike the point path, a null result is not checked here. It goes straight
                    // into the try block, whose catch shows the alert as the point path does.
                    var ret = await HNet.HTTPGet(Urls.MEMBER_STAMP, dic, false);

                    try
                    {
                        var retJson = HCommon.Json(ret);
                        var page = new UsedStampPage();
                        vm.Total = ((int)retJson["total_stamp"]).ToString();
                        string name = "";
                        int i = 0;
                        // Takes the first entry's name and counts the rest. Example: names A, B, C
                        // give name "A" and i = 2, so Benefit is "A 외 2개". An empty list leaves
                        // Benefit as an empty string.
                        foreach (var cs in retJson["list"])
                        {
                            if (name == "")
                            {
                                name = (string)cs["name"];
                            }
                            else
                            {
                                i++;
                            }
                        }
                        if (i == 0)
                        {
                            vm.Benefit = name;
                        }
                        else
                        {
                            vm.Benefit = name + string.Format(" 외 {0:d}개", i);
                        }
                        page.BindingContext = vm;
                        await App.getPage().Navigation.PushModalAsync(page);
                    }
                    catch (Exception e)
                    {
                        HCommon.Log("IsUse err : " + e.Message);
                        await HUI.AlertASync("[오류]사용은 완료되었지만 사용내역을 표시할 수 없습니다.");
                        App.ViewMaingPage();
                    }
                }
                else
                {
                    var page = new UseCancelPage();
                    var vm = new UseCancelViewModel();
                    page.BindingContext = vm;
                    await App.getPage().Navigation.PushModalAsync(page);
                }
            }
        }

        // save
        private async void IsSave(JObject data)
        {
            bool IsSave = (bool)data["is_save"];

            if (IsSave == false)
            {
                var page = new SaveCancelPage();
                var vm = new UseCancelViewModel();
                page.BindingContext = vm;
                await App.getPage().Navigation.PushModalAsync(page);
            }
            else
            {

                if (ShopService.Shop.IsPoint)
                {
                    var vm = new SavePointViewModel();
                    // The payload amount is shown as the points just saved, and the server reply
                    // supplies the new total.
                    vm.Point = ((int)data["point"]).ToString();

                    // 포인트 정보 조회
                    var PostDic = ShopService.Instance.AuthInfo();
                    PostDic["member_phone"] = Phone;
                    PostDic["type"] = "phone";
                    var MemInfo = await HNet.HTTPGet(Urls.MEMBER_POINT, PostDic, false);

                    if (MemInfo == null)
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            await HUI.AlertASync("[오류]적립은 완료되었지만 적립내역을 표시할 수 없습니다.");
                            App.ViewMaingPage();
                        });
                        return;
                    }
                    else
                    {
                        try
                        {
                            var retJson = HCommon.Json(MemInfo);

                            vm.PointTotal = (string)retJson["point"];

                            var page = new SavePointPage();
                            page.BindingContext = vm;
                            await App.getPage().Navigation.PushModalAsync(page);
                        }
                        catch (Exception e)
                        {
                            HCommon.Log("IsSave err : " + e.Message);
                            await HUI.AlertASync("[오류]적립은 완료되었지만 적립내역을 표시할 수 없습니다.");
                            App.ViewMaingPage();
                        }
                    }
                }
                else
                {
                    var vm = new SaveStampViewModel();
                    // This payload value is only a placeholder. On success it is replaced by the
                    // server's total_stamp, and the payload amount moves to Count.
                    vm.StampTotal = ((int)data["point"]).ToString();

                    // 스탬프 정보 조회
                    var dic = ShopService.Instance.AuthInfo();
                    dic["phone"] = Phone;
                    dic["shop"] = ShopService.Shop.ID;

                    var ret = await HNet.HTTPGet(Urls.MEMBER_STAMP, dic, false);

                    // A null reply means the lookup failed. The alert and main-page navigation are
                    // queued on the main thread and the method returns without pushing a page.
                    if (ret == null)
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            await HUI.AlertASync("[오류]적립은 완료되었지만 적립내역을 표시할 수 없습니다.");
                            App.ViewMaingPage();
                        });
                        return;
                    }
                    else
                    {
                        try
                        {
                            var retJson = HCommon.Json(ret);
                            var page = new SaveStampPage();
                            vm.StampTotal = ((int)retJson["total_stamp"]).ToString();
                            vm.Count = ((int)data["point"]).ToString();

                            string name = "";
                            int i = 0;
                            // Same summary as in IsUse: the first benefit's name, followed by a
                            // count of the remaining entries when there are any.
                            foreach (var cs in retJson["list"])
                            {
                                if (name == "")
                                {
                                    name = (string)cs["name"];
                                }
                                else
                                {
                                    i++;
                                }
                            }
                            if (i == 0)
                            {
                                vm.Benefit = name;
                            }
                            else
                            {
                                vm.Benefit = name + string.Format(" 외 {0:d}개", i);
                            }

                            page.BindingContext = vm;
                            await App.getPage().Navigation.PushModalAsync(page);

                        }
                        catch (Exception e)
                        {
                            HCommon.Log("IsSave err : " + e.Message);
                            await HUI.AlertASync("[오류]적립은 완료되었지만 적립내역을 표시할 수 없습니다.");
                            App.ViewMaingPage();
                        }
                    }
                }
            }
        }
    }
}
