/*
 * Newtonsoft.Json models of the member's stamp benefits and history rows, read by the lowercase
 * keys in their JsonProperty attributes. StampBenefit announces nothing by itself. Code that
 * toggles Checked has to call OnPropertyChanged for Checked and for CheckImg before a bound view
 * follows.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace SolmeLor
{
    /// <summary>
    /// A stamp benefit the member can use, from the server's list.
    /// </summary>
    public class StampBenefit : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("cards_id")]
        public string CardID { get; set; }

        [JsonProperty("memcards_id")]
        public string MemberCardID { get; set; }

        /// <summary>
        /// Kept on the client only and never serialised, so each list from the server starts
        /// unchecked.
        /// </summary>
        [JsonIgnore]
        public bool Checked { get; set; }

        /// <summary>
        /// Derived on each read: with Checked true a view gets the marked checkbox image, otherwise
        /// the blank one.
        /// </summary>
        public string CheckImg => Checked ? "btn_agreement_checkbox_marked_s.png" : "btn_agreement_checkbox_blank2_s.png";

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A row of the member's history.
    /// </summary>
    public class History
    {
        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("content_color")]
        public string ContentColor { get; set; }

        /// <summary>
        /// Read as a string here, while StampBenefit's count is read as an int.
        /// </summary>
        [JsonProperty("count")]
        public string Count { get; set; }
    }
}
