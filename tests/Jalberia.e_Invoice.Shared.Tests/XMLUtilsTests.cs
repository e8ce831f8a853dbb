/*
 * Checks both QueryXML overloads. The file-path overload returns the text of the first node an
 * XPath selects, or null when nothing matches. The XmlDocument overload binds the given namespace
 * URI to the prefix a before querying.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace Jalberia.e_Invoice.Shared.Tests
{
    public class XMLUtilsTests
    {
        [Fact]
        public void QueryXMLReadsTheFirstSelectedNodeOfAFileOrNull()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<Invoice><Line><Amount>10.50</Amount></Line><Line><Amount>79.00</Amount></Line></Invoice>");

            Assert.Equal("10.50", XMLUtils.QueryXML(file, "/Invoice/Line/Amount"));
            // XPath positions count from 1, so Line[2] is the second line.
            Assert.Equal("79.00", XMLUtils.QueryXML(file, "/Invoice/Line[2]/Amount"));
            Assert.Null(XMLUtils.QueryXML(file, "/Invoice/Total"));
        }

        [Fact]
        public void QueryXMLBindsTheNamespaceToPrefixA()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Invoice xmlns='urn:invoice'><Note>first</Note><Note>second</Note><Note xmlns='urn:other'>other</Note></Invoice>");

            Assert.Equal("first", XMLUtils.QueryXML(doc, "//a:Note", "urn:invoice"));
            // The third Note redeclares its default namespace, so only binding a to that URI
            // reaches it.
            Assert.Equal("other", XMLUtils.QueryXML(doc, "//a:Note", "urn:other"));
            Assert.Null(XMLUtils.QueryXML(doc, "//a:Total", "urn:invoice"));
        }
    }
}
