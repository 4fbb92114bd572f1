using System.Threading;
using Newtonsoft.Json.Linq;
using SolmeLor;
using Xamarin.Forms;
using Xunit;
using static SolmeLor.Tests.Tablet;

namespace SolmeLor.Tests
{
    /// <summary>Faults once seen on the jobs' paths.</summary>
    public class FaultTests
    {
        [Fact]
        public void AfterAReconnectOneInfoEventIsHandledOnce()
        {
            SignIn("01011111111");
            WithoutServer(() => { });
            WaitFor(() => (string)State("P001")["pos"]["tablet"] == "Reconnet", 15);
            int handled = 0;
            var subscriber = new object();
            MessagingCenter.Subscribe<App, JObject>(subscriber, "Info", (app, data) => Interlocked.Increment(ref handled));
            try
            {
                Call("/pos/temp_cancel?shop=P001");
                WaitFor(() => handled > 0);
                Thread.Sleep(500);
                Assert.Equal(1, handled);
            }
            finally
            {
                MessagingCenter.Unsubscribe<App, JObject>(subscriber, "Info");
            }
        }

        [Fact]
        public void FailedHistoryCallLeavesNoLoadingOverlay()
        {
            SignIn("01022221111");
            Request<UsePage>("S001", "img_main_btn_use.png", "01012345678");
            WaitForPage<UseStampPage>();
            WithoutServer(() =>
            {
                Tap("img_use_btn_use3.png");
                WaitForPage<DisplayPage>();
                Assert.False(Loading);
            });
        }
    }
}
