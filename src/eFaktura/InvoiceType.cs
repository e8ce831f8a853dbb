/*
 * Declares the XmlSerializer model for reading an eFaktura invoice. Its shapes differ from the
 * written model in names and nesting: amounts carry a Currency attribute, biller identification is
 * a single string, and line items are flat lists of ListElement values told apart by a Usage
 * attribute instead of typed members. Optional order dates use the ...Specified convention, and a
 * payment method arrives as a PaymentMethodType subclass selected by xsi:type.
 */
using System;
using System.Xml.Serialization;

// The eFaktura invoice that XmlConversion reads. Every member is an element of its own name; a value
// beside other scalars is the element's text, those others its attributes. Currencies, country codes,
// bank codes and payment conditions are read into the Bulgarian model's own types.
namespace Jalberia.e_Invoice.Shared.eFaktura
{
    public class InvoiceType
    {
        public string GeneratingSystem { get; set; }
        public InvoiceHeaderType InvoiceHeader { get; set; }
        public BillerType Biller { get; set; }
        public RecipientType Recipient { get; set; }
        public DeliveryType Delivery { get; set; }
        public DetailsType Details { get; set; }
        public TaxType Tax { get; set; }
        /// <summary>
        /// Read as e.g. &lt;TotalGrossAmount Currency="EUR"&gt;123.45&lt;/TotalGrossAmount&gt;; the
        /// Currency text must be a CurrencyType member name.
        /// </summary>
        public AmountType TotalGrossAmount { get; set; }
        public PaymentMethodType PaymentMethod { get; set; }
        public PaymentConditionsType PaymentConditions { get; set; }
        public PresentationDetailsType PresentationDetails { get; set; }
        [XmlElement("Custom")]
        public CustomType[] Custom { get; set; }
    }

    public class AmountType
    {
        [XmlAttribute]
        public CurrencyType Currency { get; set; }
        [XmlText]
        public decimal Value { get; set; }
    }

    /// <summary>
    /// InvoiceTypeCode is INV, PIN, BIL, DTN, KTN or TST; InvoiceOriginCode is ORIG or COPY.
    /// </summary>
    public class InvoiceHeaderType
    {
        public string InvoiceTypeCode { get; set; }
        public string InvoiceNumber { get; set; }
        /// <summary>
        /// If the element is absent, this is left at the DateTime default, as is TaxPointDate.
        /// </summary>
        public DateTime InvoiceDate { get; set; }
        public string InvoiceOriginCode { get; set; }
        public string InvoiceCreatedBy { get; set; }
        public DateTime TaxPointDate { get; set; }
    }

    public class BillerType
    {
        public string VATIdentificationNumber { get; set; }
        public string IdentificationNumber { get; set; }
        /// <summary>
        /// Repeated here, whereas the written model holds only one OrderReference per biller.
        /// </summary>
        [XmlElement("OrderReference")]
        public OrderReferenceType[] OrderReference { get; set; }
        public AddressType Address { get; set; }
    }

    public class RecipientType
    {
        public string VATIdentificationNumber { get; set; }
        public string IdentificationNumber { get; set; }
        public string BillersRecipientID { get; set; }
        public AddressType Address { get; set; }
    }

    public class OrderReferenceType
    {
        public string ID { get; set; }
        public DateTime ReferenceDate { get; set; }
        /// <summary>
        /// Set to true by the serializer when a ReferenceDate element is read. While it is false,
        /// ReferenceDate holds no input value.
        /// </summary>
        [XmlIgnore]
        public bool ReferenceDateSpecified { get; set; }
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
        public string Web { get; set; }
        public string Contact { get; set; }
        public string AddressExtension { get; set; }
    }

    public class DeliveryType
    {
        /// <summary>
        /// Each Date element in Delivery becomes one DateTime entry.
        /// </summary>
        [XmlElement("Date", typeof(DateTime))]
        public object[] Items { get; set; }
        public AddressType Address { get; set; }
    }

    public class DetailsType
    {
        [XmlElement("ItemList")]
        public ItemListType[] ItemList { get; set; }
        public AmountType TotalVATExcludedAmount { get; set; }
    }

    public class ItemListType
    {
        [XmlElement("ListLineItem")]
        public ListLineItemType[] ListLineItem { get; set; }
    }

    public class ListLineItemType
    {
        /// <summary>
        /// A line item's values arrive in document order; each one's meaning comes only from its
        /// Usage attribute.
        /// </summary>
        [XmlElement("ListElement")]
        public ListElementType[] ListElement { get; set; }
    }

    /// <summary>
    /// One value of a line item, e.g. &lt;ListElement Usage="Quantity"&gt;2&lt;/ListElement&gt;; Unit
    /// holds the currency code of an amount or price.
    /// </summary>
    public class ListElementType
    {
        /// <summary>
        /// An element without a Usage attribute reads as Amount, the enum's first member. Any text
        /// not listed in UsageType fails deserialization.
        /// </summary>
        [XmlAttribute]
        public UsageType Usage { get; set; }
        [XmlAttribute]
        public string Unit { get; set; }
        /// <summary>
        /// Kept as text whatever the Usage, so numbers and their culture are parsed by whoever
        /// reads the value.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    public enum UsageType
    {
        Amount,
        GrossAmount,
        SUM,
        Number,
        Description,
        CustomersArticleNumber,
        SerialNumber,
        Quantity,
        UnitPrice,
        DiscountRate,
        Unit,
        TaxRate,
    }

    /// <summary>
    /// These attributes let the serializer build a CreditTransferType, DirectDebitType or
    /// NoPaymentType from the xsi:type on PaymentMethod.
    /// </summary>
    [XmlInclude(typeof(CreditTransferType))]
    [XmlInclude(typeof(DirectDebitType))]
    [XmlInclude(typeof(NoPaymentType))]
    public class PaymentMethodType
    {
        public string Comment { get; set; }
    }

    public class CreditTransferType : PaymentMethodType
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
        public BankCodeCType BankCode { get; set; }
        public string BIC { get; set; }
        /// <summary>
        /// The account number comes wrapped in its own element, with the number as the element's
        /// text.
        /// </summary>
        public BankAccountNrType BankAccountNr { get; set; }
        public string IBAN { get; set; }
        public string BankAccountOwner { get; set; }
    }

    public class BankAccountNrType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class PresentationDetailsType
    {
        public string URL { get; set; }
        public string LogoURL { get; set; }
        public string DocumentTitle { get; set; }
        /// <summary>
        /// HeaderComment and FooterComment each repeat, one string per element.
        /// </summary>
        [XmlElement("HeaderComment")]
        public string[] HeaderComment { get; set; }
        [XmlElement("FooterComment")]
        public string[] FooterComment { get; set; }
        public bool SuppressZero { get; set; }
    }

    public class TaxType
    {
        /// <summary>
        /// Repeated VAT elements, each with a taxed amount, a percentage and a tax amount.
        /// </summary>
        [XmlElement("VAT")]
        public VATType[] VAT { get; set; }
    }

    public class VATType
    {
        public AmountType TaxedAmount { get; set; }
        /// <summary>
        /// A bare decimal, while TaxedAmount and Amount carry their own currency.
        /// </summary>
        public decimal Percentage { get; set; }
        public AmountType Amount { get; set; }
    }

    public class CustomType
    {
        /// <summary>
        /// Each Custom element carries its key in the ID attribute and its value as text.
        /// </summary>
        [XmlAttribute]
        public string ID { get; set; }
        [XmlText]
        public string Value { get; set; }
    }
}
