namespace TitloviDownloader
{
    /// <summary>
    /// One remembered search query, as read from or written to the search history file.
    /// </summary>
    public class clsUpitiPretrage
    {
        public string searchItem { get; set; }
    }
}
