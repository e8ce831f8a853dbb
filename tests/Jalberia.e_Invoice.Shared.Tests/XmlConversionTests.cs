/*
 * Passes e-faktura XML text through XmlConversion and deserializes the result back into
 * InvoiceType, so each test asserts on typed fields rather than raw XML. Sample is one full
 * invoice. Most tests build a variant of it with Replace or Remove, so each search text must match
 * Sample exactly, or the edit changes nothing. Mapping, a windows-1251 file, type and origin
 * codes, foreign currencies, reductions, and missing Tax or Custom blocks are each covered.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Xunit;

namespace Jalberia.e_Invoice.Shared.Tests
{
    public class XmlConversionTests
    {
        /// <summary>
        /// The raw literal loses the indentation of its closing quotes. The Custom elements at the
        /// end feed DealPlace and the MOL fields asserted below.
        /// </summary>
        private const string Sample = """
            <?xml version="1.0" encoding="utf-8"?>
            <InvoiceType xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
              <GeneratingSystem>Billing 2</GeneratingSystem>
              <InvoiceHeader>
                <InvoiceTypeCode>INV</InvoiceTypeCode>
                <InvoiceNumber>0000001234</InvoiceNumber>
                <InvoiceDate>2026-03-10</InvoiceDate>
                <InvoiceOriginCode>ORIG</InvoiceOriginCode>
                <InvoiceCreatedBy>Мария Петрова</InvoiceCreatedBy>
                <TaxPointDate>2026-03-09</TaxPointDate>
              </InvoiceHeader>
              <Biller>
                <VATIdentificationNumber>BG123456789</VATIdentificationNumber>
                <IdentificationNumber>123456789</IdentificationNumber>
                <OrderReference><ID>ORD-7</ID><Description>Поръчка</Description></OrderReference>
                <Address><Name>Алфа ООД</Name><Street>ул. Шипка 5</Street><Town>София</Town><Email>office@alfa.bg, sales@alfa.bg</Email><Web>alfa.bg</Web></Address>
              </Biller>
              <Recipient>
                <VATIdentificationNumber>BG987654321</VATIdentificationNumber>
                <IdentificationNumber>987654321</IdentificationNumber>
                <Address><Name>Бета ЕООД</Name><Town>Пловдив</Town></Address>
              </Recipient>
              <Details>
                <ItemList>
                  <ListLineItem>
                    <ListElement Usage="Number">1</ListElement>
                    <ListElement Usage="Description">Хартия А4</ListElement>
                    <ListElement Usage="Quantity">2</ListElement>
                    <ListElement Usage="Unit">пакет</ListElement>
                    <ListElement Usage="UnitPrice">10.50</ListElement>
                    <ListElement Usage="Amount">21.00</ListElement>
                    <ListElement Usage="TaxRate">9</ListElement>
                  </ListLineItem>
                  <ListLineItem>
                    <ListElement Usage="Number">2</ListElement>
                    <ListElement Usage="Description">Тонер</ListElement>
                    <ListElement Usage="UnitPrice">79.00</ListElement>
                    <ListElement Usage="Amount">79.00</ListElement>
                  </ListLineItem>
                </ItemList>
                <TotalVATExcludedAmount>100.00</TotalVATExcludedAmount>
              </Details>
              <Tax><VAT><TaxedAmount>100.004</TaxedAmount><Percentage>20</Percentage><Amount>20.00</Amount></VAT></Tax>
              <TotalGrossAmount Currency="BGN">120.00</TotalGrossAmount>
              <PaymentMethod xsi:type="CreditTransferType">
                <Comment>По банков път</Comment>
                <BeneficiaryAccount><BankName>Банка</BankName><BankCode BankCodeType="BG">UBBS</BankCode><BankAccountNr>12345</BankAccountNr><IBAN>BG80BNBG96611020345678</IBAN></BeneficiaryAccount>
              </PaymentMethod>
              <PaymentConditions><DueDate>2026-03-24</DueDate></PaymentConditions>
              <PresentationDetails><URL>https://alfa.bg/i/1234</URL><LogoURL>https://alfa.bg/logo.png</LogoURL><DocumentTitle>Фактура 1234</DocumentTitle></PresentationDetails>
              <Custom ID="MOLBiller">Иван Иванов</Custom>
              <Custom ID="MOLRecipient">Петър Петров</Custom>
              <Custom ID="PlaceIssue">София</Custom>
            </InvoiceType>
            """;

        /// <summary>
        /// Turns converter output back into an InvoiceType with XmlSerializer. It is internal so
        /// that eSLOGConversionTests can reuse it.
        /// </summary>
        internal static InvoiceType Read(string xml)
        {
            return (InvoiceType)new XmlSerializer(typeof(InvoiceType)).Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// Runs the static string overload of XmlConversion.Convert, then Read.
        /// </summary>
        private static InvoiceType Convert(string eFaktura)
        {
            return Read(XmlConversion.Convert(eFaktura));
        }

        [Fact]
        public void ConvertWritesTheInvoiceFromEFakturaText()
        {
            InvoiceType invoice = Convert(Sample);

            Assert.Equal(DocumentTypeType.Invoice, invoice.DocumentType);
            Assert.Equal(CurrencyType.BGN, invoice.InvoiceCurrency);
            Assert.Equal("0000001234", invoice.InvoicePreamble.InvoiceNumber);
            Assert.Equal(new DateTime(2026, 3, 10), invoice.InvoicePreamble.InvoiceDate);
            // DealPlace comes from the Custom entry with ID PlaceIssue, and each MOL comes from
            // MOLBiller or MOLRecipient.
            Assert.Equal("София", invoice.InvoicePreamble.DealPlace);
            // IdentificationNumber becomes the first FurtherIdentification entry, while the VAT
            // number keeps its own field.
            Assert.Equal("123456789", invoice.Biller.FurtherIdentification[0].Value);
            Assert.Equal("ORD-7", invoice.Biller.OrderReference.OrderID);
            // A comma-and-space separated Email list comes out joined by semicolons, with the
            // space dropped.
            Assert.Equal("office@alfa.bg;sales@alfa.bg", invoice.Biller.Address.Email);
            Assert.Equal("alfa.bg", invoice.Biller.Address.WebAddress);
            Assert.Equal("Иван Иванов", invoice.Biller.MOL);
            Assert.Equal("BG987654321", invoice.InvoiceRecipient.VATIdentificationNumber);
            Assert.Equal("Бета ЕООД", invoice.InvoiceRecipient.Address.Name);
            Assert.Equal("Петър Петров", invoice.InvoiceRecipient.MOL);

            ListLineItemType[] lines = invoice.Details.ItemList[0].ListLineItem;
            Assert.Equal(2, lines.Length);
            Assert.Equal(new[] { "Хартия А4" }, lines[0].Description);
            Assert.Equal("пакет", lines[0].Quantity.Unit);
            // Quantity 2 times UnitPrice 10.50 agrees with Amount 21.00. LineItemAmount keeps that
            // amount as the source text.
            Assert.Equal(2M, lines[0].Quantity.ValueAsDecimal);
            Assert.Equal(10.50M, lines[0].UnitPriceAsDecimal);
            Assert.Equal("21.00", lines[0].LineItemAmount);
            Assert.Equal(9M, lines[0].TaxRate.ValueAsDecimal);
            // The second line has no Quantity, Unit or TaxRate elements. It is still expected with
            // unit бр., quantity 1 and rate 20, the same 20 as the Percentage in Tax.
            Assert.Equal("бр.", lines[1].Quantity.Unit);
            Assert.Equal(1M, lines[1].Quantity.ValueAsDecimal);
            Assert.Equal(20M, lines[1].TaxRate.ValueAsDecimal);

            // Here Tax.VAT holds exactly one item, an ItemType. Without a Tax block it holds a
            // string instead, as NoTaxGivesTheExemptionText shows.
            ItemType tax = Assert.IsType<ItemType>(Assert.Single(invoice.Tax.VAT.Items));
            // The source says 100.004. Decimal equality ignores trailing zeros, so this checks
            // that the extra 0.004 is dropped.
            Assert.Equal(100.00M, tax.TaxedAmountAsDecimal);
            Assert.Equal(20M, tax.TaxRate.ValueAsDecimal);
            Assert.Equal(120.00M, invoice.TotalGrossAmountAsDecimal);
            Assert.Equal(100.00M, invoice.TotalAmountExcludingVAT);

            // A PaymentMethod with xsi:type CreditTransferType becomes a
            // UniversalBankTransactionType. The xsi prefix is declared on the root so the source
            // parses at all.
            UniversalBankTransactionType payment = Assert.IsType<UniversalBankTransactionType>(invoice.PaymentMethod);
            Assert.Equal("BG80BNBG96611020345678", payment.BeneficiaryAccount[0].IBAN);
            Assert.Equal("12345", payment.BeneficiaryAccount[0].BankAccountNr);
            Assert.Equal(CountryCodeType.BG, payment.BeneficiaryAccount[0].BankCode.BankCodeType);
            Assert.Equal(new DateTime(2026, 3, 24), invoice.PaymentConditions.DueDate);
            // Other has one entry per Custom element, three here.
            Assert.Equal(3, invoice.Other.Length);
            Assert.Equal("https://alfa.bg/logo.png", invoice.PresentationDetails.LogoURL);
            // DocumentTitle is read from PresentationDetails but lands on the invoice itself.
            Assert.Equal("Фактура 1234", invoice.DocumentTitle);
        }

        [Fact]
        public void ConvertFileReadsCodePage1251()
        {
            string source = Path.GetTempFileName(), dest = Path.GetTempFileName();
            // Encodes Sample as windows-1251 bytes and rewrites the declared encoding to match.
            // The file overload has to read the file in that encoding for the Cyrillic name to
            // come back intact.
            File.WriteAllBytes(source, Encoding.GetEncoding(1251).GetBytes(Sample.Replace("utf-8", "windows-1251")));
            new XmlConversion().Convert(source, dest);
            string written = File.ReadAllText(dest);
            Assert.StartsWith("<?xml", written);
            Assert.Contains("<Invoice xmlns", written);
            Assert.Contains("<Name>Алфа ООД</Name>", written);
        }

        /// <summary>
        /// Each row swaps the InvoiceTypeCode and InvoiceOriginCode. In every row ORIG gives
        /// InvoiceKind 0 and COPY gives 1, and each type code has its own Bulgarian
        /// DocumentTypeText.
        /// </summary>
        [Theory]
        [InlineData("INV", "ORIG", DocumentTypeType.Invoice, "Фактура", "0")]
        [InlineData("PIN", "COPY", DocumentTypeType.ProformInvoice, "Проформа Фактура", "1")]
        [InlineData("BIL", "ORIG", DocumentTypeType.SelfBilling, "Сметка", "0")]
        [InlineData("DTN", "ORIG", DocumentTypeType.DebitMemo, "Дебитно известие", "0")]
        [InlineData("KTN", "ORIG", DocumentTypeType.CreditMemo, "Кредитно известие", "0")]
        [InlineData("TST", "COPY", DocumentTypeType.TestInvoice, "Тестова фактура", "1")]
        public void TypeAndOriginCodesGiveTheDocumentTypeAndKind(string typeCode, string originCode, DocumentTypeType type, string text, string kind)
        {
            // >INV< and >ORIG< each occur once in Sample, so only the two header codes change.
            InvoiceType invoice = Convert(Sample.Replace(">INV<", ">" + typeCode + "<").Replace(">ORIG<", ">" + originCode + "<"));

            Assert.Equal(type, invoice.DocumentType);
            Assert.Equal(text, invoice.DocumentTypeText);
            Assert.Equal(kind, invoice.InvoicePreamble.InvoiceKind);
        }

        [Fact]
        public void AnotherCurrencyGivesTheAlternativeAmount()
        {
            // Line one's Amount becomes 10.74 with Unit EUR. Line two loses its Amount and gains
            // Quantity 3 and a USD UnitPrice of 5.00.
            InvoiceType invoice = Convert(Sample
                .Replace("<ListElement Usage=\"Amount\">21.00", "<ListElement Usage=\"Amount\" Unit=\"EUR\">10.74")
                .Replace("<ListElement Usage=\"UnitPrice\">79.00</ListElement>\n        <ListElement Usage=\"Amount\">79.00</ListElement>",
                         "<ListElement Usage=\"Quantity\">3</ListElement><ListElement Usage=\"UnitPrice\" Unit=\"USD\">5.00</ListElement>"));

            ListLineItemType[] lines = invoice.Details.ItemList[0].ListLineItem;
            Assert.Equal(CurrencyType.EUR, lines[0].AlternativeLineItemAmount.Currency);
            Assert.Equal(10.74M, lines[0].AlternativeLineItemAmount.ValueAsDecimal);
            // An Amount in a currency other than the invoice's BGN goes to
            // AlternativeLineItemAmount and leaves LineItemAmount null.
            Assert.Null(lines[0].LineItemAmount);
            Assert.Equal(CurrencyType.USD, lines[1].AlternativeUnitPrice.Currency);
            Assert.Equal(CurrencyType.USD, lines[1].AlternativeLineItemAmount.Currency);
            // Line two has no Amount, yet its alternative amount is 3 × 5.00 = 15.00, in the
            // UnitPrice's currency USD.
            Assert.Equal(15.00M, lines[1].AlternativeLineItemAmount.ValueAsDecimal);
        }

        [Fact]
        public void AGrossAmountWithAReductionGivesReductionDetails()
        {
            // Adds GrossAmount 25.00, DiscountRate 16, Amount 4.00 and SUM 21.00 to line one. 16%
            // of 25 is 4, and 25 − 4 = 21.
            InvoiceType invoice = Convert(Sample.Replace("<ListElement Usage=\"Amount\">21.00</ListElement>",
                "<ListElement Usage=\"GrossAmount\">25.00</ListElement><ListElement Usage=\"DiscountRate\">16</ListElement><ListElement Usage=\"Amount\">4.00</ListElement><ListElement Usage=\"SUM\">21.00</ListElement>"));

            ListLineItemType line = invoice.Details.ItemList[0].ListLineItem[0];
            ReductionType reduction = Assert.Single(line.ReductionDetails);
            // The gross amount becomes the reduction base, the rate its percentage and Amount the
            // reduction. SUM, not Amount, becomes LineItemAmount.
            Assert.Equal(25M, reduction.BaseAmountAsDecimal);
            Assert.Equal(16M, reduction.PercentageAsDecimal);
            Assert.Equal(4M, reduction.AmountAsDecimal);
            Assert.Equal("21.00", line.LineItemAmount);
            // A line without GrossAmount gets null ReductionDetails, not an empty array.
            Assert.Null(invoice.Details.ItemList[0].ListLineItem[1].ReductionDetails);
        }

        [Fact]
        public void NoTaxGivesTheExemptionText()
        {
            // Spans the whole Tax element, from its opening tag to the end of its closing tag.
            int start = Sample.IndexOf("<Tax>"), end = Sample.IndexOf("</Tax>") + "</Tax>".Length;
            InvoiceType invoice = Convert(Sample.Remove(start, end - start));

            // Without Tax, the single VAT item is this exemption text as a string.
            Assert.Equal("Освобождаване от ДДС", Assert.Single(invoice.Tax.VAT.Items));
        }

        [Fact]
        public void NoCustomEntriesGiveNoOtherEntries()
        {
            // Cuts from the first Custom element up to the closing root tag, which removes all
            // three Custom entries.
            InvoiceType invoice = Convert(Sample.Remove(Sample.IndexOf("<Custom"), Sample.IndexOf("</InvoiceType>") - Sample.IndexOf("<Custom")));

            // With no Custom entries, Other is null rather than empty and the biller's MOL is
            // unset.
            Assert.Null(invoice.Other);
            Assert.Null(invoice.Biller.MOL);
        }

        [Fact]
        public void AnUnknownCurrencyCodeThrows()
        {
            // XXY is no CurrencyType value. The static Convert throws ArgumentException by itself,
            // because Read is never reached here.
            Assert.Throws<ArgumentException>(() => XmlConversion.Convert(Sample.Replace("Usage=\"UnitPrice\">10.50", "Usage=\"UnitPrice\" Unit=\"XXY\">10.50")));
        }
    }
}
