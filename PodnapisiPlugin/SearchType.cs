namespace PodnapisiPlugin
{
    /// <summary>
    /// What a podnapisi.net search looks for. The value is the one the search address sends as sT.
    /// </summary>
    public enum SearchType
    {
        Movie = 0,
        TVSeries = 1
    }
}
