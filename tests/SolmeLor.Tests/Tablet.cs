using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using SolmeLor.Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolmeLor.Tests
{
    /// <summary>
    /// The app on the stand-in host's platform, against the stub server that test.sh starts, with
    /// the POS played through the server's POS calls.
    /// </summary>
    static class Tablet
    {
        public static readonly string Server = Environment.GetEnvironmentVariable("SOLMELOR_SERVER") ?? "http://127.0.0.1:3199";
        static readonly HttpClient Http = new HttpClient();
        static TabletHost host;
        static Process server;

        /// <summary>Starts the stub server (test.sh has installed it), fresh from its seed data.</summary>
        public static void StartServer()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs/server/server.js")))
                dir = Path.GetDirectoryName(dir);
            var start = new ProcessStartInfo("node", "server.js") { WorkingDirectory = Path.Combine(dir, "stubs/server"), RedirectStandardOutput = true };
            start.Environment["PORT"] = new Uri(Server).Port.ToString();
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => StopServer();
            var until = DateTime.Now.AddSeconds(10);
            while (true)
            {
                try { Http.GetAsync(Server + "/sms/last").Wait(); return; }
                catch when (DateTime.Now < until) { Thread.Sleep(100); }
            }
        }

        public static void StopServer()
        {
            if (server == null || server.HasExited)
                return;
            server.Kill();
            server.WaitForExit();
        }

        /// <summary>Starts the app anew, as the tablet does; no shop is signed in.</summary>
        public static void Start(bool keepAutoLogin = false)
        {
            if (!keepAutoLogin)
                Xamarin.Essentials.Preferences.Set(Strings.KEY_USE_AUTO_LOGIN, false);
            ShopService.Shop = null;
            ((Acr.UserDialogs.UserDialogs)Acr.UserDialogs.UserDialogs.Instance).LastMessage = null;
            if (host == null)
            {
                StartServer();
                host = new TabletHost(Server);
            }
            host.Start();
        }

        public static Page Top => On(() => host.Top);

        public static T On<T>(Func<T> read)
        {
            T value = default;
            host.Loop.Invoke(() => value = read());
            return value;
        }

        public static TViewModel ViewModel<TViewModel>() => On(() => (TViewModel)host.Top.BindingContext);

        public static void Tap(params string[] names)
        {
            foreach (var name in names)
                Assert.True(On(() => host.Tap(name)), "nothing on " + Top.GetType().Name + " shows " + name);
        }

        /// <summary>Closes the page on top, as Android's Back button does.</summary>
        public static void Back() => On(() => host.App.MainPage.Navigation.PopModalAsync());

        /// <summary>Shows another page over the top one, then closes it with Back.</summary>
        public static void CoverAndBack()
        {
            On(() => host.App.MainPage.Navigation.PushModalAsync(new ContentPage()));
            Back();
        }

        /// <summary>Types on the page's keypad.</summary>
        public static void Keys(string digits) => Tap(digits.Select(d => "BtnNum" + d).ToArray());

        public static void WaitFor(Func<bool> done, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!On(done))
            {
                Assert.True(DateTime.Now < until, "timed out on " + Top.GetType().Name);
                Thread.Sleep(50);
            }
        }

        public static TPage WaitForPage<TPage>(int seconds = 10) where TPage : Page
        {
            WaitFor(() => host.Top is TPage, seconds);
            return (TPage)Top;
        }

        public static string Dialog => ((Acr.UserDialogs.UserDialogs)Acr.UserDialogs.UserDialogs.Instance).LastMessage;

        public static bool Loading => ((Acr.UserDialogs.UserDialogs)Acr.UserDialogs.UserDialogs.Instance).IsLoading;

        /// <summary>A call to the stub server: the POS, the SMS sender's last code, or its state.</summary>
        public static JObject Call(string path, bool post = true)
        {
            var url = Server + path;
            var rp = post ? Http.PostAsync(url, null).Result : Http.GetAsync(url).Result;
            return JObject.Parse(rp.Content.ReadAsStringAsync().Result);
        }

        /// <summary>The text of each visible label of the top page.</summary>
        public static List<string> Texts() => On(() => host.Visible(host.Top).OfType<Label>()
            .Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)).ToList());

        public static bool Shown(string name) => On(() => ((VisualElement)host.Top.FindByName(name)).IsVisible);

        /// <summary>The POS and the member as the server holds them.</summary>
        public static JObject State(string shop, string phone = "") =>
            Call("/pos/state?shop=" + shop + "&phone=" + phone, false);

        /// <summary>
        /// Waits until the POS holds the request of this type from phone (the socket may deliver it
        /// after the page shows) and returns it.
        /// </summary>
        public static JToken Pending(string shop, string phone, string type)
        {
            JToken pending = null;
            WaitFor(() => (pending = State(shop)["pos"]["pending"]).HasValues &&
                (string)pending["phone"] == phone && (string)pending["type"] == type);
            return pending;
        }

        /// <summary>
        /// Signs a shop in through LoginPage (its sub-admin when role is "부운영자") and waits for the
        /// main screen and for the tablet to be announced on the socket.
        /// </summary>
        public static void SignIn(string phone, string role = "운영자", bool autoLogin = false)
        {
            Start();
            WaitForPage<LoginPage>();
            Tap(role);
            Keys(phone.Substring(3));
            Tap("인증번호");
            WaitFor(() => Dialog == "[alert] 인증번호가 발송되었습니다.");
            Keys((string)Call("/sms/last?phone=" + phone + (role == "운영자" ? "" : "&role=subadmin"), false)["code"]);
            if (autoLogin)
                Tap("자동로그인");
            Tap("로그인");
            WaitForPage<DisplayPage>();
            var shop = (string)ShopService.Shop.ID;
            WaitFor(() => (string)State(shop)["pos"]["tablet"] != null);
        }

        /// <summary>Opens the shop's POS session, taps Save or Use, and types the phone.</summary>
        public static void Request<TPage>(string shop, string button, string phone) where TPage : Page
        {
            Call("/pos/open?shop=" + shop);
            Tap(button);
            WaitForPage<TPage>();
            Keys(phone.Substring(3));
            Tap("BtnOK");
        }

        /// <summary>Stops the stub server, runs what, and starts it again fresh.</summary>
        public static void WithoutServer(Action what)
        {
            StopServer();
            try { what(); }
            finally { StartServer(); }
        }
    }
}
