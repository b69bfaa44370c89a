/*
 * Window that offers a newer version. It shows the version message and release notes built from
 * the signed notice, and lets the user turn off update checks. Either button sets CheckForUpdate
 * to No when the box is cleared, and Yes also opens the page in forumLink with its default handler
 * before closing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;

namespace TitloviDownloader
{
    public partial class winUpdateCheck : Window
    {
        Interfaces.IclsXmlPostavke xmlPostavke = clsXmlPostavke.Instanca;
        string forumLink = @"http://forum.titlovi.com/titlovidownloader_t31448.html";

        public winUpdateCheck()
        {
            InitializeComponent();
            procitajPostavke();
        }

        /// <summary>
        /// Values other than Yes and No leave the checkbox in its XAML default state.
        /// </summary>
        private void procitajPostavke()
        {
            if (xmlPostavke.CheckForUpdate == "Yes")
            {
                chkCheckUpdate.IsChecked = true;
            }
            else if (xmlPostavke.CheckForUpdate == "No")
            {
                chkCheckUpdate.IsChecked = false;
            }
        }

        /// <summary>
        /// Walks every descendant of the notice in document order and turns list, paragraph and
        /// bold elements into blocks, so they appear in the order the notice gives. Other names,
        /// such as Version and Url, add nothing. A list becomes a decimal-numbered list with one
        /// item for each descendant element at any depth, and each item shows that element's full
        /// text.
        /// </summary>
        public void newVersionDetails(string verzija, XElement xElement)
        {
            FlowDocument flowDocRTF = new FlowDocument();

            foreach (XElement el in xElement.Descendants())
            {
                switch (el.Name.ToString())
                {
                    case "list":
                        List listItem = new List();
                        listItem.MarkerStyle = TextMarkerStyle.Decimal;

                        foreach (XElement element in el.Descendants())
                        {
                            ListItem li = new ListItem(new Paragraph(new Run(element.Value)));
                            listItem.ListItems.Add(li);
                        }
                        flowDocRTF.Blocks.Add(listItem);
                        break;
                    case "paragraph":
                        Paragraph paragraph = new Paragraph();
                        paragraph.Inlines.Add(new Run(el.Value));
                        flowDocRTF.Blocks.Add(paragraph);
                        break;
                    case "bold":
                        Bold bold = new Bold();
                        bold.Inlines.Add(new Run(el.Value));

                        Paragraph par1 = new Paragraph();
                        par1.Inlines.Add(bold);

                        flowDocRTF.Blocks.Add(par1);
                        break;
                }
            }

            txtChanges.Document = flowDocRTF;

            lblNewVersion.Content = verzija;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is compared with false, so a null (indeterminate) state leaves the setting
            // unchanged.
            if (chkCheckUpdate.IsChecked == false)
            {
                AzurirajPostavkeProvjere();
            }

            this.Close();
        }

        private void AzurirajPostavkeProvjere()
        {
            xmlPostavke.CheckForUpdate = "No";
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            if (chkCheckUpdate.IsChecked == false)
            {
                AzurirajPostavkeProvjere();
            }

            System.Diagnostics.Process.Start(forumLink);

            this.Close();
        }
    }
}
