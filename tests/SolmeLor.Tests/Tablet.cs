using System;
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

        /// <summary>Starts the app anew, as the tablet does; no shop is signed in unless one is given.</summary>
        public static void Start()
        {
            ShopService.Shop = null;
            host = host ?? new TabletHost(Server);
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

        /// <summary>Signs a shop's admin in through LoginPage and waits for the main screen.</summary>
        public static void SignIn(string phone)
        {
            Start();
            WaitForPage<LoginPage>();
            Keys(phone.Substring(3));
            Tap("인증번호");
            WaitFor(() => Dialog == "[alert] 인증번호가 발송되었습니다.");
            Keys((string)Call("/sms/last?phone=" + phone, false)["code"]);
            Tap("로그인");
            WaitForPage<DisplayPage>();
        }
    }
}
