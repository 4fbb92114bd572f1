/*
 * Android side of INativeMethods, reaching the platform through Forms.Context: it launches intent
 * URIs, reads the device locale and the app's version name, and scales, rotates and re-encodes
 * image bytes as JPEG.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace RalsaRio
{
    public class NativeMethods : INativeMethods
    {
        public void OpenScheme(string url)
        {
            try
            {

                // The URL is read as an android-app intent URI; a malformed URI or an intent no
                // activity can handle raises a Java exception, which is shown as a short "Error"
                // toast instead of propagating.
                Android.Content.Intent intent = Android.Content.Intent.ParseUri(url, Android.Content.IntentUriType.AndroidAppScheme);

                if (intent != null)
                {
                    Forms.Context.StartActivity(intent);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                Toast.MakeText(Forms.Context, "Error", ToastLength.Short).Show();
            }
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            return new System.Globalization.CultureInfo(androidLocale.ToString().Replace("_", "-")); // returns "en-US" for instance
        }

        public string GetVersion()
        {
            var context = Forms.Context;
            // Reads the VersionName of this app's own package.
            return context.PackageManager.GetPackageInfo(context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData).VersionName;
        }

        public byte[] ResizeImage(byte[] imageData, float width, float height, int quality, int rotate = 0)
        {
            // Load the bitmap
            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);

            float originalWidth = originalImage.Width;
            float originalHeight = originalImage.Height;

            float resizeRatio = 0;

            // The longer side sets the ratio and aspect is kept: a 4000x3000 image with width 800
            // gives ratio 0.2 and 800x600, while a 3000x4000 or square image scales to the target
            // height instead; a target larger than the image enlarges it.
            if (originalWidth > originalHeight)
            {
                resizeRatio = width / originalWidth;
            }
            else
            {
                resizeRatio = height / originalHeight;
            }

            var tmpHeight = originalHeight * resizeRatio;
            var tmpWidth = originalWidth * resizeRatio;

            Matrix matrix = new Matrix();
            if (rotate != 0)
            {
                matrix.PreRotate(rotate);
            }
            // Casting truncates the sizes, so 1000x333 at ratio 0.5 becomes 500x166; rotate is in
            // degrees and is applied while copying the scaled bitmap.
            Bitmap scaledImage = Bitmap.CreateScaledBitmap(originalImage, (int)tmpWidth, (int)tmpHeight, false);
            Bitmap rotatedImage = Bitmap.CreateBitmap(scaledImage, 0, 0, (int)tmpWidth, (int)tmpHeight, matrix, false);

            Bitmap resizedImage = rotatedImage.Copy(Bitmap.Config.Argb8888, true);
            using (MemoryStream ms = new MemoryStream())
            {
                // Save the resulting image to the memory stream
                resizedImage.Compress(Bitmap.CompressFormat.Jpeg, quality, ms);

                // Frees the native pixels of every bitmap made here. Android may hand back the
                // same bitmap from more than one step, and recycling one twice does nothing.
                foreach (Bitmap bitmap in new[] { originalImage, scaledImage, rotatedImage, resizedImage })
                {
                    bitmap.Recycle();
                }

                return ms.ToArray(); // return the byte array of the new image
            }
        }
    }
}
