namespace TitloviDownloader
{
    /// <summary>
    /// The two result grids of the main window.
    /// </summary>
    public enum GridType
    {
        PodnapisiGrid,
        TitloviGrid
    }
}
