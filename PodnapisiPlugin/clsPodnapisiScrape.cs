using System;
using System.Xml;
using HtmlAgilityPack;

namespace PodnapisiPlugin
{
    /// <summary>
    /// Reads values out of podnapisi.net's answers: the XML search results and a subtitle's page.
    /// </summary>
    public static class clsPodnapisiScrape
    {
        /// <summary>
        /// The inner text of the named child, or an empty text when there is no such child.
        /// </summary>
        public static string ParseDocElements(XmlNode parent, string name)
        {
            XmlNode child = parent.SelectSingleNode(name);
            return child == null ? string.Empty : child.InnerText;
        }

        /// <summary>
        /// The release element lists the release names separated by spaces; the title's Release
        /// line shows them one under another.
        /// </summary>
        public static string Releases(string release)
        {
            string[] imena = release.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("\n", imena);
        }

        /// <summary>
        /// Reads a subtitle's page and returns the site-relative path of its download link, or an
        /// empty text when the page has none.
        /// </summary>
        public static string ScrapeHTML(string pageUrl)
        {
            HtmlDocument doc = new HtmlWeb().Load(pageUrl);
            HtmlNode link = doc.DocumentNode.SelectSingleNode("//a[contains(@href, '/download')]");
            return link == null ? string.Empty : link.GetAttributeValue("href", string.Empty);
        }
    }
}
