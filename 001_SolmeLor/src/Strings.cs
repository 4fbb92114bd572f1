namespace SolmeLor
{
    public static class Strings
    {
        /// <summary>Head of the benefit page; the shop's benefit HTML is appended to it.</summary>
        public const string HTML_DISPLAY = "<html><head><meta charset=\"utf-8\"><style>body{background:transparent;color:#FFFFFF;}</style></head><body>";

        public const string KEY_USE_AUTO_LOGIN = "use_auto_login";
        public const string KEY_LOGIN_ID = "login_id";
        public const string KEY_LOGIN_CODE = "login_code";

        public const string SMS_COLOR_UNTEXT = "#AAAAAA";
        public const string SMS_COLOR_TEXT = "#000000";

        /// <summary>Shown while no code is typed; it must not be 4 characters long.</summary>
        public const string SMS_AUTH = "인증번호를 입력하세요";

        public const string MSG_ERROR_INTERNET = "인터넷 연결을 확인해 주세요.";
    }
}
