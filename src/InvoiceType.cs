/*
 * Declares the XmlSerializer model for the invoice that gets written. Nested classes map one to
 * one onto elements, and arrays marked XmlElement become repeated sibling elements with no
 * wrapper; a null array writes none. Value-type members are written even when never set, unless a
 * matching XmlIgnore bool ...Specified property is false. PaymentMethod and the two object-typed
 * members can hold one of several shapes, told apart by xsi:type or by element name. The only
 * logic is LineItemAmountAsDecimal, a decimal view over the LineItemAmount string that is actually
 * serialized.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

// The Bulgarian e-invoice that both conversions write. Every member is an element of its own name;
// a value beside other scalars is the element's text, those others its attributes.
namespace Jalberia.e_Invoice.Shared
{
    /// <summary>
    /// The root class. Unless the caller passes another root, the serializer writes it under the
    /// element name InvoiceType.
    /// </summary>
    public class InvoiceType
    {
        public string GeneratingSystem { get; set; }
        public string Signature { get; set; }
        public CurrencyType InvoiceCurrency { get; set; }
        public DocumentTypeType DocumentType { get; set; }
        public string DocumentTypeText { get; set; }
        public string DocumentTitle { get; set; }
        public InvoicePreambleType InvoicePreamble { get; set; }
        public BillerType Biller { get; set; }
        public InvoiceRecipientType InvoiceRecipient { get; set; }
        /// <summary>
        /// Each array entry becomes its own ReferenceDocuments element directly under the root.
        /// </summary>
        [XmlElement("ReferenceDocuments")]
        public ReferenceType1[] ReferenceDocuments { get; set; }
        public DeliveryType Delivery { get; set; }
        public DetailsType Details { get; set; }
        public TaxType Tax { get; set; }
        /// <summary>
        /// Serialized under the name TotalGrossAmount. As a non-nullable decimal it is always
        /// written, as 0 when never set.
        /// </summary>
        [XmlElement("TotalGrossAmount")]
        public decimal TotalGrossAmountAsDecimal { get; set; }
        public decimal TotalAmountExcludingVAT { get; set; }
        /// <summary>
        /// The serializer writes TotalAmountExcludingVAT only while this is true, and sets it to
        /// true when it reads that element. Left false, the element is omitted even if the amount
        /// is nonzero.
        /// </summary>
        [XmlIgnore]
        public bool TotalAmountExcludingVATSpecified { get; set; }
        /// <summary>
        /// Declared as the base type. A UniversalBankTransactionType, DirectDebitType or
        /// NoPaymentType instance is written under the same PaymentMethod element, with an xsi:type
        /// attribute naming the subclass.
        /// </summary>
        public PaymentMethodType PaymentMethod { get; set; }
        public PaymentConditionsType PaymentConditions { get; set; }
        public PresentationDetailsType PresentationDetails { get; set; }
        [XmlElement("Other")]
        public InformationType[] Other { get; set; }
    }

    /// <summary>
    /// Written by member name, e.g. CreditMemo, since no XmlEnum renames the members.
    /// </summary>
    public enum DocumentTypeType
    {
        Invoice,
        ProformInvoice,
        CreditMemo,
        DebitMemo,
        InvoiceForAdvancePayment,
        SelfBilling,
        TestInvoice,
    }

    /// <summary>ISO 4217 currency codes.</summary>
    public enum CurrencyType
    {
        /// <summary>
        /// Written by member name, e.g. BGN, so a currency can only be expressed if it has a member
        /// here.
        /// </summary>
        BGN, EUR, USD, GBP, CHF, JPY, CNY, CAD, AUD,
        CZK, DKK, HUF, NOK, PLN, RON, SEK, ISK, TRY,
        RSD, MKD, BAM, ALL, MDL, UAH, RUB,
    }

    /// <summary>ISO 3166 two-letter country codes.</summary>
    public enum CountryCodeType
    {
        /// <summary>
        /// In this model only BankCodeCType.BankCodeType uses this enum. AddressType.Country is a
        /// plain string and takes any text.
        /// </summary>
        AT, BE, BG, CY, CZ, DE, DK, EE, ES, FI, FR, GR, HR, HU, IE, IT, LT, LU, LV, MT, NL, PL, PT, RO, SE, SI, SK,
        AL, BA, CH, GB, IS, LI, MD, ME, MK, NO, RS, RU, TR, UA, CA, CN, JP, US,
    }

    public class InvoicePreambleType
    {
        public string InvoiceKind { get; set; }
        public string InvoiceKindText { get; set; }
        public string InvoiceNumber { get; set; }
        public string InvoiceCreator { get; set; }
        /// <summary>
        /// InvoiceDate and InvoiceTaxDate have no Specified switch. They are always written as XML
        /// Schema date-times, with the time of day included.
        /// </summary>
        public DateTime InvoiceDate { get; set; }
        public DateTime InvoiceTaxDate { get; set; }
        public string DealPlace { get; set; }
    }

    public class BillerType
    {
        public string VATIdentificationNumber { get; set; }
        /// <summary>
        /// Repeated FurtherIdentification elements, each with its kind in an IdentificationType
        /// attribute and the identifier as text.
        /// </summary>
        [XmlElement("FurtherIdentification")]
        public FurtherIdentificationType[] FurtherIdentification { get; set; }
        public OrderReferenceType OrderReference { get; set; }
        public AddressType Address { get; set; }
        public string MOL { get; set; }
    }

    public class InvoiceRecipientType
    {
        public string VATIdentificationNumber { get; set; }
        [XmlElement("FurtherIdentification")]
        public FurtherIdentificationType[] FurtherIdentification { get; set; }
        public string BillersInvoiceRecipientID { get; set; }
        public AddressType Address { get; set; }
        public string MOL { get; set; }
    }

    public class FurtherIdentificationType
    {
        [XmlAttribute]
        public string IdentificationType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    public class OrderReferenceType
    {
        public string OrderID { get; set; }
        public DateTime ReferenceDate { get; set; }
        /// <summary>
        /// Same rule as TotalAmountExcludingVATSpecified: unless this is true, ReferenceDate is
        /// left out.
        /// </summary>
        [XmlIgnore]
        public bool ReferenceDateSpecified { get; set; }
        public string Description { get; set; }
    }

    public class ReferenceType1
    {
        public string ReferenceKind { get; set; }
        public string ReferenceID { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Unless this is true, Date is not written.
        /// </summary>
        [XmlIgnore]
        public bool DateSpecified { get; set; }
        public string Description { get; set; }
    }

    public class AddressType
    {
        public string Salutation { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string POBox { get; set; }
        public string Town { get; set; }
        public string ZIP { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
        public string WebAddress { get; set; }
        public string Contact { get; set; }
        public string AddressExtension { get; set; }
    }

    public class DeliveryType
    {
        /// <summary>
        /// Only a DateTime fits the single Date mapping; a value of any other type makes
        /// serialization fail.
        /// </summary>
        [XmlElement("Date", typeof(DateTime))]
        public object Item { get; set; }
        public AddressType Address { get; set; }
    }

    /// <summary>
    /// These attributes register the three subclasses, so the serializer accepts them wherever
    /// PaymentMethodType is declared. A new payment subclass needs its own XmlInclude here.
    /// </summary>
    [XmlInclude(typeof(UniversalBankTransactionType))]
    [XmlInclude(typeof(DirectDebitType))]
    [XmlInclude(typeof(NoPaymentType))]
    public class PaymentMethodType
    {
        public string Comment { get; set; }
    }

    public class UniversalBankTransactionType : PaymentMethodType
    {
        [XmlElement("BeneficiaryAccount")]
        public AccountType[] BeneficiaryAccount { get; set; }
    }

    public class DirectDebitType : PaymentMethodType
    {
    }

    public class NoPaymentType : PaymentMethodType
    {
    }

    public class AccountType
    {
        public string BankName { get; set; }
        /// <summary>
        /// BankCodeCType is written as &lt;BankCode BankCodeType="BG"&gt;text&lt;/BankCode&gt;: the
        /// attribute is a CountryCodeType member name, and the code is the element text.
        /// </summary>
        public BankCodeCType BankCode { get; set; }
        public string BIC { get; set; }
        public string BankAccountNr { get; set; }
        public string IBAN { get; set; }
        public string BankAccountOwner { get; set; }
    }

    public class BankCodeCType
    {
        [XmlAttribute]
        public CountryCodeType BankCodeType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    public class DetailsType
    {
        public string HeaderDescription { get; set; }
        /// <summary>
        /// Each entry is an ItemList element directly under Details, and each holds its own
        /// repeated ListLineItem elements.
        /// </summary>
        [XmlElement("ItemList")]
        public ItemListType[] ItemList { get; set; }
        public string FooterDescription { get; set; }
    }

    public class ItemListType
    {
        [XmlElement("ListLineItem")]
        public ListLineItemType[] ListLineItem { get; set; }
    }

    public class ListLineItemType
    {
        public string PositionNumber { get; set; }
        /// <summary>
        /// Each string becomes a separate Description element, in array order.
        /// </summary>
        [XmlElement("Description")]
        public string[] Description { get; set; }
        public string BillersArticleNumber { get; set; }
        public AdditionalInformationType AdditionalInformation { get; set; }
        public UnitType Quantity { get; set; }
        /// <summary>
        /// Serialized as UnitPrice and always written, as 0 when never set.
        /// </summary>
        [XmlElement("UnitPrice")]
        public decimal UnitPriceAsDecimal { get; set; }
        public AlternativePriceType AlternativeUnitPrice { get; set; }
        public decimal ReductionRate { get; set; }
        /// <summary>
        /// ReductionRate is written only while this is true.
        /// </summary>
        [XmlIgnore]
        public bool ReductionRateSpecified { get; set; }
        [XmlElement("ReductionDetails")]
        public ReductionType[] ReductionDetails { get; set; }
        public TaxRateType TaxRate { get; set; }
        /// <summary>
        /// The line amount as it appears in the XML, kept as text. LineItemAmountAsDecimal below
        /// reads and writes it.
        /// </summary>
        public string LineItemAmount { get; set; }
        public AlternativePriceType AlternativeLineItemAmount { get; set; }

        /// <summary>
        /// Not serialized. The getter parses LineItemAmount with the invariant culture, so it
        /// expects a point as the decimal separator and throws when the string is null or not a
        /// number. The setter keeps the decimal's scale, e.g. 12.50m becomes "12.50", which is then
        /// what gets written.
        /// </summary>
        [XmlIgnore]
        public decimal LineItemAmountAsDecimal
        {
            get { return decimal.Parse(LineItemAmount, CultureInfo.InvariantCulture); }
            set { LineItemAmount = value.ToString(CultureInfo.InvariantCulture); }
        }
    }

    public class AdditionalInformationType
    {
        [XmlElement("SerialNumber")]
        public string[] SerialNumber { get; set; }
    }

    public class UnitType
    {
        /// <summary>
        /// Written as &lt;Quantity Unit="..."&gt;2&lt;/Quantity&gt;: the unit is an attribute and
        /// the quantity is the element's text.
        /// </summary>
        [XmlAttribute]
        public string Unit { get; set; }
        [XmlText]
        public decimal ValueAsDecimal { get; set; }
    }

    public class AlternativePriceType
    {
        /// <summary>
        /// The currency is written by CurrencyType member name as an attribute, with the price as
        /// element text.
        /// </summary>
        [XmlAttribute]
        public CurrencyType Currency { get; set; }
        [XmlText]
        public decimal ValueAsDecimal { get; set; }
    }

    public class ReductionType
    {
        [XmlElement("BaseAmount")]
        public decimal BaseAmountAsDecimal { get; set; }
        [XmlElement("Percentage")]
        public decimal PercentageAsDecimal { get; set; }
        [XmlElement("Amount")]
        public decimal AmountAsDecimal { get; set; }
    }

    /// <summary>
    /// Holds only the rate, as element text, e.g. &lt;TaxRate&gt;20&lt;/TaxRate&gt;.
    /// ListLineItemType and ItemType both use it.
    /// </summary>
    public class TaxRateType
    {
        [XmlText]
        public decimal ValueAsDecimal { get; set; }
    }

    public class TaxType
    {
        public VATType VAT { get; set; }
    }

    /// <summary>
    /// Either the tax lines (Item) or one exemption text (TaxExemption).
    /// </summary>
    public class VATType
    {
        /// <summary>
        /// The element name picks each entry's type: an ItemType is written as Item and a string as
        /// TaxExemption. Entries keep array order, and an entry of any other type fails
        /// serialization.
        /// </summary>
        [XmlElement("Item", typeof(ItemType))]
        [XmlElement("TaxExemption", typeof(string))]
        public object[] Items { get; set; }
    }

    public class ItemType
    {
        [XmlElement("TaxedAmount")]
        public decimal TaxedAmountAsDecimal { get; set; }
        public TaxRateType TaxRate { get; set; }
        [XmlElement("Amount")]
        public decimal AmountAsDecimal { get; set; }
    }

    public class PaymentConditionsType
    {
        /// <summary>
        /// Always written, since DueDate has no Specified switch.
        /// </summary>
        public DateTime DueDate { get; set; }
    }

    public class InformationType
    {
        /// <summary>
        /// Each Other element carries its key as an attribute and its value as text.
        /// </summary>
        [XmlAttribute]
        public string Key { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    public class PresentationDetailsType
    {
        public string URL { get; set; }
        public string LogoURL { get; set; }
        /// <summary>
        /// Always written, as true or false.
        /// </summary>
        public bool SuppressZero { get; set; }
    }
}
