using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace RalsaRio
{
    public class HNet
    {
        static readonly HttpClient Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Calls the server and returns the reply's body, or null when the call fails. With post the
        /// params go as a form POST, otherwise as the query string of a GET.
        /// </summary>
        public static async Task<string> HTTPGet(string url, HDic param, bool post = false)
        {
            try
            {
                HttpResponseMessage rp;
                if (post)
                {
                    rp = await Client.PostAsync(url, new FormUrlEncodedContent(param));
                }
                else
                {
                    string query = string.Join("&", param.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
                    rp = await Client.GetAsync(url + (url.Contains("?") ? "&" : "?") + query);
                }

                if (!rp.IsSuccessStatusCode)
                {
                    HCommon.Log("HTTPGet " + url + " : " + (int)rp.StatusCode);
                    return null;
                }
                return await rp.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                HCommon.Log("HTTPGet " + url + " err : " + e.Message);
                return null;
            }
        }
    }
}
