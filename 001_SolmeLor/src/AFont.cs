/*
 * Six shared heading fonts in the system face, sized 40 down to 15 from H1 to H6, created when the
 * class is first used.
 */
using Xamarin.Forms;

namespace SolmeLor
{
    public static class AFont
    {
        public static Font H1 = Font.SystemFontOfSize(40);
        public static Font H2 = Font.SystemFontOfSize(32);
        public static Font H3 = Font.SystemFontOfSize(26);
        public static Font H4 = Font.SystemFontOfSize(22);
        public static Font H5 = Font.SystemFontOfSize(18);
        public static Font H6 = Font.SystemFontOfSize(15);
    }
}
