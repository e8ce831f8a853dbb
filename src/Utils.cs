using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Jalberia.e_Invoice.Shared
{
    public static class Utils
    {
        /// <summary>
        /// Makes code page 1251, which both file conversions decode with, available when the library loads.
        /// </summary>
#pragma warning disable CA2255 // a library's own set-up, before any of its calls decodes
        [ModuleInitializer]
        internal static void RegisterCodePages()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
#pragma warning restore CA2255

        /// <summary>
        /// The encoding that the file's byte-order mark names, or Encoding.Default where it has none.
        /// </summary>
        public static Encoding GetFileEncoding(string aFileName)
        {
            using (StreamReader reader = new StreamReader(aFileName, Encoding.Default, true))
            {
                reader.Peek();
                return reader.CurrentEncoding;
            }
        }

        /// <summary>
        /// The encoding that the file's XML declaration names, or Encoding.UTF8 where it names none.
        /// </summary>
        public static Encoding GetXMLEncoding(string aFileName)
        {
            using (XmlReader reader = XmlReader.Create(aFileName))
            {
                reader.Read();
                string encoding = reader.NodeType == XmlNodeType.XmlDeclaration ? reader.GetAttribute("encoding") : null;
                return encoding == null ? Encoding.UTF8 : Encoding.GetEncoding(encoding);
            }
        }
    }
}
