/*
 * Checks the refusals and error paths under the sign-in and customer jobs: short input, server
 * refusals, the auto sign-in values, calls with the server stopped, point limits, the terms
 * dialogs, POS refusals and cancelling a counter save from either side. Messages are compared as
 * the stub dialogs record them, the "[alert] " or "[error] " prefix showing which dialog the app
 * chose. Where nothing may reach the POS, the server's pending request must be JSON null.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using SolmeLor;
using Xamarin.Forms;
using Xunit;
using static SolmeLor.Tests.Tablet;

namespace SolmeLor.Tests
{
    /// <summary>The rules, branches and error paths that the sign-in jobs rest on.</summary>
    public class SignInRuleTests
    {
        [Fact]
        public void ShortPhoneAndUntypedCodeAreRefused()
        {
            Start();
            WaitForPage<LoginPage>();
            Tap("인증번호");
            // Read with no wait, so the phone check must happen on the tap itself, before any
            // server call.
            Assert.Equal("[alert] 휴대폰 번호를 확인해 주세요.", Dialog);
            Keys("11111111");
            Tap("로그인");
            Assert.Equal("[alert] 인증 번호를 확인해 주세요.", Dialog);
        }

        [Fact]
        public void ServerRefusalShowsItsMessage()
        {
            Start();
            WaitForPage<LoginPage>();
            // 01099999999 is not an operator on the server, whose refusal text is shown as an
            // error.
            Keys("99999999");
            Tap("인증번호");
            WaitFor(() => Dialog == "[error] 등록된 운영자 번호가 아닙니다.");
            Tap("BtnNumClear");
            Keys("11111111");
            Tap("인증번호");
            WaitFor(() => Dialog == "[alert] 인증번호가 발송되었습니다.");
            var code = (string)Call("/sms/last?phone=01011111111", false)["code"];
            // Picks a code sure to differ from the one sent: 2222 if it was 1111, else 1111.
            Keys(code == "1111" ? "2222" : "1111");
            Tap("로그인");
            WaitFor(() => Dialog == "[error] 인증번호가 일치하지 않습니다.");
            Assert.IsType<LoginPage>(Top);
        }

        [Fact]
        public void UntickedAutoSignInRemovesTheSavedValues()
        {
            SignIn("01011111111", autoLogin: true);
            Assert.Equal("P001", Xamarin.Essentials.Preferences.Get(Strings.KEY_LOGIN_ID, ""));
            SignIn("01011111111");
            Assert.False(Xamarin.Essentials.Preferences.Get(Strings.KEY_USE_AUTO_LOGIN, true));
            // The stub's Get returns the default both for a removed key and for one stored empty,
            // so these checks accept either.
            Assert.Equal("", Xamarin.Essentials.Preferences.Get(Strings.KEY_LOGIN_ID, ""));
            Assert.Equal("", Xamarin.Essentials.Preferences.Get(Strings.KEY_LOGIN_CODE, ""));
        }

        [Fact]
        public void FailedCallShowsAnAlert()
        {
            Start();
            WaitForPage<LoginPage>();
            Keys("11111111");
            Tap("인증번호");
            WaitFor(() => Dialog == "[alert] 인증번호가 발송되었습니다.");
            Keys("1234");
            WithoutServer(() =>
            {
                Tap("로그인");
                WaitFor(() => Dialog == "[alert] 오류가 발생했습니다.");
                // The call fails with the server down, and the overlay must still be taken down
                // with the alert.
                Assert.False(Loading);
            });
        }
    }

    /// <summary>The rules, branches and error paths that the customer jobs rest on.</summary>
    public class CustomerRuleTests
    {
        const string Save = "img_main_btn_save.png", Use = "img_main_btn_use.png";

        [Fact]
        public void ShortPhoneAndDeadSocketAreRefused()
        {
            SignIn("01011111111");
            Tap(Save);
            WaitForPage<SavePage>();
            Keys("123456");
            Tap("BtnOK");
            // 010 plus six digits is nine digits, refused at once.
            Assert.Equal("[error] 핸드폰번호를 정확히 입력하세요.", Dialog);
            WithoutServer(() =>
            {
                WaitFor(() => !SocketService.Current.IsConnected);
                Keys("7");
                Tap("BtnOK");
                // Ten digits pass the length check, so the refusal now comes from the dropped
                // socket.
                Assert.Equal("[error] " + Strings.MSG_ERROR_INTERNET, Dialog);
            });
            // Waits for the reconnect so later tests start with a live socket.
            WaitFor(() => SocketService.Current.IsConnected, 15);
        }

        [Fact]
        public void PointUseIsRefusedOverTheBalanceAndUnderTheMinimum()
        {
            SignIn("01011111111");
            Request<UsePage>("P001", Use, "01023456789");
            WaitForPage<UsePointPage>();
            Keys("600");
            Tap("BtnOK");
            // 600 is over this member's balance; 100 passes that check but is under the 1000P
            // minimum.
            Assert.Equal("[error] 보유 포인트를 확인하세요.", Dialog);
            Tap("BtnNumClear");
            Keys("100");
            Tap("BtnOK");
            Assert.Equal("[error] 1000P 이상부터 사용가능 합니다.", Dialog);
            // Neither refused amount may have reached the POS.
            Assert.Equal(JTokenType.Null, State("P001")["pos"]["pending"].Type);
        }

        [Fact]
        public void NoBenefitChosenSendsNothingAndCloseReturns()
        {
            SignIn("01022221111");
            Request<UsePage>("S001", Use, "01012345678");
            WaitForPage<UseStampPage>();
            // Confirming with no benefit ticked keeps the page and sends nothing.
            Tap("확인");
            Assert.IsType<UseStampPage>(Top);
            Assert.Equal(JTokenType.Null, State("S001")["pos"]["pending"].Type);
            Tap("img_btn_close.png");
            WaitForPage<DisplayPage>();
        }

        [Fact]
        public void TermsMustAllBeTickedAndCancelLeadsToTheCancelPage()
        {
            SignIn("01011111111");
            Request<SavePage>("P001", Save, "01098760001");
            WaitFor(() => Shown("grid_agreement"));
            // Tapping a term's title opens its text in grid_hide.
            Tap("서비스 이용약관 동의 (필수)");
            Assert.True(Shown("grid_hide"));
            Assert.Contains("적립 서비스는 가맹점에서 포인트나 스탬프를 적립하고 사용하는 서비스입니다.", Texts());
            Tap("check_1", "다음");
            // With one required term ticked, 다음 shows the warning grid instead of the marketing
            // question.
            Assert.True(Shown("grid_agreement_ok"));
            Assert.False(Shown("grid_marketing"));
            Tap("확인");
            Assert.False(Shown("grid_agreement_ok"));
            // 아니오 closes the cancel question and stays on the terms; 예 below leads to the cancel
            // page.
            Tap("취소", "아니오");
            Assert.False(Shown("grid_agreement_calcel"));
            Tap("취소", "예");
            WaitForPage<SaveCancelPage>();
            WaitForPage<DisplayPage>(6);
        }

        [Fact]
        public void MemberWhoHasNotAgreedIsAskedForMarketingOnly()
        {
            SignIn("01022221111");
            // This member exists without marketing consent, so only that question is asked, and
            // declining still sends the save.
            Request<SavePage>("S001", Save, "01034567890");
            WaitFor(() => Shown("grid_marketing"));
            Assert.False(Shown("grid_agreement"));
            Tap("동의 안 함");
            WaitForPage<SavingPage>();
            Pending("S001", "01034567890", "save_stamp");
        }

        [Fact]
        public void RefusedSaveAndUseShowTheCancelPages()
        {
            SignIn("01011111111");
            Request<SavePage>("P001", Save, "01012345678");
            WaitForPage<SavingPage>();
            Pending("P001", "01012345678", "save_point");
            // A POS refusal shows the cancel page of the matching flow: SaveCancelPage for a save,
            // UseCancelPage for a use.
            Call("/pos/refuse?shop=P001");
            WaitForPage<SaveCancelPage>();
            WaitForPage<DisplayPage>(6);
            Request<UsePage>("P001", Use, "01012345678");
            WaitForPage<UsePointPage>();
            Keys("1000");
            Tap("BtnOK");
            WaitForPage<UsingPage>();
            Pending("P001", "01012345678", "use_point");
            Call("/pos/refuse?shop=P001");
            WaitForPage<UseCancelPage>();
        }

        [Fact]
        public void CounterSaveIsCancelledFromEitherSide()
        {
            SignIn("01011111111");
            Call("/pos/temp_save?shop=P001&amount=300");
            WaitForPage<PaySavePointPage>();
            Tap("img_btn_close.png");
            WaitForPage<DisplayPage>();
            // Closing on the tablet cancels the newest temp on the server; the second round
            // cancels from the POS side instead.
            WaitFor(() => (string)State("P001")["temps"].Last()["state"] == "cancelled");
            Call("/pos/temp_save?shop=P001&amount=300");
            WaitForPage<PaySavePointPage>();
            Call("/pos/temp_cancel?shop=P001");
            WaitForPage<DisplayPage>();
        }
    }
}
