/*
 * Runs each main job of the app end to end, from start and sign-in through the customer pages,
 * with the POS played by calls to the stub server and results checked in view models, visible
 * labels and the server's state. The shops and members come from the server's seed data:
 * 01011111111 signs in point shop P001, 01022221111 stamp shop S001, and 01012345678 is a member
 * of both. Many jobs end by waiting for DisplayPage, the page each flow returns to.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SolmeLor;
using Xamarin.Forms;
using Xunit;
using static SolmeLor.Tests.Tablet;

namespace SolmeLor.Tests
{
    /// <summary>One test a job of the app, through its pages as the stand-in host joins them.</summary>
    public class JobTests
    {
        const string Save = "img_main_btn_save.png", Use = "img_main_btn_use.png";

        /// <summary>
        /// Random.Next excludes its upper bound, so this gives "0109" plus 1000000 to 9999998, e.g.
        /// 01094821337: eleven digits, a fresh member each run so the terms grid appears.
        /// </summary>
        static string NewPhone() => "0109" + new Random().Next(1000000, 9999999);

        [Fact]
        public void J1_StartShowsTheSignInPage()
        {
            Start();
            Assert.IsType<LoginPage>(WaitForPage<LoginPage>());
        }

        [Fact]
        public void J2_SubAdminSignsInBySms()
        {
            SignIn("01011112222", "부운영자");
            Assert.Equal("P001", ShopService.Shop.ID);
            Assert.True(ShopService.Shop.IsPoint);
        }

        [Fact]
        public void J3_AutoSignInAtTheNextStart()
        {
            SignIn("01022221111", autoLogin: true);
            // keepAutoLogin skips the reset of the auto sign-in flag, so the saved values take the
            // app straight to DisplayPage.
            Start(keepAutoLogin: true);
            WaitForPage<DisplayPage>();
            Assert.Equal("S001", ShopService.Shop.ID);
        }

        [Fact]
        public void J4_MainScreenShowsTheShopAndRotatesItsImages()
        {
            SignIn("01022221111");
            Assert.Equal("Load", (string)State("S001")["pos"]["tablet"]);
            var vm = ViewModel<DisplayViewModel>();
            Assert.True(vm.DisplayImageVisable);
            Assert.Equal("stamp_bakery_logo.png", vm.DisplayImage);
            Assert.Contains("스탬프 10개", vm.WebView.Html);
            Assert.Equal(2, vm.Imgs.Count);
            // The carousel starts at 0; reaching 1 within 8 seconds shows the rotation timer has
            // advanced once.
            WaitFor(() => vm.CurPostion == 1, 8);
        }

        [Fact]
        public void J5_NewMemberAgreesAndTheSaveGoesToThePos()
        {
            SignIn("01011111111");
            Tap(Save);
            WaitForPage<SavePage>();
            // Back leaves SavePage with nothing sent, before the real request is made through a
            // POS session.
            Back();
            WaitForPage<DisplayPage>();
            var phone = NewPhone();
            Request<SavePage>("P001", "img_main_btn_save_on.png", phone);
            WaitFor(() => Shown("grid_agreement"));
            Tap("check_1", "check_2", "check_3", "다음");
            Assert.True(Shown("grid_marketing"));
            Tap("동의");
            WaitForPage<SavingPage>();
            Pending("P001", phone, "save_point");
            // The null-conditional keeps the wait going while the new member is not yet on the
            // server, since a missing member gives null, not true.
            WaitFor(() => (bool?)State("P001", phone)["member"]?["is_agree"] == true);
            CoverAndBack();
            // No approval is sent, so the long limit covers SavingPage's own return to the main
            // screen.
            WaitForPage<DisplayPage>(35);
        }

        [Fact]
        public void J6_ApprovedStampSaveShowsCountTotalAndBenefit()
        {
            SignIn("01022221111");
            int before = (int)State("S001", "01012345678")["member"]["stamp"];
            Request<SavePage>("S001", Save, "01012345678");
            WaitForPage<SavingPage>();
            Pending("S001", "01012345678", "save_stamp");
            // Approving 2 stamps should make Count "2" and the total grow by 2, e.g. 8 before
            // gives "10".
            Call("/pos/approve?shop=S001&amount=2");
            WaitForPage<SaveStampPage>();
            var vm = ViewModel<SaveStampViewModel>();
            Assert.Equal("2", vm.Count);
            Assert.Equal((before + 2).ToString(), vm.StampTotal);
            var benefits = State("S001", "01012345678")["member"]["benefits"];
            // One benefit gives its name alone; three, e.g. A, B and C, give "A 외 2개".
            Assert.Equal(benefits[0]["name"] + (benefits.Count() > 1 ? " 외 " + (benefits.Count() - 1) + "개" : ""), vm.Benefit);
            WaitForPage<DisplayPage>(8);
        }

        [Fact]
        public void J7_PointUseRequestGoesToThePos()
        {
            SignIn("01011111111");
            int balance = (int)State("P001", "01012345678")["member"]["point"];
            Tap(Use);
            WaitForPage<UsePage>();
            Back();
            WaitForPage<DisplayPage>();
            Request<UsePage>("P001", "img_main_btn_use_on.png", "01012345678");
            WaitForPage<UsePointPage>();
            // The balance is shown with thousands separators, e.g. 12345 as "12,345".
            Assert.Equal(balance.ToString("#,##0"), ViewModel<UsePointViewModel>().PointCurrent);
            Keys("1200");
            Tap("BtnOK");
            WaitForPage<UsingPage>();
            // The typed amount travels as the request's count.
            Assert.Equal(1200, (int)Pending("P001", "01012345678", "use_point")["count"]);
            CoverAndBack();
            WaitForPage<DisplayPage>(35);
        }

        [Fact]
        public void J8_HistoryTabLoadsTheMembersHistory()
        {
            SignIn("01011111111");
            Request<UsePage>("P001", Use, "01023456789");
            WaitForPage<UsePointPage>();
            // This tab shows the history, whose seed entry carries the date checked below; the
            // list tab after it shows the member's single benefit.
            Tap("img_use_btn_use3.png");
            var vm = ViewModel<UsePointViewModel>();
            WaitFor(() => vm.ViewHistory);
            Assert.Contains("2026-12-01", Texts());
            Tap("img_use_btn_list3.png");
            WaitFor(() => vm.ViewBenefit);
            Assert.Single(vm.Lists);
        }

        [Fact]
        public void J9_ApprovedStampUseShowsStampsUsedAndWhatIsLeft()
        {
            SignIn("01022221111");
            int before = (int)State("S001", "01012345678")["member"]["stamp"];
            Request<UsePage>("S001", Use, "01012345678");
            WaitForPage<UseStampPage>();
            Tap("아메리카노 1잔", "확인");
            WaitForPage<UsingPage>();
            Pending("S001", "01012345678", "use_stamp");
            Call("/pos/approve?shop=S001");
            WaitForPage<UsedStampPage>();
            // The first visible label is the stamps used, 10 for this benefit, and the total drops
            // by the same 10.
            Assert.Equal("10", Texts()[0]);
            Assert.Equal((before - 10).ToString(), ViewModel<UsedStampViewModel>().Total);
        }

        [Fact]
        public void J10_CounterStartedSaveIsCompletedByTheCustomer()
        {
            SignIn("01011111111");
            int before = (int)State("P001", "01012345678")["member"]["point"];
            // temp_save starts a 500-point save at the counter and returns its id, which the
            // tablet answers by showing PaySavePointPage.
            var tempId = (string)Call("/pos/temp_save?shop=P001&amount=500")["temp_id"];
            WaitForPage<PaySavePointPage>();
            Assert.Contains("500", Texts());
            Assert.Contains("p", Texts());
            Keys("12345678");
            Tap("BtnOK");
            WaitForPage<SavePointPage>();
            var vm = ViewModel<SavePointViewModel>();
            Assert.Equal("500", vm.Point);
            Assert.Equal((before + 500).ToString("#,##0"), vm.PointTotal);
            // The server marks that temp done once the customer's phone has completed it.
            WaitFor(() => (string)State("P001")["temps"].Children().First(t => (string)t["temp_id"] == tempId)["state"] == "done");
        }

        [Fact]
        public void J11_PosNotRunningAlertsAndTheTabletIsAnnouncedAfterAReconnect()
        {
            SignIn("01011111111");
            // With the POS closed, the save request is answered with the alert below and the app
            // falls back to DisplayPage.
            Call("/pos/close?shop=P001");
            Tap(Save);
            WaitForPage<SavePage>();
            Keys("12345678");
            Tap("BtnOK");
            WaitFor(() => Dialog == "[alert] 스탬프팡 포스 실행 및 로그인이 필요합니다.");
            WaitForPage<DisplayPage>();

            WithoutServer(() => { });
            WaitFor(() => (string)State("P001")["pos"]["tablet"] == "Reconnet", 15);
        }
    }
}
