/*
 * Drives the app through the shared Tablet helpers to recheck three fault paths: one Info message
 * after a socket reconnect, the loading overlay after a failed history call, and the counter save
 * after a failed consent check. Each test signs in afresh, then stops the stub server with
 * WithoutServer or plays the POS through its calls. Dialog and Loading read what the stub dialogs
 * last recorded.
 */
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
            // An empty action only kills and restarts the server, which drops the socket; the
            // server then reports the tablet as "Reconnet" once the app has announced itself
            // again.
            WithoutServer(() => { });
            WaitFor(() => (string)State("P001")["pos"]["tablet"] == "Reconnet", 15);
            int handled = 0;
            var subscriber = new object();
            // Interlocked keeps the count exact even if the handler runs on another thread than
            // the test.
            MessagingCenter.Subscribe<App, JObject>(subscriber, "Info", (app, data) => Interlocked.Increment(ref handled));
            try
            {
                Call("/pos/temp_cancel?shop=P001");
                WaitFor(() => handled > 0);
                // The pause gives a second delivery of the same event time to arrive, so a
                // duplicate handler fails the count instead of slipping past the first wait.
                Thread.Sleep(500);
                Assert.Equal(1, handled);
            }
            finally
            {
                // MessagingCenter is static, so without this the counter would keep receiving Info
                // messages in later tests.
                MessagingCenter.Unsubscribe<App, JObject>(subscriber, "Info");
            }
        }

        /// <summary>
        /// Runs once for a point shop and once for a stamp shop, which is why either use page is
        /// accepted below.
        /// </summary>
        [Theory]
        [InlineData("01011111111", "P001")]
        [InlineData("01022221111", "S001")]
        public void FailedHistoryCallLeavesNoLoadingOverlay(string admin, string shop)
        {
            SignIn(admin);
            Request<UsePage>(shop, "img_main_btn_use.png", "01012345678");
            WaitFor(() => Top is UsePointPage || Top is UseStampPage);
            WithoutServer(() =>
            {
                Tap("img_use_btn_use3.png");
                WaitForPage<DisplayPage>();
                Assert.False(Loading);
            });
        }

        [Fact]
        public void FailedConsentCheckKeepsTheCounterSaveOnTheKeypad()
        {
            SignIn("01011111111");
            Call("/pos/temp_save?shop=P001&amount=300");
            WaitForPage<PaySavePointPage>();
            Keys("12345678");
            WithoutServer(() =>
            {
                Tap("BtnOK");
                // Waiting for either outcome makes a wrong return to DisplayPage fail on the type
                // check below rather than as a timeout.
                WaitFor(() => Dialog == "[alert] 오류가 발생했습니다." || Top is DisplayPage);
                Assert.IsType<PaySavePointPage>(Top);
            });
        }
    }
}
