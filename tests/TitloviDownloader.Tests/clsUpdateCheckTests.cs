/*
 * Tests clsUpdateCheck.VerifyXmlFile, which checks an update notice's enveloped XML signature
 * against an RSA key. Potpisi signs the whole document and appends the Signature element to the
 * root.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace TitloviDownloader.Tests
{
    public class clsUpdateCheckTests
    {
        private static XmlDocument Obavijest()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Whitespace is kept exactly as signed, so the canonical form the check digests is the
            // same form that was signed.
            xmlDoc.PreserveWhitespace = true;
            xmlDoc.LoadXml("<Update><Version>9.0.0.0</Version><Url>http://forum.titlovi.com</Url></Update>");
            return xmlDoc;
        }

        private static void Potpisi(XmlDocument xmlDoc, RSA key)
        {
            SignedXml signedXml = new SignedXml(xmlDoc);
            signedXml.SigningKey = key;
            // The empty URI refers to the whole document. The enveloped transform leaves the
            // Signature element out of the digest, so appending it afterwards does not change the
            // digest.
            Reference reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(signedXml.GetXml(), true));
        }

        [Fact]
        public void SignedNoticeIsAcceptedUntilChanged()
        {
            RSA key = new RSACryptoServiceProvider(1024);
            XmlDocument xmlDoc = Obavijest();
            Potpisi(xmlDoc, key);

            Assert.True(clsUpdateCheck.VerifyXmlFile(xmlDoc, key));

            // Editing the version after signing changes the digest, so the check returns false.
            xmlDoc.SelectSingleNode("//Version").InnerText = "99.0.0.0";
            Assert.False(clsUpdateCheck.VerifyXmlFile(xmlDoc, key));
        }

        [Fact]
        public void NoticeWithoutOneSignatureThrows()
        {
            RSA key = new RSACryptoServiceProvider(1024);
            XmlDocument xmlDoc = Obavijest();
            // With no signature at all the check throws rather than returning false.
            Assert.Throws<CryptographicException>(() => clsUpdateCheck.VerifyXmlFile(xmlDoc, key));

            Potpisi(xmlDoc, key);
            // LastChild is the Signature just appended, so this adds a second copy, and two
            // signatures also throw.
            xmlDoc.DocumentElement.AppendChild(xmlDoc.DocumentElement.LastChild.CloneNode(true));
            Assert.Throws<CryptographicException>(() => clsUpdateCheck.VerifyXmlFile(xmlDoc, key));
        }
    }
}
