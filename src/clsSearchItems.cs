/*
 * Keeps the search history as Item elements under a SearchItems root in an XML file in the Data
 * folder, and shares it through one lazily created instance. Lista loads the file on its first
 * read and returns null while no file exists. AddSearchItem creates the file on the first write.
 * Otherwise it appends the query unless the loaded list already holds it, then reloads the list
 * from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TitloviDownloader
{
    class clsSearchItems : Interfaces.IclsSearchItems
    {
        List<clsUpitiPretrage> _lista;
        string path = AppDomain.CurrentDomain.BaseDirectory + "\\Data\\SearchItems.xml";

        /// <summary>
        /// The static field is set only when Instanca is first read, so the runtime creates one
        /// instance lazily and thread-safely.
        /// </summary>
        private class Nested
        {
            internal static readonly clsSearchItems instance = new clsSearchItems();
        }

        private clsSearchItems() { }

        public static clsSearchItems Instanca
        {
            get { return Nested.instance; }
        }

        public List<clsUpitiPretrage> Lista
        {
            get
            {
                // A null list is loaded again on each read, so a file created later is picked up.
                if(_lista == null)
                {
                    GetSearchItems();
                }
                return _lista;
            }
        }

        private void GetSearchItems()
        {
            if (!File.Exists(path))
            {
                _lista = null;
                return;
            }

            _lista = new List<clsUpitiPretrage>();

            XmlTextReader textReader = new XmlTextReader(path);

            // The reader starts before the first node, so the first pass finds no text and the
            // loop then advances with Read to the end. Every text node becomes one entry, and
            // whitespace between elements is a different node type, so it is skipped.
            do
            {
                XmlNodeType nType = textReader.NodeType;

                    if (nType == XmlNodeType.Text)
                    {
                        _lista.Add(new clsUpitiPretrage() { searchItem = textReader.Value });
                    }

            } while (textReader.Read());

            textReader.Close();
        }

        public void AddSearchItem(string searchQuery)
        {
            if (!File.Exists(path))
            {
                //napraviti novi file
                kreirajNoviFile(searchQuery);
                return;
            }

            // Duplicates are matched case-sensitively against the loaded list only, and an exact
            // match leaves the file unchanged. When the list is not loaded, the query is appended
            // without this check.
            if(_lista != null)
            {
                bool postoji = false;
                foreach(clsUpitiPretrage upiti in _lista)
                {
                    if(upiti.searchItem.Equals(searchQuery))
                    {
                        postoji = true;
                        break;
                    }
                }
                if(postoji == false)
                {
                    dodajNoviZapis(searchQuery);
                    return;
                }
            }
            else
            {
                dodajNoviZapis(searchQuery);
            }
        }

        private void dodajNoviZapis(string searchQuery)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);

            // The root element must be the SearchItems element that kreirajNoviFile writes.
            XmlNode root = xmlDoc.SelectSingleNode("SearchItems");

            XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "Item", null);
            node.InnerText = searchQuery;

            root.AppendChild(node);
            xmlDoc.Save(path);

            // Reloading keeps the cached list equal to the file, so the next duplicate check sees
            // the new entry.
            GetSearchItems();
        }

        /// <summary>
        /// The first write creates the file with one item. The list is unloaded, also when it
        /// still holds a deleted history, so the next Lista read picks it up from disk.
        /// </summary>
        private void kreirajNoviFile(string searchQuery)
        {
            XmlTextWriter textWriter = new XmlTextWriter(path, System.Text.Encoding.UTF8);

            textWriter.WriteStartDocument();
            textWriter.WriteStartElement("SearchItems");
            textWriter.WriteStartElement("Item");
            textWriter.WriteString(searchQuery);
            textWriter.WriteEndElement();
            textWriter.WriteEndElement();
            textWriter.WriteEndDocument();
            textWriter.Close();

            _lista = null;
        }
    }
}
