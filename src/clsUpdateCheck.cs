/*
 * Checks for a newer release against a signed XML notice at the update link taken from the
 * settings. The local public key file must first match a fixed MD5 digest. The notice is then
 * downloaded, its single XML signature is checked with that RSA key, and its Version and Url
 * elements are read. When the server version is higher than the running assembly's, an update
 * window opens on its own STA thread. provjeraVerzije stays silent when the version is current,
 * while rucnaProvjeraVerzije reports it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Linq;


namespace TitloviDownloader
{
    class clsUpdateCheck
    {
        Interfaces.IclsXmlPostavke xmlPostavke = clsXmlPostavke.Instanca;

        string xmlUrl;
        /// <summary>
        /// The lowercase hex MD5 digest that the key file's contents must match before any check
        /// goes ahead.
        /// </summary>
        private static string PKeyHash = "4dd18c8bd10c8eab4b2400dccf954f90";
        string pKeyPath = AppDomain.CurrentDomain.BaseDirectory + "\\Data\\PKey.key";

        public clsUpdateCheck()
        {

        }

        /// <summary>
        /// Requires exactly one element named Signature anywhere in the document. Zero or several
        /// throw CryptographicException, which CheckVersion catches and shows. Otherwise it returns
        /// the result of checking that signature with the given key.
        /// </summary>
        public static bool VerifyXmlFile(XmlDocument xmlDocument, RSA Key)
        {
            SignedXml signedXml = new SignedXml(xmlDocument);

            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("Signature");

            if (nodeList.Count <= 0)
            {
                throw new CryptographicException("Verification failed: No Signature was found in the document.");
            }

            if (nodeList.Count >= 2)
            {
                throw new CryptographicException("Verification failed: More that one signature was found for the document.");
            }

            signedXml.LoadXml((XmlElement)nodeList[0]);
            return signedXml.CheckSignature(Key);
        }

        /// <summary>
        /// Returns true only when an update link is set and the key file hashes to PKeyHash. Each
        /// digest byte is written as two lowercase hex digits, so a 16-byte MD5 gives 32 characters
        /// to compare. It also stores the link in xmlUrl, which CheckVersion reads afterwards to
        /// pick its message.
        /// </summary>
        private bool PrvaKontrola()
        {
            xmlUrl = xmlPostavke.UpdateLink;
            bool flag = true;

            if (!xmlUrl.Equals("Undefined") && !String.IsNullOrEmpty(xmlUrl))
            {
                FileStream fs = new FileStream(pKeyPath, FileMode.Open, FileAccess.Read);
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
                byte[] check = md5.ComputeHash(fs);
                StringBuilder strBuilder = new StringBuilder();

                for (int i = 0; i < check.Length; i++)
                {
                    strBuilder.Append(check[i].ToString("x2"));
                }

                fs.Close();

                string hash = strBuilder.ToString();

                if (hash.CompareTo(PKeyHash) != 0)
                {
                    flag = false;
                }
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Returns null after each failure it reports, and also on a download failure, which it
        /// does not report. Otherwise it returns an array holding the parsed Version, the Url text
        /// and the whole notice as an XElement, in that order.
        /// </summary>
        private object[] CheckVersion()
        {
            bool prvaKontrola = PrvaKontrola();

            if(!prvaKontrola)
            {
                // With no update link there is nothing to check, and the key is not to blame.
                if (xmlUrl.Equals("Undefined") || String.IsNullOrEmpty(xmlUrl))
                {
                    winMessageBox.Show("Update error", "No update link is set.", clsMessageBoxButtons.Close, clsMessageBoxImage.Error);
                    return null;
                }
                winMessageBox.Show("Integrity error", "Public Key mismatch.", clsMessageBoxButtons.Close, clsMessageBoxImage.Error);
                return null;
            }

            object[] param = new object[3];

            Version newVersion = null;
            string url = "";
            XElement xelem = null;

            XmlTextReader reader = null;
            XmlDocument xmldoc = new XmlDocument();
            // Whitespace must stay as received, because the signed digest covers it and
            // reformatted text would fail verification.
            xmldoc.PreserveWhitespace = true;
            // No external resources are resolved while loading. The reader below rejects any DTD,
            // which shows up as a load exception and returns null.
            xmldoc.XmlResolver = null;

            try
            {
                //getting the file from the server
                try
                {
                    // The notice is downloaded once; the version and URL are read from the same
                    // document whose signature is checked below.
                    reader = new XmlTextReader(xmlUrl);
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.Read();
                    xmldoc.Load(reader);

                    xelem = XElement.Load(new XmlNodeReader(xmldoc));
                }
                catch (Exception)
                {
                    return null;
                }
                //checking the signature
                try
                {
                    // The public key is read as XML from the same key file whose digest
                    // PrvaKontrola checked.
                    RSACryptoServiceProvider key = new RSACryptoServiceProvider();

                    string xmlStringKey = "";

                    StreamReader reader2 = new StreamReader(pKeyPath);
                    xmlStringKey = reader2.ReadToEnd(); //public key
                    reader2.Close();

                    key.FromXmlString(xmlStringKey);

                    bool status = VerifyXmlFile(xmldoc, key);

                    if (!status)
                    {
                        winMessageBox.Show("Update error", "The XML signature is not valid.", clsMessageBoxButtons.Close, clsMessageBoxImage.Error);
                        return null;
                    }
                }
                catch (CryptographicException e)
                {
                    winMessageBox.Show("Update error", "Update could not be completed.", e.ToString(), clsMessageBoxButtons.Close, clsMessageBoxImage.Error);
                    return null;
                }

                // Names are compared in full, namespace included, so only Version and Url elements
                // with no namespace match. The signature's own elements are in the XML-DSig
                // namespace and are passed over. If several elements match, the last one wins.
                foreach (XElement el in xelem.Descendants())
                {
                    switch (el.Name.ToString())
                    {
                        case "Version":
                            // An unparsable version string throws here. The outer catch swallows
                            // it and the array is still returned with whatever was set so far, so
                            // callers skip the update unless an earlier Version element parsed.
                            newVersion = new Version(el.Value); //Version
                            break;
                        case "Url":
                            url = el.Value; //URL
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            param[0] = newVersion;
            param[1] = url;
            param[2] = xelem;

            return param;
        }

        /// <summary>
        /// Automatic check: it shows nothing when the notice lacks a version, Url text or content,
        /// or when the running version is not lower.
        /// </summary>
        public void provjeraVerzije()
        {
            object[] values = this.CheckVersion();

            if (values != null)
            {
                Version newVersion = (Version)values[0];
                string url = (string)values[1];
                XElement xelem = (XElement)values[2];

                if (newVersion != null && xelem != null && !String.IsNullOrEmpty(url))
                {
                    Version apvn = Assembly.GetExecutingAssembly().GetName().Version; //application version

                    if (apvn.CompareTo(newVersion) < 0) //je li apliacijska verzija manja od novije verzije na serveru
                    {
                        //there is new version - do updating

                        ThreadStart threadStart = new ThreadStart(delegate()
                        {
                            winUpdateCheck update = new winUpdateCheck();

                            string ver = "A new version of TitloviDownloader (" + newVersion.ToString() + ")\nis available. Would you like to download it?";
                            update.newVersionDetails(ver, xelem);
                            update.Show();
                            update.Closed += (sender, e) => { update.Dispatcher.InvokeShutdown(); };
                            System.Windows.Threading.Dispatcher.Run();
                        });

                        Thread thread = new Thread(threadStart);
                        thread.SetApartmentState(ApartmentState.STA);
                        // A background thread does not keep the process alive after the rest of
                        // the application exits.
                        thread.IsBackground = true;
                        thread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Manual check: it follows the same flow as provjeraVerzije but also tells the user when
        /// the running version is current. A download failure still returns silently.
        /// </summary>
        public void rucnaProvjeraVerzije()
        {
            object[] values = this.CheckVersion();

            if (values != null)
            {
                Version newVersion = (Version)values[0];
                string url = (string)values[1];
                XElement xelem = (XElement)values[2];

                if (newVersion != null && xelem != null && !String.IsNullOrEmpty(url))
                {
                    Version apvn = Assembly.GetExecutingAssembly().GetName().Version; //application version

                    if (apvn.CompareTo(newVersion) < 0) //je li apliacijska verzija manja od novije verzije na serveru
                    {
                        //there is new version - do updating

                        ThreadStart threadStart = new ThreadStart(delegate()
                            {
                                winUpdateCheck update = new winUpdateCheck();

                                string ver = "A new version of TitloviDownloader (" + newVersion.ToString() + ")\nis available. Would you like to download it?";
                                update.newVersionDetails(ver, xelem);
                                update.Show();
                                update.Closed += (sender, e) => { update.Dispatcher.InvokeShutdown(); };
                                System.Windows.Threading.Dispatcher.Run();
                            });

                        Thread thread = new Thread(threadStart);
                        thread.Name = "dretva";
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();
                    }
                    else
                    {
                        winMessageBox.Show("Update check", "You have the latest version.", clsMessageBoxButtons.OK, clsMessageBoxImage.Information);
                    }
                }
            }
        }
    }
}
