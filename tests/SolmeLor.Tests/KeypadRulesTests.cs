/*
 * Exercises LoginViewModel's keypad command directly, with no host or server, checking how phone
 * digits are grouped after the fixed "010-" prefix, the 11-digit cap, Back and Clear, and the SMS
 * code field's placeholder and 4-digit cap.
 */
using SolmeLor;
using Xunit;

namespace SolmeLor.Tests
{
    /// <summary>
    /// The keypad rules of the sign-in page, which the customer pages repeat: phone grouping and its
    /// 11-digit cap, Back and Clear, and the 4-digit code.
    /// </summary>
    public class KeypadRulesTests
    {
        /// <summary>
        /// Keys are split on spaces, so "1 2 Back" runs three commands with those names as
        /// parameters.
        /// </summary>
        static void Press(LoginViewModel vm, string keys)
        {
            foreach (var key in keys.Split(' '))
                vm.CmdKeypad.Execute(key);
        }

        [Fact]
        public void PhoneIsGroupedAndCappedAtElevenDigits()
        {
            var vm = new LoginViewModel(null);
            Press(vm, "1 2 3");
            Assert.Equal("010-123", vm.Phone);
            Press(vm, "4 5 6");
            Assert.Equal("010-123-456", vm.Phone);
            Press(vm, "7 8");
            // At eleven digits the grouping changes from 3-3-3 to 3-4-4: 010-123-456 plus 7 and 8
            // gives 010-1234-5678.
            Assert.Equal("010-1234-5678", vm.Phone);
            Press(vm, "9");
            // A twelfth digit is ignored.
            Assert.Equal("010-1234-5678", vm.Phone);
        }

        [Fact]
        public void BackRegroupsAndClearPutsBackThePrefix()
        {
            var vm = new LoginViewModel(null);
            Press(vm, "1 2 3 4 5 6 7 8 Back");
            // Back from eleven digits to ten regroups as 3-3-4.
            Assert.Equal("010-123-4567", vm.Phone);
            Press(vm, "Back Back Back Back");
            Assert.Equal("010-123", vm.Phone);
            Press(vm, "Clear");
            Assert.Equal("010-", vm.Phone);
        }

        [Fact]
        public void CodeShowsThePlaceholderUntilTypedAndKeepsFourDigits()
        {
            var vm = new LoginViewModel(null);
            vm.CmdSMSFocus.Execute(null);
            Assert.Equal(Strings.SMS_AUTH, vm.SMS);
            // The placeholder's length differs from 4, so it cannot pass for a full code.
            Assert.NotEqual(4, vm.SMS.Length);
            Press(vm, "1 2 3 4 5");
            Assert.Equal("1234", vm.SMS);
            Press(vm, "Back");
            Assert.Equal("123", vm.SMS);
            Press(vm, "Clear Back");
            Assert.Equal(Strings.SMS_AUTH, vm.SMS);
            // The focus stays on the code, so Clear and Back never touched the phone, which still
            // holds its prefix.
            Assert.Equal("010-", vm.Phone);
        }
    }
}
