/*
 * Reads an eFaktura XML invoice string into the eFaktura InvoiceType model and copies its parts
 * into the target InvoiceType model. The parts copied are the header, parties, delivery, payment
 * method, line items, VAT breakdown, comments and custom key/value entries; the result is
 * serialized back to a UTF-8 XML string. The static Convert does all the mapping in one pass and
 * calls TransferAddress for each address it copies. The instance Convert wraps it for files: it
 * may first re-encode the input into a temporary UTF-8 file, and it writes the result with every
 * "InvoiceType" text replaced by "Invoice". Source sections read without a null check, such as
 * InvoiceHeader, Recipient or Details, must be present or a NullReferenceException reaches the
 * caller.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace Jalberia.e_Invoice.Shared
{
    public class XmlConversion
    {
        /// <summary>
        /// Converts one eFaktura XML string to the target XML. If the input does not deserialize as
        /// the eFaktura InvoiceType, XmlSerializer throws and nothing is returned.
        /// </summary>
        public static string Convert(string eFakturaData)
        {
            Jalberia.e_Invoice.Shared.eFaktura.InvoiceType xFInvoice;
            InvoiceType xIInvoive = new InvoiceType();
            // Two serializers are used, one per model: the first only reads the eFaktura input,
            // the second only writes the target invoice.
            System.Xml.Serialization.XmlSerializer readFaktura = new System.Xml.Serialization.XmlSerializer(typeof(Jalberia.e_Invoice.Shared.eFaktura.InvoiceType));
            System.Xml.Serialization.XmlSerializer writeInvoice = new System.Xml.Serialization.XmlSerializer(typeof(InvoiceType));

            TextReader rIn = new StringReader(eFakturaData);
            xFInvoice = (Jalberia.e_Invoice.Shared.eFaktura.InvoiceType)readFaktura.Deserialize(rIn);
            // The number format is cloned from the installed UI culture and its decimal separator
            // is forced to ".", so every decimal.Parse and double.Parse below reads "12.50" as
            // 12.5 whatever separator the machine's culture uses. Cloning leaves the culture's own
            // format unchanged.
            System.Globalization.CultureInfo xDefaultCI = System.Globalization.CultureInfo.InstalledUICulture;
            System.Globalization.NumberFormatInfo xDecimalNfi = (System.Globalization.NumberFormatInfo)xDefaultCI.NumberFormat.Clone();
            xDecimalNfi.NumberDecimalSeparator = ".";

            // A missing generating system is written as an empty string rather than left null.
            if (xFInvoice.GeneratingSystem != null) xIInvoive.GeneratingSystem = xFInvoice.GeneratingSystem; else xIInvoive.GeneratingSystem = "";
            xIInvoive.Signature = xIInvoive.Signature;

            // The invoice currency is taken from the total gross amount. Line elements whose Unit
            // differs from its string form are treated below as foreign-currency values.
            xIInvoive.InvoiceCurrency = xFInvoice.TotalGrossAmount.Currency;

            // A type code outside the six handled cases leaves DocumentType and DocumentTypeText
            // as the new object had them.
            switch (xFInvoice.InvoiceHeader.InvoiceTypeCode)
            {
                case "INV":
                    xIInvoive.DocumentType = DocumentTypeType.Invoice;
                    xIInvoive.DocumentTypeText = "Фактура";
                    break;

                case "PIN":
                    xIInvoive.DocumentType = DocumentTypeType.ProformInvoice;
                    xIInvoive.DocumentTypeText = "Проформа Фактура";
                    break;

                case "BIL":
                    xIInvoive.DocumentType = DocumentTypeType.SelfBilling;
                    xIInvoive.DocumentTypeText = "Сметка";
                    break;

                case "DTN":
                    xIInvoive.DocumentType = DocumentTypeType.DebitMemo;
                    xIInvoive.DocumentTypeText = "Дебитно известие";
                    break;

                case "KTN":
                    xIInvoive.DocumentType = DocumentTypeType.CreditMemo;
                    xIInvoive.DocumentTypeText = "Кредитно известие";
                    break;

                case "TST":
                    xIInvoive.DocumentType = DocumentTypeType.TestInvoice;
                    xIInvoive.DocumentTypeText = "Тестова фактура";
                    break;
            }

            xIInvoive.InvoicePreamble = new InvoicePreambleType();
            xIInvoive.InvoicePreamble.InvoiceNumber = xFInvoice.InvoiceHeader.InvoiceNumber;
            xIInvoive.InvoicePreamble.InvoiceDate = xFInvoice.InvoiceHeader.InvoiceDate;
            // Likewise, an origin code other than ORIG or COPY leaves InvoiceKind and its text
            // unset. The kind itself is written as "0" or "1".
            switch (xFInvoice.InvoiceHeader.InvoiceOriginCode)
            {
                case "ORIG":
                    xIInvoive.InvoicePreamble.InvoiceKind = "0";
                    xIInvoive.InvoicePreamble.InvoiceKindText = "ОРИГИНАЛ";
                    break;

                case "COPY":
                    xIInvoive.InvoicePreamble.InvoiceKind = "1";
                    xIInvoive.InvoicePreamble.InvoiceKindText = "КОПИЕ";
                    break;
            }
            xIInvoive.InvoicePreamble.InvoiceCreator = xFInvoice.InvoiceHeader.InvoiceCreatedBy;
            xIInvoive.InvoicePreamble.InvoiceTaxDate = xFInvoice.InvoiceHeader.TaxPointDate;
            
            // Besides the VAT number, the biller's identification number is carried as a single
            // further identification tagged "EIK".
            xIInvoive.Biller = new BillerType();
            xIInvoive.Biller.VATIdentificationNumber = xFInvoice.Biller.VATIdentificationNumber;
            xIInvoive.Biller.FurtherIdentification = new FurtherIdentificationType[1];
            xIInvoive.Biller.FurtherIdentification[0] = new FurtherIdentificationType();
            xIInvoive.Biller.FurtherIdentification[0].IdentificationType = "EIK";
            xIInvoive.Biller.FurtherIdentification[0].Value = xFInvoice.Biller.IdentificationNumber;

            // Each pass copies the first source entry into Biller.OrderReference. An entry whose
            // ID equals "INV" ignoring case also fills xOrderReference and becomes the only
            // reference document, with DateSpecified forced true. After the loop, that entry
            // replaces the biller reference when its ID is not blank. Example: IDs "PO-7" and
            // "inv" end with Biller.OrderReference "inv" and one reference document; "PO-7" alone
            // stays. With several INV entries, the last one wins.
            if (xFInvoice.Biller.OrderReference != null)
            {
                OrderReferenceType xOrderReference = new OrderReferenceType();
                for (int j = 0; j < xFInvoice.Biller.OrderReference.Length; j++)
                {
                    if (xFInvoice.Biller.OrderReference[j].ID.ToUpper() == "INV")
                    {
                        xOrderReference.Description = xFInvoice.Biller.OrderReference[j].Description;
                        xOrderReference.OrderID = xFInvoice.Biller.OrderReference[j].ID;
                        xOrderReference.ReferenceDate = xFInvoice.Biller.OrderReference[j].ReferenceDate;
                        xOrderReference.ReferenceDateSpecified = xFInvoice.Biller.OrderReference[j].ReferenceDateSpecified;
                        xIInvoive.ReferenceDocuments = new ReferenceType1[1];
                        xIInvoive.ReferenceDocuments[0] = new ReferenceType1();
                        xIInvoive.ReferenceDocuments[0].ReferenceKind = "Invoice";
                        xIInvoive.ReferenceDocuments[0].ReferenceID = xOrderReference.OrderID;
                        xIInvoive.ReferenceDocuments[0].Date = xOrderReference.ReferenceDate;
                        xIInvoive.ReferenceDocuments[0].DateSpecified = true;
                        xIInvoive.ReferenceDocuments[0].Description = xOrderReference.Description;                        
                    }
                    xIInvoive.Biller.OrderReference = new OrderReferenceType();
                    xIInvoive.Biller.OrderReference.Description = xFInvoice.Biller.OrderReference[0].Description;
                    xIInvoive.Biller.OrderReference.OrderID = xFInvoice.Biller.OrderReference[0].ID;
                    xIInvoive.Biller.OrderReference.ReferenceDate = xFInvoice.Biller.OrderReference[0].ReferenceDate;
                    xIInvoive.Biller.OrderReference.ReferenceDateSpecified = xFInvoice.Biller.OrderReference[0].ReferenceDateSpecified;
                }
                if (xOrderReference.OrderID != null && xOrderReference.OrderID.Trim().Length > 0)
                {
                    xIInvoive.Biller.OrderReference = xOrderReference;
                }

            }
            // TransferAddress returns null instead of throwing when the source address is null or
            // copying fails, so the biller can end up with no address.
            xIInvoive.Biller.Address = TransferAddress(xFInvoice.Biller.Address);

            xIInvoive.InvoiceRecipient = new InvoiceRecipientType();
            // The recipient VAT number is copied only when it has at least two characters and the
            // second is a letter. For example, "BG123456789" is copied and "123456789" is dropped.
            if (xFInvoice.Recipient.VATIdentificationNumber != null && xFInvoice.Recipient.VATIdentificationNumber.Length > 1 && Char.IsLetter(xFInvoice.Recipient.VATIdentificationNumber[1]))
                xIInvoive.InvoiceRecipient.VATIdentificationNumber = xFInvoice.Recipient.VATIdentificationNumber;
            // The recipient also gets its identification number as one "EIK" further
            // identification, the same shape as the biller's.
            xIInvoive.InvoiceRecipient.FurtherIdentification = new FurtherIdentificationType[1];
            xIInvoive.InvoiceRecipient.FurtherIdentification[0] = new FurtherIdentificationType();
            xIInvoive.InvoiceRecipient.FurtherIdentification[0].IdentificationType = "EIK";
            xIInvoive.InvoiceRecipient.FurtherIdentification[0].Value = xFInvoice.Recipient.IdentificationNumber;
            xIInvoive.InvoiceRecipient.BillersInvoiceRecipientID = xFInvoice.Recipient.BillersRecipientID;
            // A missing billers recipient ID is written as an empty string, not omitted.
            if (xIInvoive.InvoiceRecipient.BillersInvoiceRecipientID == null) xIInvoive.InvoiceRecipient.BillersInvoiceRecipientID = string.Empty;
            xIInvoive.InvoiceRecipient.Address = TransferAddress(xFInvoice.Recipient.Address);

            // Only the first delivery item is carried over, so Items must hold at least one entry
            // whenever Delivery is present.
            if (xFInvoice.Delivery != null)
            {
                xIInvoive.Delivery = new DeliveryType();
                xIInvoive.Delivery.Item = xFInvoice.Delivery.Items[0];
                xIInvoive.Delivery.Address = TransferAddress(xFInvoice.Delivery.Address);
            }

            // The gross total is always set. The net total is written only when the source has it,
            // because the serializer emits TotalAmountExcludingVAT only while its Specified flag
            // is true.
            xIInvoive.TotalGrossAmountAsDecimal = xFInvoice.TotalGrossAmount.Value;
            if (xFInvoice.Details.TotalVATExcludedAmount != null)
            {
                xIInvoive.TotalAmountExcludingVAT = xFInvoice.Details.TotalVATExcludedAmount.Value;
                xIInvoive.TotalAmountExcludingVATSpecified = true;
            }
                       
            // The payment method is mapped by runtime type: credit transfer, direct debit and no
            // payment each get a matching target object. Any other type, or null, leaves
            // PaymentMethod unset, since "is" is false for null.
            if (xFInvoice.PaymentMethod is Jalberia.e_Invoice.Shared.eFaktura.CreditTransferType)
            {
                UniversalBankTransactionType xPMethod = new UniversalBankTransactionType();
                Jalberia.e_Invoice.Shared.eFaktura.CreditTransferType xPMethodEF = xFInvoice.PaymentMethod as Jalberia.e_Invoice.Shared.eFaktura.CreditTransferType;
                xPMethod.Comment = xPMethodEF.Comment;
                // Target accounts are created one per source account, in the same order. The
                // account number is unwrapped from its Value only when present, and a bank code
                // object is created only when the source has one.
                xPMethod.BeneficiaryAccount = new AccountType[xPMethodEF.BeneficiaryAccount.Length];
                for (int j = 0; j < xPMethod.BeneficiaryAccount.Length; j++)
                {
                    xPMethod.BeneficiaryAccount[j] = new AccountType();
                    if (xPMethodEF.BeneficiaryAccount[j].BankAccountNr != null) xPMethod.BeneficiaryAccount[j].BankAccountNr = xPMethodEF.BeneficiaryAccount[j].BankAccountNr.Value;
                    xPMethod.BeneficiaryAccount[j].BankAccountOwner = xPMethodEF.BeneficiaryAccount[j].BankAccountOwner;
                    if (xPMethodEF.BeneficiaryAccount[j].BankCode != null)
                    {
                        xPMethod.BeneficiaryAccount[j].BankCode = new BankCodeCType();
                        xPMethod.BeneficiaryAccount[j].BankCode.BankCodeType = xPMethodEF.BeneficiaryAccount[j].BankCode.BankCodeType;
                        xPMethod.BeneficiaryAccount[j].BankCode.Value = xPMethodEF.BeneficiaryAccount[j].BankCode.Value;
                    }
                    xPMethod.BeneficiaryAccount[j].BankName = xPMethodEF.BeneficiaryAccount[j].BankName;
                    xPMethod.BeneficiaryAccount[j].BIC = xPMethodEF.BeneficiaryAccount[j].BIC;
                    xPMethod.BeneficiaryAccount[j].IBAN = xPMethodEF.BeneficiaryAccount[j].IBAN;
                }               
                xIInvoive.PaymentMethod = xPMethod;
            }
            if (xFInvoice.PaymentMethod is Jalberia.e_Invoice.Shared.eFaktura.DirectDebitType)
            {
                DirectDebitType xPMethod = new DirectDebitType();
                xPMethod.Comment = (xFInvoice.PaymentMethod as Jalberia.e_Invoice.Shared.eFaktura.DirectDebitType).Comment;
                xIInvoive.PaymentMethod = xPMethod;
            }
            if (xFInvoice.PaymentMethod is Jalberia.e_Invoice.Shared.eFaktura.NoPaymentType)
            {
                NoPaymentType xPMethod = new NoPaymentType();
                xPMethod.Comment = (xFInvoice.PaymentMethod as Jalberia.e_Invoice.Shared.eFaktura.NoPaymentType).Comment;
                xIInvoive.PaymentMethod = xPMethod;
            }

            // The target has one item list per source list and one line per source line.
            xIInvoive.Details = new DetailsType();
            xIInvoive.Details.ItemList = new ItemListType[xFInvoice.Details.ItemList.Length];
            for (int i = 0; i < xFInvoice.Details.ItemList.Length; i++)            
            {
                xIInvoive.Details.ItemList[i] = new ItemListType();
                xIInvoive.Details.ItemList[i].ListLineItem = new ListLineItemType[xFInvoice.Details.ItemList[i].ListLineItem.Length];
                for (int j = 0; j < xIInvoive.Details.ItemList[i].ListLineItem.Length; j++) 
                {
                    // Each line starts from defaults: one empty description, unit price 0, and
                    // quantity 1 in the default unit. The list elements below override these, so a
                    // line with no matching elements still serializes with them.
                    xIInvoive.Details.ItemList[i].ListLineItem[j] = new ListLineItemType();
                    xIInvoive.Details.ItemList[i].ListLineItem[j].Description = new string[]{""};
                    xIInvoive.Details.ItemList[i].ListLineItem[j].UnitPriceAsDecimal = 0M;
                    xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity = new UnitType();
                    xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity.Unit = "бр.";
                    xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity.ValueAsDecimal = 1;
                    // These two values track a line's discount. The first Amount element sets the
                    // gross while it is still 0, a later Amount element becomes the reduction, and
                    // a GrossAmount element sets the gross directly. Example: Amount 100 then
                    // Amount 10 gives gross 100 and reduction 10.
                    double xReductionAmount = 0;
                    double xGrossAmount = 0;
                    for (int k = 0; k < xFInvoice.Details.ItemList[i].ListLineItem[j].ListElement.Length; k++)
                    {
                        eFaktura.ListElementType xListElement = xFInvoice.Details.ItemList[i].ListLineItem[j].ListElement[k];
                        // Elements without a value are skipped. Each remaining element is tested
                        // against every usage, and where two elements map to the same field, the
                        // later one overwrites.
                        if (xListElement.Value != null)
                        {
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.Amount)
                            {
                                // An Amount in another currency is kept as
                                // AlternativeLineItemAmount. Its Unit must be a CurrencyType
                                // member name, or Enum.Parse throws ArgumentException.
                                if (xListElement.Unit != null && xListElement.Unit != xIInvoive.InvoiceCurrency.ToString())
                                {
                                    xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeLineItemAmount = new AlternativePriceType();
                                    xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeLineItemAmount.Currency = (CurrencyType)Enum.Parse(typeof(CurrencyType), xListElement.Unit);
                                    xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeLineItemAmount.ValueAsDecimal = decimal.Parse(xListElement.Value, xDecimalNfi);
                                    if (xGrossAmount > 0) xReductionAmount = double.Parse(xListElement.Value, xDecimalNfi);
                                    else xGrossAmount = double.Parse(xListElement.Value, xDecimalNfi);
                                } 
                                else
                                {
                                   // In the invoice currency, or with no unit, the raw text is
                                   // also stored as LineItemAmount, so it holds the last such
                                   // element's value.
                                   if (xGrossAmount > 0)   xReductionAmount = double.Parse(xListElement.Value, xDecimalNfi);
                                   else xGrossAmount = double.Parse(xListElement.Value, xDecimalNfi);
                                   xIInvoive.Details.ItemList[i].ListLineItem[j].LineItemAmount = xListElement.Value;
                                }                                
                            }
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.GrossAmount)
                            {
                                xGrossAmount =  double.Parse(xListElement.Value, xDecimalNfi);                                
                            }
                            // A SUM element writes LineItemAmount too, so whichever of SUM and
                            // Amount comes later in the list decides the stored text.
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.SUM) xIInvoive.Details.ItemList[i].ListLineItem[j].LineItemAmount = xListElement.Value;
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.Number) xIInvoive.Details.ItemList[i].ListLineItem[j].PositionNumber = xListElement.Value;
                            // A Description element replaces the default single empty description
                            // with its own single entry.
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.Description) xIInvoive.Details.ItemList[i].ListLineItem[j].Description = new string[] { xListElement.Value };
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.CustomersArticleNumber) xIInvoive.Details.ItemList[i].ListLineItem[j].BillersArticleNumber = xListElement.Value;
                            // A SerialNumber element creates fresh additional information each
                            // time, so only the last serial number of a line is kept.
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.SerialNumber)
                            {
                                xIInvoive.Details.ItemList[i].ListLineItem[j].AdditionalInformation = new AdditionalInformationType();
                                xIInvoive.Details.ItemList[i].ListLineItem[j].AdditionalInformation.SerialNumber = new string[1];
                                xIInvoive.Details.ItemList[i].ListLineItem[j].AdditionalInformation.SerialNumber[0] = xListElement.Value;
                            }
                            // A Quantity element replaces the default quantity of 1 but keeps
                            // whatever unit is already set. A Unit element below does the reverse.
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.Quantity)
                            {
                                if (xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity == null) xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity = new UnitType();
                                xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity.ValueAsDecimal = decimal.Parse(xListElement.Value, xDecimalNfi);
                            }
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.UnitPrice)
                            {
                                // The unit price is always stored. A price in another currency is
                                // also kept as AlternativeUnitPrice with the same value and that
                                // currency.
                                if (xListElement.Unit != null && xListElement.Unit != xIInvoive.InvoiceCurrency.ToString())
                                {
                                    xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeUnitPrice = new AlternativePriceType();
                                    xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeUnitPrice.Currency = (CurrencyType)Enum.Parse(typeof(CurrencyType), xListElement.Unit);
                                    xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeUnitPrice.ValueAsDecimal = decimal.Parse(xListElement.Value, xDecimalNfi);
                                }
                                xIInvoive.Details.ItemList[i].ListLineItem[j].UnitPriceAsDecimal = decimal.Parse(xListElement.Value, xDecimalNfi);
                            }
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.DiscountRate)
                            {
                                // Setting ReductionRateSpecified makes the serializer emit the
                                // rate. The same rate is used as the reduction percentage below.
                                xIInvoive.Details.ItemList[i].ListLineItem[j].ReductionRate = decimal.Parse(xListElement.Value, xDecimalNfi);
                                xIInvoive.Details.ItemList[i].ListLineItem[j].ReductionRateSpecified = true;
                            }
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.Unit)
                            {
                                if (xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity == null) xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity = new UnitType();
                                xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity.Unit = xListElement.Value;
                            }
                            if (xListElement.Usage == Jalberia.e_Invoice.Shared.eFaktura.UsageType.TaxRate)
                            {
                                if (xIInvoive.Details.ItemList[i].ListLineItem[j].TaxRate == null) xIInvoive.Details.ItemList[i].ListLineItem[j].TaxRate = new TaxRateType();
                                xIInvoive.Details.ItemList[i].ListLineItem[j].TaxRate.ValueAsDecimal = decimal.Parse(xListElement.Value, xDecimalNfi);
                            }
                        }
                    }
                    // A foreign unit price with no foreign line amount gets one derived as price
                    // times quantity, in the price's currency: 2.50 × 4 = 10.00.
                    if (xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeUnitPrice != null)
                    {
                        if (xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeLineItemAmount == null)
                        {
                            xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeLineItemAmount = new AlternativePriceType();
                            xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeLineItemAmount.ValueAsDecimal = xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeUnitPrice.ValueAsDecimal * xIInvoive.Details.ItemList[i].ListLineItem[j].Quantity.ValueAsDecimal;
                            xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeLineItemAmount.Currency = xIInvoive.Details.ItemList[i].ListLineItem[j].AlternativeUnitPrice.Currency;
                        }
                    }
                    
                    // Reduction details are written only when both gross and reduction are
                    // positive. The base and amount are converted from double to decimal, and the
                    // percentage is whatever ReductionRate holds.
                    if (xGrossAmount > 0 && xReductionAmount > 0)
                    {
                        xIInvoive.Details.ItemList[i].ListLineItem[j].ReductionDetails = new ReductionType[1];
                        xIInvoive.Details.ItemList[i].ListLineItem[j].ReductionDetails[0] = new ReductionType();
                        xIInvoive.Details.ItemList[i].ListLineItem[j].ReductionDetails[0].BaseAmountAsDecimal = System.Convert.ToDecimal(xGrossAmount);
                        xIInvoive.Details.ItemList[i].ListLineItem[j].ReductionDetails[0].PercentageAsDecimal = xIInvoive.Details.ItemList[i].ListLineItem[j].ReductionRate;
                        xIInvoive.Details.ItemList[i].ListLineItem[j].ReductionDetails[0].AmountAsDecimal = System.Convert.ToDecimal(xReductionAmount);
                    }
                    // A line with no TaxRate element gets a rate of 20.
                    if (xIInvoive.Details.ItemList[i].ListLineItem[j].TaxRate == null)
                    {
                        xIInvoive.Details.ItemList[i].ListLineItem[j].TaxRate = new TaxRateType();
                        xIInvoive.Details.ItemList[i].ListLineItem[j].TaxRate.ValueAsDecimal = 20M;
                    }
                }
            }

            // Header and footer each start with Environment.NewLine, and each comment line is
            // appended followed by "\n". They are assigned only when they contain non-whitespace
            // text, so a missing or all-blank comment list leaves the description fields
            // untouched.
            if (xFInvoice.PresentationDetails != null)
            {
                string header = Environment.NewLine, footer = Environment.NewLine;
                if (xFInvoice.PresentationDetails.HeaderComment != null)
                {
                    for (int i = 0; i < xFInvoice.PresentationDetails.HeaderComment.Length; i++)
                    {
                        header += xFInvoice.PresentationDetails.HeaderComment[i] + "\n";
                    }
                }
                if (xFInvoice.PresentationDetails.FooterComment != null)
                {
                    for (int i = 0; i < xFInvoice.PresentationDetails.FooterComment.Length; i++)
                    {
                        footer += xFInvoice.PresentationDetails.FooterComment[i] + "\n";
                    }
                }
                if (header.Trim().Length > 0)
                    xIInvoive.Details.HeaderDescription = header;
                if (footer.Trim().Length > 0)
                    xIInvoive.Details.FooterDescription = footer;
                
            }

            xIInvoive.Tax = new TaxType();
            xIInvoive.Tax.VAT = new VATType();
            // With a source VAT breakdown, each entry becomes one ItemType carrying rate, taxed
            // amount and tax amount. Both amounts are rounded to two places using Decimal.Round's
            // default to-even midpoint rule, so 12.345 becomes 12.34 and 12.355 becomes 12.36.
            if (xFInvoice.Tax != null)
            {
                xIInvoive.Tax.VAT.Items = new ItemType[xFInvoice.Tax.VAT.Length];
                for (int i = 0; i < xFInvoice.Tax.VAT.Length; i++)
                {
                    xIInvoive.Tax.VAT.Items[i] = new ItemType();
                    (xIInvoive.Tax.VAT.Items[i] as ItemType).TaxedAmountAsDecimal = Decimal.Round(xFInvoice.Tax.VAT[i].TaxedAmount.Value, 2);
                    (xIInvoive.Tax.VAT.Items[i] as ItemType).TaxRate = new TaxRateType();
                    (xIInvoive.Tax.VAT.Items[i] as ItemType).TaxRate.ValueAsDecimal = xFInvoice.Tax.VAT[i].Percentage;
                    (xIInvoive.Tax.VAT.Items[i] as ItemType).AmountAsDecimal = Decimal.Round(xFInvoice.Tax.VAT[i].Amount.Value, 2);
                }
            }
            else
            {
                // Without a source Tax section, Items holds a single text entry instead of
                // ItemType objects.
                xIInvoive.Tax.VAT = new VATType();
                xIInvoive.Tax.VAT.Items = new string[1];
                xIInvoive.Tax.VAT.Items[0] = "Освобождаване от ДДС";                
            }

            // Of the payment conditions, only the due date is carried over.
            if (xFInvoice.PaymentConditions != null)
            {
                xIInvoive.PaymentConditions = new PaymentConditionsType();
                xIInvoive.PaymentConditions.DueDate = xFInvoice.PaymentConditions.DueDate;
            }
            // Custom entries become Other key/value pairs in the same order. A null Custom array
            // yields an empty Other array rather than null.
            xIInvoive.Other = new InformationType[xFInvoice.Custom?.Length ?? 0];
            for (int i = 0; i < xIInvoive.Other.Length; i++) 
            {
                xIInvoive.Other[i] = new InformationType();
                xIInvoive.Other[i].Key = xFInvoice.Custom[i].ID;
                xIInvoive.Other[i].Value = xFInvoice.Custom[i].Value;

                // Three IDs, matched ignoring case, are also copied into dedicated fields:
                // recipient MOL, biller MOL and deal place. These entries stay in Other as well.
                if (xFInvoice.Custom[i].ID.ToUpper() == "MOLRecipient".ToUpper())
                {
                    xIInvoive.InvoiceRecipient.MOL = xFInvoice.Custom[i].Value;
                }
                if (xFInvoice.Custom[i].ID.ToUpper() == "MOLBiller".ToUpper())
                {
                    xIInvoive.Biller.MOL = xFInvoice.Custom[i].Value;
                }
                if (xFInvoice.Custom[i].ID.ToUpper() == "PlaceIssue".ToUpper())
                {
                    xIInvoive.InvoicePreamble.DealPlace = xFInvoice.Custom[i].Value;
                }
                
            }
            // The document title goes onto the invoice root; the display flags and URLs go into a
            // new PresentationDetails.
            if (xFInvoice.PresentationDetails != null)
            {
                xIInvoive.PresentationDetails = new PresentationDetailsType();
                xIInvoive.PresentationDetails.SuppressZero = xFInvoice.PresentationDetails.SuppressZero;
                xIInvoive.PresentationDetails.URL = xFInvoice.PresentationDetails.URL;
                xIInvoive.PresentationDetails.LogoURL = xFInvoice.PresentationDetails.LogoURL;
                xIInvoive.DocumentTitle = xFInvoice.PresentationDetails.DocumentTitle;
            }
                        
            // The XML is written to memory with UTF8Encoding(false), so the bytes carry no byte
            // order mark and the returned string does not start with U+FEFF. Closing the writer
            // flushes it before the stream is rewound and read back.
            MemoryStream stream = new MemoryStream();

            System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(stream,
              new System.Xml.XmlWriterSettings() { Encoding = new UTF8Encoding(false) });
            writeInvoice.Serialize(xmlWriter, xIInvoive);
            xmlWriter.Close();
            stream.Seek(0, SeekOrigin.Begin);
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, (int)stream.Length);
            return Encoding.UTF8.GetString(data);
        }

        private static AddressType TransferAddress(eFaktura.AddressType srcAddress)
        {
            try
            {
                AddressType xDstAddress = new AddressType();
                xDstAddress.Salutation = srcAddress.Salutation;
                xDstAddress.Name = srcAddress.Name;
                xDstAddress.Street = srcAddress.Street;
                xDstAddress.POBox = srcAddress.POBox;
                if (srcAddress.Town == null) xDstAddress.Town = ""; else xDstAddress.Town = srcAddress.Town;
                xDstAddress.ZIP = srcAddress.ZIP;
                if (srcAddress.Country == null) xDstAddress.Country = ""; else xDstAddress.Country = srcAddress.Country;
                xDstAddress.Phone = srcAddress.Phone;
                if (srcAddress.Email != null) xDstAddress.Email = srcAddress.Email.Replace(" ", "").Replace(",", ";"); 
                xDstAddress.Fax = srcAddress.Fax;
                xDstAddress.WebAddress = srcAddress.Web;
                xDstAddress.Contact = srcAddress.Contact;
                xDstAddress.AddressExtension = srcAddress.AddressExtension;                
                return xDstAddress;
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Converts an eFaktura file into a target file through the static Convert. Errors are
        /// printed to the console and rethrown; readers, writers and any temporary file are
        /// released in the finally block.
        /// </summary>
        public void Convert(string eFakturaFileName, string eInvoiceBgFileName)
        {
            
            string eInvoiceBgContent;
            string updatedFile = eFakturaFileName;
            StreamReader reader = null;
            StreamWriter writer = null;
            try
            {
                System.Text.Encoding encEFinvoice = Utils.GetFileEncoding(eFakturaFileName);
                System.Text.Encoding encEFinvoicexml = Utils.GetXMLEncoding(eFakturaFileName);
                // When the detected file encoding is Encoding.Default, or the declared XML
                // encoding is not UTF-8, the input is read as Windows code page 1251 and saved as
                // UTF-8 in a temporary file.
                if ((encEFinvoice == Encoding.Default) || (encEFinvoicexml != Encoding.UTF8))
                {
                    // Re-write eFaktura file
                    reader = new StreamReader(eFakturaFileName, Encoding.GetEncoding(1251));
                    string xEFInvoice = reader.ReadToEnd();
                    reader.Close();
                    string tmpFile = System.IO.Path.GetTempFileName();
                    writer = new StreamWriter(tmpFile, false, Encoding.UTF8);
                    writer.Write(xEFInvoice);
                    writer.Close();
                    updatedFile = tmpFile;
                }
                // A StreamReader without an explicit encoding reads UTF-8 unless a byte order mark
                // says otherwise, which matches the temporary file written above.
                reader = new StreamReader(updatedFile);
                eInvoiceBgContent = Convert(reader.ReadToEnd());
                writer = new StreamWriter(eInvoiceBgFileName);
                // Every occurrence of the text "InvoiceType" in the output, whether in element
                // names or in data, is replaced by "Invoice".
                writer.Write(eInvoiceBgContent.Replace("InvoiceType", "Invoice"));
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine(ex.Message);
                throw(ex);
            }
            finally
            {
                // This cleanup runs on success and failure alike. It closes the writer and reader
                // and deletes the temporary file only when one replaced the input path.
                if (writer != null)
                {
                    writer.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
                if (updatedFile != eFakturaFileName) System.IO.File.Delete(updatedFile);
            }
        }
        
    }
}
