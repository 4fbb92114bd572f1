using System.Collections.Generic;
using Newtonsoft.Json;
using RalsaRio;

namespace SolmeLor
{
    /// <summary>
    /// The signed-in shop: its ID and auth code from the sign-in reply, then its display settings.
    /// </summary>
    public class Shop
    {
        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("auth_code")]
        public string AuthCode { get; set; }

        [JsonIgnore]
        public List<string> Images { get; set; } = new List<string>();
        [JsonIgnore]
        public string DisplayText { get; set; } = string.Empty;
        [JsonIgnore]
        public string DisplayImage { get; set; } = string.Empty;
        [JsonIgnore]
        public bool IsPoint { get; set; }
        [JsonIgnore]
        public bool DisplayTextVisable { get; set; }
        [JsonIgnore]
        public bool DisplayImageVisable { get; set; }
        [JsonIgnore]
        public string BenefitHTML { get; set; } = string.Empty;
    }

    public class ShopService
    {
        public static Shop Shop { get; set; }

        public static ShopService Instance { get; } = new ShopService();

        /// <summary>The id and auth_code that every member call carries.</summary>
        public HDic AuthInfo()
        {
            return new HDic()
            {
                {"id", Shop.ID },
                {"auth_code", Shop.AuthCode }
            };
        }
    }
}
