using System;
using System.Globalization;

namespace RalsaRio
{
    /// <summary>
    /// Native services for shared code; ResizeImage's rotate defaults to 0 when omitted.
    /// </summary>
    public interface INativeMethods
    {
        // 기기에 설치된 스킴저장
        void OpenScheme(string url);

        // Check Culture
        CultureInfo GetCurrentCultureInfo();

        // Get App Version
        string GetVersion();

        // 사진개체 리사이징
        byte[] ResizeImage(byte[] imageData, float width, float height, int quality, int rotate = 0);
    }
}
