/*
 * Declares platform services: opening a URL, reading culture and version, and resizing image
 * bytes.
 */
using System.Globalization;

namespace XLib.Libs {
    public interface INativeMethods {
        void OpenScheme (string url);
        CultureInfo GetCurrentCultureInfo ();
        string GetVersion ();
        /// <summary>
        /// Omitting rotate passes 0.
        /// </summary>
        byte[] ResizeImage (byte[] imageData, float width, float height, int quality, int rotate = 0);
    }

    internal delegate void TimerCallback (object state);
}
