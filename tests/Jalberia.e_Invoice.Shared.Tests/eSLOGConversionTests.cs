/*
 * Passes eSLOG XML text through eSLOGConversion, used as a BaseConversion, and deserializes the
 * output with XmlConversionTests.Read so tests assert on InvoiceType fields. Sample carries HEADER
 * and REFERENCE placeholders that Source fills, so tests can reorder or drop those blocks. Other
 * variants come from Replace calls on the finished text, and each search text occurs once in it.
 * Partner, line, tax and note mapping are covered, along with a windows-1251 file, kind and
 * function codes, the source of the invoice number, zero tax bases, unknown units and rejected
 * dates or currencies.
 */
using System;
using System.IO;
using System.Text;
using Jalberia.e_Invoice.Shared.Conversion;
using Xunit;

namespace Jalberia.e_Invoice.Shared.Tests
{
    public class eSLOGConversionTests
    {
        /// <summary>
        /// Kept apart from Sample so the Theory can change its kind and function codes on their
        /// own.
        /// </summary>
        private const string Header = """
            <GlavaRacuna>
                  <VrstaRacuna>380</VrstaRacuna>
                  <FunkcijaRacuna>9</FunkcijaRacuna>
                  <StevilkaRacuna>2026-0042</StevilkaRacuna>
                </GlavaRacuna>
            """;

        private const string Sample = """
            <?xml version="1.0" encoding="windows-1251"?>
            <IzdaniRacunEnostavni>
              <Racun>
                HEADER
                <DatumiRacuna><VrstaDatuma>137</VrstaDatuma><DatumRacuna>20260310</DatumRacuna></DatumiRacuna>
                <DatumiRacuna><VrstaDatuma>325</VrstaDatuma><DatumRacuna>2026-03-09T12:30:00</DatumRacuna></DatumiRacuna>
                <Valuta><KodaValute>EUR</KodaValute></Valuta>
                <PodatkiPodjetja>
                  <NazivNaslovPodjetja><VrstaPartnerja>II</VrstaPartnerja><NazivPartnerja><NazivPartnerja1>Alfa </NazivPartnerja1><NazivPartnerja2>d.o.o.</NazivPartnerja2></NazivPartnerja><Ulica><Ulica1>Dunajska 5</Ulica1></Ulica><Kraj>Ljubljana</Kraj><KodaDrzave>SI</KodaDrzave><PostnaStevilka>1000</PostnaStevilka></NazivNaslovPodjetja>
                  <ReferencniPodatkiPodjetja><VrstaPodatkaPodjetja>VA</VrstaPodatkaPodjetja><PodatekPodjetja>SI12345678</PodatekPodjetja></ReferencniPodatkiPodjetja>
                  <KontaktiPodjetja><KontaktnaOseba><ImeOsebe>Ana Novak</ImeOsebe></KontaktnaOseba><Komunikacije><VrstaKomunikacije>TE</VrstaKomunikacije><StevilkaKomunikacije>+386 1 234</StevilkaKomunikacije></Komunikacije><Komunikacije><VrstaKomunikacije>EM</VrstaKomunikacije><StevilkaKomunikacije>ana@alfa.si</StevilkaKomunikacije></Komunikacije></KontaktiPodjetja>
                </PodatkiPodjetja>
                <PodatkiPodjetja>
                  <NazivNaslovPodjetja><VrstaPartnerja>DP</VrstaPartnerja><NazivPartnerja><NazivPartnerja1>Бета ЕООД</NazivPartnerja1></NazivPartnerja><Ulica><Ulica1>ул. Витоша 1</Ulica1></Ulica><Kraj>София</Kraj><KodaDrzave>BG</KodaDrzave><PostnaStevilka>1000</PostnaStevilka></NazivNaslovPodjetja>
                  <ReferencniPodatkiPodjetja><VrstaPodatkaPodjetja>VA</VrstaPodatkaPodjetja><PodatekPodjetja>BG987654321</PodatekPodjetja></ReferencniPodatkiPodjetja>
                  <KontaktiPodjetja><Komunikacije><VrstaKomunikacije>FX</VrstaKomunikacije><StevilkaKomunikacije>+359 2 999</StevilkaKomunikacije></Komunikacije></KontaktiPodjetja>
                </PodatkiPodjetja>
                <PlacilniPogoji><PlacilniRoki><Datum>2026-04-09</Datum></PlacilniRoki></PlacilniPogoji>
                <PostavkeRacuna>
                  <Postavka><StevilkaVrstice>1</StevilkaVrstice></Postavka>
                  <OpisiArtiklov><KodaOpisaArtikla>F</KodaOpisaArtikla><OpisArtikla><OpisArtikla1>Хартия</OpisArtikla1><OpisArtikla2>А4</OpisArtikla2></OpisArtikla></OpisiArtiklov>
                  <DodatnaIdentifikacijaArtikla><StevilkaArtiklaDodatna>P-100</StevilkaArtiklaDodatna></DodatnaIdentifikacijaArtikla>
                  <KolicinaArtikla><Kolicina>2</Kolicina><EnotaMere>PCE</EnotaMere></KolicinaArtikla>
                  <ZneskiPostavke><VrstaZneskaPostavke>66</VrstaZneskaPostavke><ZnesekPostavke>21</ZnesekPostavke></ZneskiPostavke>
                  <CenaPostavke><VrstaCene>AAB</VrstaCene><Cena>10.5</Cena></CenaPostavke>
                  <DavkiPostavke><DavkiNaPostavki><VrstaDavkaPostavke>VAT</VrstaDavkaPostavke><OdstotekDavkaPostavke>20</OdstotekDavkaPostavke></DavkiNaPostavki><ZneskiDavkovPostavke><VrstaZneskaDavkaPostavke>124</VrstaZneskaDavkaPostavke><Znesek>4.2</Znesek></ZneskiDavkovPostavke></DavkiPostavke>
                </PostavkeRacuna>
                <PostavkeRacuna>
                  <Postavka><StevilkaVrstice>2</StevilkaVrstice></Postavka>
                  <OpisiArtiklov><KodaOpisaArtikla>F</KodaOpisaArtikla><OpisArtikla><OpisArtikla1>Тонер</OpisArtikla1></OpisArtikla></OpisiArtiklov>
                  <DodatnaIdentifikacijaArtikla><StevilkaArtiklaDodatna>T-7</StevilkaArtiklaDodatna></DodatnaIdentifikacijaArtikla>
                  <KolicinaArtikla><Kolicina>1.5</Kolicina><EnotaMere>KGM</EnotaMere></KolicinaArtikla>
                  <ZneskiPostavke><VrstaZneskaPostavke>66</VrstaZneskaPostavke><ZnesekPostavke>79</ZnesekPostavke></ZneskiPostavke>
                  <CenaPostavke><VrstaCene>AAA</VrstaCene><Cena>60</Cena></CenaPostavke>
                  <CenaPostavke><VrstaCene>AAB</VrstaCene><Cena>52.67</Cena></CenaPostavke>
                  <DavkiPostavke><DavkiNaPostavki><VrstaDavkaPostavke>VAT</VrstaDavkaPostavke><OdstotekDavkaPostavke>9.5</OdstotekDavkaPostavke></DavkiNaPostavki><ZneskiDavkovPostavke><VrstaZneskaDavkaPostavke>125</VrstaZneskaDavkaPostavke><Znesek>79</Znesek></ZneskiDavkovPostavke></DavkiPostavke>
                </PostavkeRacuna>
                <PovzetekDavkovRacuna><DavkiRacuna><OdstotekDavka>20</OdstotekDavka></DavkiRacuna><ZneskiDavkov><VrstaZneskaDavka>124</VrstaZneskaDavka><ZnesekDavka>19</ZnesekDavka></ZneskiDavkov><ZneskiDavkov><VrstaZneskaDavka>125</VrstaZneskaDavka><ZnesekDavka>95</ZnesekDavka></ZneskiDavkov></PovzetekDavkovRacuna>
                <PovzetekZneskovRacuna><ZneskiRacuna><VrstaZneska>86</VrstaZneska><ZnesekRacuna>114.004</ZnesekRacuna></ZneskiRacuna></PovzetekZneskovRacuna>
                <PoljubnoBesedilo><VrstaBesedila>ZZZ</VrstaBesedila><Besedilo><Tekst1>Plačilo v </Tekst1><Tekst2>30 dneh</Tekst2></Besedilo></PoljubnoBesedilo>
                REFERENCE
              </Racun>
            </IzdaniRacunEnostavni>
            """;

        /// <summary>
        /// An ON reference. Its number replaces the header's invoice number only when it comes
        /// after the header.
        /// </summary>
        private const string Reference = "<ReferencniDokumenti><VrstaDokumenta>ON</VrstaDokumenta><StevilkaDokumenta>ORD-7</StevilkaDokumenta></ReferencniDokumenti>";

        /// <summary>
        /// Optional arguments let a test reorder the blocks or pass an empty string to leave one
        /// out.
        /// </summary>
        private static string Source(string header = Header, string reference = Reference)
        {
            return Sample.Replace("HEADER", header).Replace("REFERENCE", reference);
        }

        private static InvoiceType Convert(string eSLOG)
        {
            // Typed as BaseConversion, so the call goes through LoadFromBase as BaseConversion
            // exposes it.
            BaseConversion conversion = new eSLOGConversion();
            return XmlConversionTests.Read(conversion.LoadFromBase(eSLOG));
        }

        [Fact]
        public void LoadFromBaseWritesTheInvoiceFromESLOGText()
        {
            InvoiceType invoice = Convert(Source());

            Assert.Equal(DocumentTypeType.Invoice, invoice.DocumentType);
            // Kind 380 with function 9 gives Invoice, the upper-case text ФАКТУРА and InvoiceKind
            // 0.
            Assert.Equal("ФАКТУРА", invoice.DocumentTypeText);
            Assert.Equal("0", invoice.InvoicePreamble.InvoiceKind);
            // The number is ORD-7 from the ON reference, not the header's number. In Source the
            // reference follows the header, and AnONReferenceBeforeTheHeaderLeavesTheHeadersNumber
            // shows the other order.
            Assert.Equal("ORD-7", invoice.InvoicePreamble.InvoiceNumber);
            // The DatumiRacuna of kind 137 gives InvoiceDate from the compact yyyyMMdd form. Kind
            // 325 gives InvoiceTaxDate, keeping its time of day.
            Assert.Equal(new DateTime(2026, 3, 10), invoice.InvoicePreamble.InvoiceDate);
            Assert.Equal(new DateTime(2026, 3, 9, 12, 30, 0), invoice.InvoicePreamble.InvoiceTaxDate);
            Assert.Equal(CurrencyType.EUR, invoice.InvoiceCurrency);

            // Partner II is the biller and DP the recipient, and each VA reference is the VAT
            // number. FurtherIdentification holds that number without its two-letter country
            // prefix, so SI12345678 gives 12345678.
            Assert.Equal("SI12345678", invoice.Biller.VATIdentificationNumber);
            Assert.Equal("12345678", invoice.Biller.FurtherIdentification[0].Value);
            // NazivPartnerja1 and NazivPartnerja2 are joined as they stand, so the trailing space
            // in the first part supplies the gap.
            Assert.Equal("Alfa d.o.o.", invoice.Biller.Address.Name);
            // Country codes SI and BG become the English country names.
            Assert.Equal("Slovenia", invoice.Biller.Address.Country);
            // The contact person's name fills Contact. Communications typed TE, EM and FX fill
            // Phone, Email and Fax.
            Assert.Equal("Ana Novak", invoice.Biller.Address.Contact);
            Assert.Equal("+386 1 234", invoice.Biller.Address.Phone);
            Assert.Equal("ana@alfa.si", invoice.Biller.Address.Email);
            Assert.Equal("987654321", invoice.InvoiceRecipient.FurtherIdentification[0].Value);
            Assert.Equal("ул. Витоша 1", invoice.InvoiceRecipient.Address.Street);
            Assert.Equal("Bulgaria", invoice.InvoiceRecipient.Address.Country);
            Assert.Equal("+359 2 999", invoice.InvoiceRecipient.Address.Fax);
            Assert.Equal(new DateTime(2026, 4, 9), invoice.PaymentConditions.DueDate);

            ListLineItemType[] lines = invoice.Details.ItemList[0].ListLineItem;
            Assert.Equal(2, lines.Length);
            // The two description parts come out as one entry, with a space before each part,
            // hence the leading space. Note parts, by contrast, are joined with nothing added.
            Assert.Equal(new[] { " Хартия А4" }, lines[0].Description);
            // Unit codes map to Bulgarian short names: PCE gives брой and KGM gives кг.
            Assert.Equal("брой", lines[0].Quantity.Unit);
            Assert.Equal(10.5M, lines[0].UnitPriceAsDecimal);
            Assert.Equal(20M, lines[0].TaxRate.ValueAsDecimal);
            // StevilkaVrstice becomes PositionNumber, and StevilkaArtiklaDodatna becomes
            // BillersArticleNumber.
            Assert.Equal("2", lines[1].PositionNumber);
            Assert.Equal("T-7", lines[1].BillersArticleNumber);
            Assert.Equal("кг", lines[1].Quantity.Unit);
            Assert.Equal(1.5M, lines[1].Quantity.ValueAsDecimal);
            // Line two has an AAA price of 60 and an AAB price of 52.67, and the AAB price is the
            // one expected. Its amount 79 stays as the source text.
            Assert.Equal(52.67M, lines[1].UnitPriceAsDecimal);
            Assert.Equal("79", lines[1].LineItemAmount);
            // The line rate is OdstotekDavkaPostavke, here 9.5, kept as a decimal.
            Assert.Equal(9.5M, lines[1].TaxRate.ValueAsDecimal);

            ItemType tax = Assert.IsType<ItemType>(Assert.Single(invoice.Tax.VAT.Items));
            // In the tax summary, the amount of kind 124 (19) is the tax and the amount of kind
            // 125 (95) is the taxed base. 19 / 95 is exactly 20%, equal to OdstotekDavka, so this
            // sample alone can't tell which one the rate comes from.
            Assert.Equal(19M, tax.AmountAsDecimal);
            Assert.Equal(95M, tax.TaxedAmountAsDecimal);
            Assert.Equal(20M, tax.TaxRate.ValueAsDecimal);
            // The kind 86 total of 114.004 is expected as 114, so the 0.004 is dropped.
            Assert.Equal(114M, invoice.TotalGrossAmountAsDecimal);

            // Other holds a note keyed Note0 for the single PoljubnoBesedilo, then a Words entry
            // with the gross total 114 written out in words.
            Assert.Equal(2, invoice.Other.Length);
            Assert.Equal("Note0", invoice.Other[0].Key);
            Assert.Equal("Plačilo v 30 dneh", invoice.Other[0].Value);
            Assert.Equal("Words", invoice.Other[1].Key);
            Assert.Equal("сто и четиринадесет лева и 00 ст.", invoice.Other[1].Value);
        }

        [Fact]
        public void LoadFromBaseFileReadsCodePage1251()
        {
            string source = Path.GetTempFileName(), dest = Path.GetTempFileName();
            // č has no code in windows-1251, so the note is changed to a plain c before encoding.
            // Sample already declares that encoding.
            File.WriteAllBytes(source, Encoding.GetEncoding(1251).GetBytes(Source().Replace("Plačilo", "Placilo")));

            new eSLOGConversion().LoadFromBaseFile(source, dest);

            string written = File.ReadAllText(dest);
            Assert.Contains("<Invoice xmlns", written);
            Assert.Contains("<Name>Бета ЕООД</Name>", written);
            // The leading space of the joined description survives into the written file.
            Assert.Contains("<Description> Хартия А4</Description>", written);
        }

        /// <summary>
        /// In these rows, function 9 gives InvoiceKind 0 and function 31 gives 1.
        /// </summary>
        [Theory]
        [InlineData("325", "9", DocumentTypeType.ProformInvoice, "0")]
        [InlineData("381", "31", DocumentTypeType.CreditMemo, "1")]
        [InlineData("383", "9", DocumentTypeType.DebitMemo, "0")]
        [InlineData("386", "31", DocumentTypeType.InvoiceForAdvancePayment, "1")]
        public void DocumentKindsAndFunctionsGiveTheTypeAndKind(string kind, string function, DocumentTypeType type, string invoiceKind)
        {
            // The replacements run on Header before Source inserts it, so the 325 date kind
            // elsewhere in Sample stays untouched. >9< occurs only as the function code.
            InvoiceType invoice = Convert(Source(Header.Replace(">380<", ">" + kind + "<").Replace(">9<", ">" + function + "<")));

            Assert.Equal(type, invoice.DocumentType);
            Assert.Equal(invoiceKind, invoice.InvoicePreamble.InvoiceKind);
        }

        [Fact]
        public void AnONReferenceBeforeTheHeaderLeavesTheHeadersNumber()
        {
            // Puts the ON reference before the header and passes an empty reference for the slot
            // after it.
            InvoiceType invoice = Convert(Source(Reference + Header, ""));

            Assert.Equal("2026-0042", invoice.InvoicePreamble.InvoiceNumber);
        }

        [Fact]
        public void TheTaxRateIsZeroWhereTheBaseIsZero()
        {
            // Sets the kind 125 base to 0 while OdstotekDavka still says 20. The rate is expected
            // as 0, not 20.
            InvoiceType invoice = Convert(Source().Replace("<ZnesekDavka>95<", "<ZnesekDavka>0<"));

            Assert.Equal(0M, ((ItemType)invoice.Tax.VAT.Items[0]).TaxRate.ValueAsDecimal);
        }

        [Fact]
        public void AnUnknownUnitCodeGivesAnEmptyUnit()
        {
            // BOX has no mapping, so the unit is an empty string rather than an error.
            InvoiceType invoice = Convert(Source().Replace("<EnotaMere>KGM<", "<EnotaMere>BOX<"));

            Assert.Equal("", invoice.Details.ItemList[0].ListLineItem[1].Quantity.Unit);
        }

        [Fact]
        public void ANoteWithOneTextLineKeepsIt()
        {
            // With Tekst1 alone, the note keeps its trailing space exactly.
            InvoiceType invoice = Convert(Source().Replace("<Tekst2>30 dneh</Tekst2>", ""));

            Assert.Equal("Plačilo v ", invoice.Other[0].Value);
        }

        [Fact]
        public void ADateOfAnotherShapeOrAnUnknownCurrencyThrows()
        {
            // A day.month.year DatumRacuna throws FormatException. Dates have to come in a shape
            // the converter reads, such as the compact and ISO forms in Sample.
            Assert.Throws<FormatException>(() => Convert(Source().Replace("20260310", "10.03.2026")));
            // Currency codes are matched case-sensitively, so lower-case eur throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Convert(Source().Replace("<KodaValute>EUR<", "<KodaValute>eur<")));
        }
    }
}
