namespace SolmeLor
{
    /// <summary>
    /// Every address of the service's server, built from Server, which a host or a test may point
    /// elsewhere. By default it is the stub server on this machine.
    /// </summary>
    public static class Urls
    {
        public static string Server = "http://127.0.0.1:3100";

        public static string SOCKET => Server;
        public static string LOGIN_SMS_REQUEST => Server + "/api/login/sms";
        public static string LOGIN_SMS_CHECK => Server + "/api/login/check";
        public static string SUBLOGIN_SMS_REQUEST => Server + "/api/sublogin/sms";
        public static string SUBLOGIN_SMS_CHECK => Server + "/api/sublogin/check";
        public static string DISPLAY_INFO => Server + "/api/display";
        public static string MEMBER_POINT => Server + "/api/member/point";
        public static string MEMBER_STAMP => Server + "/api/member/stamp";
        public static string MEMBER_MARKETING => Server + "/api/member/marketing";
        public static string MEMBER_MARKETING_AGREE => Server + "/api/member/marketing/agree";
        public static string MEMBER_HISTORY => Server + "/api/member/history";
        public static string TEMP_REALSAVE => Server + "/api/temp/realsave";

        public const string DISPLAY_PHONE = "010-";
        public const string DISPLAY_SMS = "";
    }
}
