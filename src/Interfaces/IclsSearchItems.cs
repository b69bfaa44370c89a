using System.Collections.Generic;

namespace TitloviDownloader.Interfaces
{
    /// <summary>
    /// The search history that both search boxes offer.
    /// </summary>
    interface IclsSearchItems
    {
        List<clsUpitiPretrage> Lista { get; }

        void AddSearchItem(string searchQuery);
    }
}
