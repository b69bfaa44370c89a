/*
 * Tests the search history singleton and its file, Data\SearchItems.xml. A query is kept only
 * once, and the file appears after the first addition. Once the file is deleted, the history
 * starts again from the next query. Each test deletes the file first because every test shares the
 * same instance.
 */
using System;
using System.IO;
using System.Linq;
using TitloviDownloader.Interfaces;
using Xunit;

namespace TitloviDownloader.Tests
{
    public class clsSearchItemsTests
    {
        private readonly string _datoteka = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SearchItems.xml");
        private readonly IclsSearchItems _itemi = clsSearchItems.Instanca;

        /// <summary>
        /// As a search does: the query is added, then the list is read back for the search boxes.
        /// </summary>
        private string[] Pretrazi(string upit)
        {
            _itemi.AddSearchItem(upit);
            return _itemi.Lista.Select(item => item.searchItem).ToArray();
        }

        [Fact]
        public void HistoryKeepsEachQueryOnce()
        {
            File.Delete(_datoteka);

            Assert.Equal(new[] { "Matrix" }, Pretrazi("Matrix"));
            Assert.True(File.Exists(_datoteka));
            // Repeating a query leaves the list unchanged, while a new query goes to the end.
            Assert.Equal(new[] { "Matrix" }, Pretrazi("Matrix"));
            Assert.Equal(new[] { "Matrix", "Alien" }, Pretrazi("Alien"));
        }

        [Fact]
        public void DeletedHistoryIsNotOfferedAgain()
        {
            File.Delete(_datoteka);
            Pretrazi("Matrix");

            // Settings' button deletes the file.
            File.Delete(_datoteka);

            // Only the new query is listed. The "Matrix" from the deleted file does not come back
            // from memory.
            Assert.Equal(new[] { "Alien" }, Pretrazi("Alien"));
        }
    }
}
