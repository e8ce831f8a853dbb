/*
 * Runs an XPath expression over an XML file or a loaded XmlDocument. It returns the string value
 * of the first matching node, or null when nothing matches.
 */
using System.Xml;
using System.Xml.XPath;

namespace Jalberia.e_Invoice.Shared
{       
    public static class XMLUtils
    {
        /// <summary>
        /// Loads the whole file into a new XPathDocument on every call; the string result is
        /// returned as an object.
        /// </summary>
        public static object QueryXML(string aFileName, string strExpression)
        {
            XPathNavigator navigator;
            XPathDocument doc = new XPathDocument(aFileName);
            navigator = doc.CreateNavigator();
            XPathNodeIterator iterator = navigator.Select(strExpression);
            if (!iterator.MoveNext()) return null;
            return iterator.Current.Value;
        }

        /// <summary>
        /// The given namespace is bound to prefix "a", so expressions must name its elements as
        /// "a:Name". The document is first copied into a read-only XPathDocument.
        /// </summary>
        public static object QueryXML(XmlDocument doc, string strExpression, string aNamespace)
        {
            XPathNavigator navigator;
            XPathDocument docNav;
            XPathNodeIterator iterator;
            XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
            manager.AddNamespace("a", aNamespace);

            XmlNodeReader xnr = new XmlNodeReader(doc);
            docNav = new XPathDocument(xnr);
            navigator = docNav.CreateNavigator();
            iterator = navigator.Select(strExpression, manager);
            if (!iterator.MoveNext()) return null;
            return iterator.Current.Value;
        }
    }
}
