namespace Jalberia.e_Invoice.Shared.Conversion
{
    /// <summary>
    /// A conversion from a source invoice format into InvoiceType XML, as text or from file to file.
    /// </summary>
    public abstract class BaseConversion
    {
        public abstract string LoadFromBase(string aSourceDataAsString);

        public abstract void LoadFromBaseFile(string aSourceFileName, string aDestFileName);
    }
}
