namespace TitloviDownloader
{
    /// <summary>
    /// One remembered search query, as read from or written to the search history file.
    /// </summary>
    public class clsUpitiPretrage
    {
        public string searchItem { get; set; }

        /// <summary>
        /// The search boxes offer and match the entries by this text.
        /// </summary>
        public override string ToString()
        {
            return searchItem;
        }
    }
}
