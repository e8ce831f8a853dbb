/*
 * Pairs a file path with an entry name; both are set in the constructor and can be changed later
 * through properties.
 */
namespace Jalberia.e_Invoice.Shared
{
   public class Entry
    {
        private string filePath;
        private string entryName;
        /// <summary>
        /// Arguments are stored as given, with no null or empty checks.
        /// </summary>
        public Entry(string filePath, string entryName)
        {
            this.filePath = filePath;
            this.entryName = entryName;
        }
        public string EntryName
        {
            get { return entryName; }
            set { entryName = value; }
        }
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
    }
}
