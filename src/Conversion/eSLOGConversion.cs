/*
 * Converts one invoice XML document into an InvoiceType document and returns it as XML text.
 * LoadFromBase deserializes the source into IzdaniRacunEnostavni and walks the top-level segments
 * in Racun.Items in document order. From them it fills the header, parties, dates, currency,
 * payment terms, tax summary and line items of a single InvoiceType, then appends the collected
 * notes and a "Words" entry and serializes the result as UTF-8. LoadFromBaseFile wraps this for
 * files: it reads the source as code page 1251 and replaces every occurrence of "InvoiceType" with
 * "Invoice" in the output. GetUnit reads the Units table that the constructor fills, and
 * GetCountryFromCode maps country codes to names.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
namespace Jalberia.e_Invoice.Shared.Conversion
{
	/// <summary>
	/// Each instance builds its own unit table in the constructor, so the table is ready before any
	/// conversion on that instance runs.
	/// </summary>
	public class eSLOGConversion : BaseConversion
	{
		/// <summary>
		/// Maps unit codes to display text; the constructor fills it and only GetUnit reads it.
		/// Hashtable's default comparer is case-sensitive, which is why DAY, Day and day each need
		/// their own entry.
		/// </summary>
		private  System.Collections.Hashtable Units;
		/// <summary>
		/// Each if-block below tests the runtime type of the current segment, and a PostavkeRacuna
		/// segment matches two of them. Errors from the serializer, from ParseExact, from
		/// Enum.Parse or from Substring propagate to the caller, and no partial output is returned.
		/// The tax-rate calculation is the only step that catches its own error.
		/// </summary>
		public override string LoadFromBase (string aSourceDataAsString)
		{
			IzdaniRacunEnostavni loIzdaniRacunEnostavni;
			InvoiceType loInvoice = new InvoiceType();
			XmlSerializer loDeserializer = new XmlSerializer(typeof(IzdaniRacunEnostavni));
			XmlSerializer loSerializer = new XmlSerializer(typeof(InvoiceType));
			System.Collections.Generic.List<InformationType> loInformation = new List<InformationType>();
			
			// Deserialize throws InvalidOperationException when the text does not match the
			// IzdaniRacunEnostavni schema.
			System.IO.TextReader lsrSR = new System.IO.StringReader(aSourceDataAsString);
			loIzdaniRacunEnostavni = (IzdaniRacunEnostavni)loDeserializer.Deserialize(lsrSR);

			// The preamble is created up front because header and date segments write into it
			// without a null check, whatever order they arrive in.
			if(loInvoice.InvoicePreamble == null)
				loInvoice.InvoicePreamble = new InvoicePreambleType();
			// When two segments set the same field, the later one wins. For example, the invoice
			// number from a header string is overwritten by a later reference document of kind ON,
			// and vice versa.
			foreach (object loRacun in loIzdaniRacunEnostavni.Racun.Items)
			{
				if(loRacun is GlavaRacuna)
				{
					loInvoice.GeneratingSystem = "DataLab Pantheon";
					GlavaRacuna loGlavaRacuna = (GlavaRacuna)loRacun;
					foreach (object loItem in loGlavaRacuna.Items)
					{
						// Only function codes Item9 and Item31 are mapped, to kind "0" and "1"
						// with their labels; any other code leaves InvoiceKind untouched.
						if(loItem is FunkcijaRacuna)
						{
							switch (((FunkcijaRacuna)loItem))
									{
										case FunkcijaRacuna.Item9:
											loInvoice.InvoicePreamble.InvoiceKind="0";
											loInvoice.InvoicePreamble.InvoiceKindText="ОРИГИНАЛ";
											break; 
										case FunkcijaRacuna.Item31:
											loInvoice.InvoicePreamble.InvoiceKind="1";
											loInvoice.InvoicePreamble.InvoiceKindText="КОПИЕ";
											break;
										
									}
						}
						// A plain string item in the header is taken as the invoice number; if the
						// header holds several, the last one is kept.
						if(loItem is string)
						{
							loInvoice.InvoicePreamble.InvoiceNumber = (string)loItem;
						}
						// Codes 325, 380, 381, 383 and 386 map to proforma, invoice, credit memo,
						// debit memo and advance-payment invoice; any other code leaves
						// DocumentType untouched.
						if(loItem is VrstaRacuna)
						{
							switch (((VrstaRacuna)loItem))
									{
										case VrstaRacuna.Item325:
											loInvoice.DocumentType = DocumentTypeType.ProformInvoice;
											loInvoice.DocumentTypeText = "Проформа фактура";
											break; 
										case VrstaRacuna.Item380:
											loInvoice.DocumentType = DocumentTypeType.Invoice;
											loInvoice.DocumentTypeText = "ФАКТУРА";
											break; 
										case VrstaRacuna.Item381:
											loInvoice.DocumentType = DocumentTypeType.CreditMemo;
											loInvoice.DocumentTypeText = "Кредитно известие";
											break; 
										case VrstaRacuna.Item383:
											loInvoice.DocumentType = DocumentTypeType.DebitMemo;
											loInvoice.DocumentTypeText = "Дебитно известие";
											break; 
										case VrstaRacuna.Item386:
											loInvoice.DocumentType = DocumentTypeType.InvoiceForAdvancePayment;
											loInvoice.DocumentTypeText = "Фактура за авансово плащане";
											break; 
										
									}
						}
					}
					loInvoice.InvoicePreamble.InvoiceCreator = "";
				}
				if(loRacun is PovzetekZneskovRacuna)
				{
					// Only the amount of kind Item86 becomes the total gross amount. decimal.Round
					// rounds half to even, so 10.125 becomes 10.12 and 10.135 becomes 10.14. The
					// "Words" entry after the loop is built from this total, so a document without
					// such a segment gets no total from this loop.
					if(((PovzetekZneskovRacuna)loRacun).ZneskiRacuna.VrstaZneska == VrstaZneska.Item86)
					{
						loInvoice.TotalGrossAmountAsDecimal = decimal.Round(new decimal(((PovzetekZneskovRacuna)loRacun).ZneskiRacuna.ZnesekRacuna),2);
					}
				}
				if(loRacun is ReferencniDokumenti)
				{
					ReferencniDokumenti loReferencenDokument = (ReferencniDokumenti)loRacun;
					// A reference document of kind ON supplies the invoice number in place of the
					// one taken from the header.
					if(loReferencenDokument.VrstaDokumenta == ReferencniDokumentiVrstaDokumenta.ON)
					{
						if(loInvoice.InvoicePreamble == null) loInvoice.InvoicePreamble = new InvoicePreambleType();
						loInvoice.InvoicePreamble.InvoiceNumber = loReferencenDokument.StevilkaDokumenta;
					}
				}
				if(loRacun is PostavkeRacuna)
				{
					foreach (ZneskiPostavke loZneskiPostavke in ((PostavkeRacuna)loRacun).ZneskiPostavke) 
					{
						switch (loZneskiPostavke.VrstaZneskaPostavke)
						{
							case VrstaZneskaPostavke.Item38:
								break;
							case VrstaZneskaPostavke.Item66:
								break;
							case VrstaZneskaPostavke.Item203:
								break;
							case VrstaZneskaPostavke.Item262:
								break;
						}
					}
				}
				if(loRacun is PoljubnoBesedilo)
				{
					PoljubnoBesedilo loPoljubnoBesedilo = (PoljubnoBesedilo)loRacun;
					if(loPoljubnoBesedilo.VrstaBesedila == VrstaBesedila.ZZZ)
					{
						InformationType loNote = new InformationType();
						// Keys run Note0, Note1 and so on. The count covers only notes, because
						// "Words" is added after the loop. A missing Tekst1 or Tekst2 adds
						// nothing.
						loNote.Key = "Note"+loInformation.Count.ToString();
						loNote.Value = loPoljubnoBesedilo.Besedilo.Tekst1 + loPoljubnoBesedilo.Besedilo.Tekst2;
						loInformation.Add(loNote);
					}
				}
				if(loRacun is DatumiRacuna)
				{
					DatumiRacuna loDatumiRacuna = (DatumiRacuna)loRacun;
					System.DateTime loDateTime;
					VrstaDatuma loVrstaDatuma;
					// Items[0] holds the date kind and Items[1] the date text. Eight characters
					// are read as year, month and day digits. Any other length must match the full
					// timestamp pattern exactly, or ParseExact throws FormatException.
					// InvariantCulture makes the result independent of the machine's locale.
					if(((string)loDatumiRacuna.Items[1]).Length == 8)
					{
						System.Globalization.CultureInfo loProvider = System.Globalization.CultureInfo.InvariantCulture;
						loDateTime  =  System.DateTime.ParseExact((string)loDatumiRacuna.Items[1],"yyyyMMdd",loProvider);
					}
					else
					{
						System.Globalization.CultureInfo loProvider = System.Globalization.CultureInfo.InvariantCulture;
						loDateTime  =  System.DateTime.ParseExact((string)loDatumiRacuna.Items[1],"yyyy-MM-ddTHH:mm:ss", loProvider);
					}
					// Parsing happens before the kind is checked, so even an ignored Item35 date
					// must be well formed.
					loVrstaDatuma = (VrstaDatuma)loDatumiRacuna.Items[0];
					
					// Kind Item137 sets the invoice date and Item325 the tax date; Item35 and any
					// other kind are parsed and then discarded.
					switch (loVrstaDatuma)
					{
						case VrstaDatuma.Item35:
							break;
						case VrstaDatuma.Item137:
							loInvoice.InvoicePreamble.InvoiceDate = loDateTime;
							break;
						case VrstaDatuma.Item325:
							loInvoice.InvoicePreamble.InvoiceTaxDate = loDateTime;
							break;
					}
				}
				if(loRacun is PodatkiPodjetja)
				{
					PodatkiPodjetja loPodatkiPodjetja = (PodatkiPodjetja)loRacun;
					// Partner kind DP fills the recipient and II fills the biller. Each match
					// creates a fresh party object, so a repeated segment of the same kind
					// replaces the earlier party entirely.
					if(loPodatkiPodjetja.NazivNaslovPodjetja.VrstaPartnerja == VrstaPartnerja.DP)
					{
						loInvoice.InvoiceRecipient = new InvoiceRecipientType();
						foreach (ReferencniPodatkiPodjetja loItem in loPodatkiPodjetja.ReferencniPodatkiPodjetja) 
						{	
							// For a VA entry, the full value becomes the VAT number and the value
							// without its first two characters becomes the EIK identification, so
							// "BG123456789" gives "123456789". A value shorter than two characters
							// makes Substring throw. With several VA entries, the last one wins.
							if(loItem.VrstaPodatkaPodjetja == VrstaPodatkaPodjetja.VA)
							{
								loInvoice.InvoiceRecipient.VATIdentificationNumber = loItem.PodatekPodjetja;
								loInvoice.InvoiceRecipient.FurtherIdentification = new FurtherIdentificationType[1];
								loInvoice.InvoiceRecipient.FurtherIdentification[0] = new FurtherIdentificationType();
								loInvoice.InvoiceRecipient.FurtherIdentification[0].IdentificationType = "EIK";
								loInvoice.InvoiceRecipient.FurtherIdentification[0].Value = loInvoice.InvoiceRecipient.VATIdentificationNumber.Substring(2);
							}
						}
						loInvoice.InvoiceRecipient.BillersInvoiceRecipientID = "-";
						loInvoice.InvoiceRecipient.Address = new AddressType();
						// The four name parts are joined without separators, so "North " and
						// "Trade" give "North Trade". A null part adds nothing to the
						// concatenation. The street is built the same way.
						loInvoice.InvoiceRecipient.Address.Name = loPodatkiPodjetja.NazivNaslovPodjetja.NazivPartnerja.NazivPartnerja1 +
																		loPodatkiPodjetja.NazivNaslovPodjetja.NazivPartnerja.NazivPartnerja2 +
																		loPodatkiPodjetja.NazivNaslovPodjetja.NazivPartnerja.NazivPartnerja3 +
																		loPodatkiPodjetja.NazivNaslovPodjetja.NazivPartnerja.NazivPartnerja4;
						
						loInvoice.InvoiceRecipient.Address.Street = loPodatkiPodjetja.NazivNaslovPodjetja.Ulica.Ulica1 +
																		loPodatkiPodjetja.NazivNaslovPodjetja.Ulica.Ulica2 +
																		loPodatkiPodjetja.NazivNaslovPodjetja.Ulica.Ulica3 +
																		loPodatkiPodjetja.NazivNaslovPodjetja.Ulica.Ulica4;
						loInvoice.InvoiceRecipient.Address.Town = loPodatkiPodjetja.NazivNaslovPodjetja.Kraj;
						// GetCountryFromCode returns Bulgaria for any code other than SI,
						// including a missing one.
						loInvoice.InvoiceRecipient.Address.Country = GetCountryFromCode(loPodatkiPodjetja.NazivNaslovPodjetja.KodaDrzave);
						loInvoice.InvoiceRecipient.Address.ZIP = loPodatkiPodjetja.NazivNaslovPodjetja.PostnaStevilka;
						// Later entries overwrite earlier ones, so the last contact person, fax
						// (FX), email (EM) and phone (TE) found are kept; other communication
						// kinds are ignored.
						foreach (KontaktiPodjetja loItem in loPodatkiPodjetja.KontaktiPodjetja)
						{
							if(loItem.KontaktnaOseba != null) loInvoice.InvoiceRecipient.Address.Contact = loItem.KontaktnaOseba.ImeOsebe;
							foreach (Komunikacije loKomunikacija in loItem.Komunikacije)
							{
								if(loKomunikacija.VrstaKomunikacije == VrstaKomunikacije.FX)
								{
									loInvoice.InvoiceRecipient.Address.Fax = loKomunikacija.StevilkaKomunikacije;
								}
								if(loKomunikacija.VrstaKomunikacije == VrstaKomunikacije.EM)
								{
									loInvoice.InvoiceRecipient.Address.Email = loKomunikacija.StevilkaKomunikacije;
								}
								if(loKomunikacija.VrstaKomunikacije == VrstaKomunikacije.TE)
								{
									loInvoice.InvoiceRecipient.Address.Phone = loKomunikacija.StevilkaKomunikacije;
								}
							}
						}

					}
					// The biller block repeats the recipient block field for field, except that it
					// sets no BillersInvoiceRecipientID; a change to one usually needs the same
					// change in the other.
					if(loPodatkiPodjetja.NazivNaslovPodjetja.VrstaPartnerja == VrstaPartnerja.II)
					{
						loInvoice.Biller = new BillerType();
						foreach (ReferencniPodatkiPodjetja loItem in loPodatkiPodjetja.ReferencniPodatkiPodjetja) 
						{
							if(loItem.VrstaPodatkaPodjetja == VrstaPodatkaPodjetja.VA)
							{
								loInvoice.Biller.VATIdentificationNumber = loItem.PodatekPodjetja;
								loInvoice.Biller.FurtherIdentification = new FurtherIdentificationType[1];
								loInvoice.Biller.FurtherIdentification[0] = new FurtherIdentificationType();
								loInvoice.Biller.FurtherIdentification[0].IdentificationType = "EIK";
								loInvoice.Biller.FurtherIdentification[0].Value = loInvoice.Biller.VATIdentificationNumber.Substring(2);
							}
						}
						loInvoice.Biller.Address = new AddressType();
						loInvoice.Biller.Address.Name = loPodatkiPodjetja.NazivNaslovPodjetja.NazivPartnerja.NazivPartnerja1 +
							loPodatkiPodjetja.NazivNaslovPodjetja.NazivPartnerja.NazivPartnerja2 +
							loPodatkiPodjetja.NazivNaslovPodjetja.NazivPartnerja.NazivPartnerja3 +
							loPodatkiPodjetja.NazivNaslovPodjetja.NazivPartnerja.NazivPartnerja4;
						
						loInvoice.Biller.Address.Street = loPodatkiPodjetja.NazivNaslovPodjetja.Ulica.Ulica1 +
							loPodatkiPodjetja.NazivNaslovPodjetja.Ulica.Ulica2 +
							loPodatkiPodjetja.NazivNaslovPodjetja.Ulica.Ulica3 +
							loPodatkiPodjetja.NazivNaslovPodjetja.Ulica.Ulica4;
						loInvoice.Biller.Address.Town = loPodatkiPodjetja.NazivNaslovPodjetja.Kraj;
						loInvoice.Biller.Address.Country = GetCountryFromCode(loPodatkiPodjetja.NazivNaslovPodjetja.KodaDrzave);
						loInvoice.Biller.Address.ZIP = loPodatkiPodjetja.NazivNaslovPodjetja.PostnaStevilka;
						foreach (KontaktiPodjetja loItem in loPodatkiPodjetja.KontaktiPodjetja)
						{
							if(loItem.KontaktnaOseba != null) loInvoice.Biller.Address.Contact = loItem.KontaktnaOseba.ImeOsebe;
							foreach (Komunikacije loKomunikacija in loItem.Komunikacije)
							{
								if(loKomunikacija.VrstaKomunikacije == VrstaKomunikacije.FX)
								{
									loInvoice.Biller.Address.Fax = loKomunikacija.StevilkaKomunikacije;
								}
								if(loKomunikacija.VrstaKomunikacije == VrstaKomunikacije.EM)
								{
									loInvoice.Biller.Address.Email = loKomunikacija.StevilkaKomunikacije;
								}
								if(loKomunikacija.VrstaKomunikacije == VrstaKomunikacije.TE)
								{
									loInvoice.Biller.Address.Phone = loKomunikacija.StevilkaKomunikacije;
								}
							}
						}

					}
				}
				if(loRacun is Valuta)
				{
					Valuta loValuta = (Valuta)loRacun;
					// Enum.Parse needs the code to match a CurrencyType member name exactly, case
					// included; an unknown name throws ArgumentException.
					loInvoice.InvoiceCurrency = (CurrencyType)System.Enum.Parse(typeof(CurrencyType), loValuta.KodaValute);
				}
				if(loRacun is PlacilniPogoji)
				{
					PlacilniPogoji loPlacilniPogoji = (PlacilniPogoji)loRacun;
					// Each payment-terms segment replaces the previous conditions. DueDate is
					// copied only when PlacilniRoki is present; otherwise it stays unset.
					loInvoice.PaymentConditions = new PaymentConditionsType();
					if(loPlacilniPogoji.PlacilniRoki != null)
					{
						loInvoice.PaymentConditions.DueDate = loPlacilniPogoji.PlacilniRoki.DatumAsDateTime;
					}
				}
				if(loRacun is PovzetekDavkovRacuna)
				{
					PovzetekDavkovRacuna loDavkiRacuna = (PovzetekDavkovRacuna)loRacun;
						// The Tax object is created once, but VAT and its single item are rebuilt
						// for each summary segment, so with several tax summaries only the last
						// one survives.
						if(loInvoice.Tax == null)
						{
							loInvoice.Tax = new TaxType();
						}
					loInvoice.Tax.VAT = new VATType();
					loInvoice.Tax.VAT.Items = new ItemType[1];
					loInvoice.Tax.VAT.Items[0] = new ItemType();
					(loInvoice.Tax.VAT.Items[0] as ItemType).AmountAsDecimal = decimal.Round(new decimal(loDavkiRacuna.DavkiRacuna.OdstotekDavka),2);
					// The rate below is derived from the tax amount and the taxable base.
					float lnTaxAmount = 0;float lnTaxableBase = 0;
					// Item124 carries the tax amount, which replaces the percentage first placed
					// in AmountAsDecimal. Item125 carries the taxable base, which is stored
					// rounded as TaxedAmountAsDecimal. Other kinds are ignored, and a repeated
					// kind keeps its last value.
					for (int jx = 0; jx < loDavkiRacuna.ZneskiDavkov.Length; jx++)
					{
						switch (loDavkiRacuna.ZneskiDavkov[jx].VrstaZneskaDavka)
							{
								case VrstaZneskaDavka.Item124:
									lnTaxAmount = loDavkiRacuna.ZneskiDavkov[jx].ZnesekDavka;
									(loInvoice.Tax.VAT.Items[0] as ItemType).AmountAsDecimal = decimal.Round(new decimal(lnTaxAmount),2); 
									break;
								case VrstaZneskaDavka.Item125:
									lnTaxableBase = loDavkiRacuna.ZneskiDavkov[jx].ZnesekDavka;
									(loInvoice.Tax.VAT.Items[0] as ItemType).TaxedAmountAsDecimal = decimal.Round(new decimal(loDavkiRacuna.ZneskiDavkov[jx].ZnesekDavka),2); 
									break;
								case VrstaZneskaDavka.Item176:
									
									break;
								case VrstaZneskaDavka.Item77:
									
									break;
								case VrstaZneskaDavka.Item79:							
									
									break;
							}
						}
					(loInvoice.Tax.VAT.Items[0] as ItemType).TaxRate = new TaxRateType();
					// The rate is tax amount / base × 100, rounded to two places: 20 over 100
					// gives 20.00, and 7 over 60 gives 11.67. A zero or missing base makes the
					// float division give infinity or NaN, the decimal constructor then throws
					// OverflowException, and the catch records a rate of 0.
					try{
						(loInvoice.Tax.VAT.Items[0] as ItemType).TaxRate.ValueAsDecimal = decimal.Round(new decimal((lnTaxAmount/lnTaxableBase)*100),2);
					}catch{
						(loInvoice.Tax.VAT.Items[0] as ItemType).TaxRate.ValueAsDecimal = decimal.Round(new decimal(0));
					}
					
					
				}
				// This index is declared per segment and starts at 0. It becomes non-zero only
				// when the branch below grows an existing list, and then it names the new last
				// slot.
				int lnItemListLength = 0;
				if(loRacun is PostavkeRacuna)
				{
					PostavkeRacuna loRacunskaPostavka = (PostavkeRacuna)loRacun;
					
					ListLineItemType lbListLineItem;
					// The first line item creates Details with one list holding one placeholder.
					// Each later item copies the array into one a slot longer: with two lines
					// stored, the new array has three and the new line goes to index 2.
					if(loInvoice.Details == null)
						{
						loInvoice.Details = new DetailsType();
						loInvoice.Details.ItemList = new ItemListType[1];
						loInvoice.Details.ItemList[0] = new ItemListType();
						loInvoice.Details.ItemList[0].ListLineItem = new ListLineItemType[1];
						loInvoice.Details.ItemList[0].ListLineItem[0] = new ListLineItemType();
						}
					else
						{
						ListLineItemType[] ltListLineItem = new ListLineItemType[loInvoice.Details.ItemList[0].ListLineItem.Length+1];
						for (int jj = 0; jj < loInvoice.Details.ItemList[0].ListLineItem.Length; jj++)
							{
							ltListLineItem[jj] = loInvoice.Details.ItemList[0].ListLineItem[jj];
							}
						loInvoice.Details.ItemList[0].ListLineItem = ltListLineItem;
						lnItemListLength = ltListLineItem.Length - 1;
						loInvoice.Details.ItemList[0].ListLineItem[lnItemListLength] = new ListLineItemType();
						}					
					lbListLineItem = new ListLineItemType();
					lbListLineItem.PositionNumber = loRacunskaPostavka.Postavka.StevilkaVrstice;
					lbListLineItem.Quantity = new UnitType();
					// Only the first quantity entry is used. The unit text comes from GetUnit and
					// is empty for a code not in the table.
					lbListLineItem.Quantity.ValueAsDecimal = new decimal(loRacunskaPostavka.KolicinaArtikla[0].Kolicina);
					lbListLineItem.Quantity.Unit = GetUnit(loRacunskaPostavka.KolicinaArtikla[0].EnotaMere.ToString());

					// The Item66 amount is copied unrounded; Item38 and other kinds are ignored,
					// and with repeats the last one wins.
					for (int jx = 0; jx < loRacunskaPostavka.ZneskiPostavke.Length; jx++)
					{
						switch (loRacunskaPostavka.ZneskiPostavke[jx].VrstaZneskaPostavke)
											{
												case VrstaZneskaPostavke.Item38:
													break;
												case VrstaZneskaPostavke.Item66:
													lbListLineItem.LineItemAmountAsDecimal = new decimal(loRacunskaPostavka.ZneskiPostavke[jx].ZnesekPostavke);
													break;
											}
					}
					// A price of kind AAB becomes the unit price, unrounded; AAA and other kinds
					// are ignored.
					for (int jx = 0; jx < loRacunskaPostavka.CenaPostavke.Length; jx++)
					{
						switch (loRacunskaPostavka.CenaPostavke[jx].VrstaCene)
						{
							case VrstaCene.AAA:
								break;
							case VrstaCene.AAB:
								lbListLineItem.UnitPriceAsDecimal = new decimal(loRacunskaPostavka.CenaPostavke[jx].Cena);
								break;

						}
					}

					// TaxRate is created before the loop, so a line without a VAT entry still
					// carries a TaxRate object. A VAT percentage is copied as given, unrounded,
					// and excise entries are skipped.
					lbListLineItem.TaxRate = new TaxRateType();
					for (int jx = 0; jx < loRacunskaPostavka.DavkiPostavke.Length; jx++)
							{
								DavkiPostavke loDavkaPostavka = loRacunskaPostavka.DavkiPostavke[jx];
								switch (loDavkaPostavka.DavkiNaPostavki.VrstaDavkaPostavke)
								{
									case VrstaDavkaPostavke.VAT:
										lbListLineItem.TaxRate.ValueAsDecimal = new decimal(loDavkaPostavka.DavkiNaPostavki.OdstotekDavkaPostavke);
										break;
									case VrstaDavkaPostavke.EXC:
										//Акциз
										break;
								}
								double lnTaxAmount = 0; double lnTaxableBase = 0;
								for (int jt = 0; jt < loRacunskaPostavka.DavkiPostavke[jx].ZneskiDavkovPostavke.Length; jt++)
								{
									ZneskiDavkovPostavke loZneskiDavkovPostavke = loRacunskaPostavka.DavkiPostavke[jx].ZneskiDavkovPostavke[jt];
									switch (loZneskiDavkovPostavke.VrstaZneskaDavkaPostavke)
									{
										case VrstaZneskaDavkaPostavke.Item124:
											lnTaxAmount = loZneskiDavkovPostavke.Znesek;
											break;
										case VrstaZneskaDavkaPostavke.Item125:
											lnTaxableBase = loZneskiDavkovPostavke.Znesek;
											break;
										case VrstaZneskaDavkaPostavke.XB5:
											
											break;
									}
								}
							}
					
					// With several additional identifications, only the last article number is
					// kept.
					for (int jx = 0; jx < loRacunskaPostavka.DodatnaIdentifikacijaArtikla.Length; jx++)
					{
						lbListLineItem.BillersArticleNumber = loRacunskaPostavka.DodatnaIdentifikacijaArtikla[jx].StevilkaArtiklaDodatna;
					}
					// The description collects both text parts of every F-coded description,
					// skipping null or empty parts.
					System.Collections.Generic.List<string> lsDescription = new List<string>();
					for (int jx = 0; jx < loRacunskaPostavka.OpisiArtiklov.Length; jx++)
					{
						OpisiArtiklov loOpisArtikla = loRacunskaPostavka.OpisiArtiklov[jx];
						if(loOpisArtikla.KodaOpisaArtikla == KodaOpisaArtikla.F)
						{
							if(loOpisArtikla.OpisArtikla.OpisArtikla1 != null && loOpisArtikla.OpisArtikla.OpisArtikla1.Length > 0)
							{
								lsDescription.Add(loOpisArtikla.OpisArtikla.OpisArtikla1);
							}
							if(loOpisArtikla.OpisArtikla.OpisArtikla2 != null && loOpisArtikla.OpisArtikla.OpisArtikla2.Length > 0)
							{
								lsDescription.Add(loOpisArtikla.OpisArtikla.OpisArtikla2);
							}
						}
					}
					// All collected parts go into the single Description element, each prefixed by
					// a space, so "Red" and "Box" give " Red Box". When nothing is collected,
					// Description[0] stays null.
					lbListLineItem.Description = new string[1];
					for (int jt = 0; jt < lsDescription.Count; jt++)
					{
						lbListLineItem.Description[0] += " " + lsDescription[jt];
					}
				// The finished line overwrites the placeholder in the slot chosen above.
				loInvoice.Details.ItemList[0].ListLineItem[lnItemListLength] = lbListLineItem;
				}
			}
			// After all segments, a "Words" entry built by BGCurrencyToBGText from the total gross
			// amount is appended. Because it follows the notes, it is always the last entry in
			// Other.
			Jalberia.e_Invoice.Shared.NumbersToTextUtils loNumbersToTextUtils = new Jalberia.e_Invoice.Shared.NumbersToTextUtils();
			InformationType lsNumberToText = new InformationType();
			lsNumberToText.Key = "Words";
			lsNumberToText.Value = loNumbersToTextUtils.BGCurrencyToBGText(System.Convert.ToDouble(loInvoice.TotalGrossAmountAsDecimal));
			loInformation.Add(lsNumberToText);

			loInvoice.Other = loInformation.ToArray();
			MemoryStream memoryStream = new MemoryStream();
			// UTF8Encoding(false) writes no byte-order mark, so the decoded string does not start
			// with one.
			XmlWriter xmlWriter = XmlWriter.Create(memoryStream, new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) });
			loSerializer.Serialize(xmlWriter, loInvoice);
			// Closing the writer flushes its buffered output to the stream. XmlWriterSettings
			// leaves CloseOutput false by default, so the memory stream stays open for the Seek
			// and Read below.
			xmlWriter.Close();
			// The stream is rewound so that its whole content, from the start, is read and decoded
			// back into a string.
			memoryStream.Seek(0, SeekOrigin.Begin);
			byte[] buffer = new byte[memoryStream.Length];
			memoryStream.Read(buffer, 0, (int)memoryStream.Length);
			return System.Text.Encoding.UTF8.GetString(buffer);
		}
		/// <summary>
		/// The destination writer is opened only after LoadFromBase returns. A conversion that
		/// throws therefore neither creates nor truncates the destination file.
		/// </summary>
		public override void LoadFromBaseFile (string aSourceFileName, string aDestFileName)
		{
			System.IO.TextReader  srSR = null;
			System.IO.TextWriter stDest = null;
			try
			{
				// Code page 1251 is used to decode the source bytes, whatever encoding the XML
				// declaration names.
				srSR = new System.IO.StreamReader(aSourceFileName,  System.Text.Encoding.GetEncoding(1251));
				string fs = LoadFromBase(srSR.ReadToEnd());			
				stDest = new System.IO.StreamWriter(aDestFileName);
				// Replace acts on every occurrence of "InvoiceType" in the serialized text, in
				// element names and data alike. StreamWriter's default encoding is UTF-8 without a
				// byte-order mark, which matches the declaration the serializer wrote.
				stDest.Write(fs.Replace("InvoiceType", "Invoice"));
			}
			catch (System.Exception exc)
			{
				throw exc;	
			}
			finally
			{
				// Both streams are closed whether or not conversion threw, and each null check
				// covers a failure before that stream was opened.
				if(stDest != null)
				{
					stDest.Close();
				}
				if(srSR != null)
				{
					srSR.Close();
				}
			}
		}
		/// <summary>
		/// Only "SI" maps to Slovenia; "BG", null and every other code give Bulgaria.
		/// </summary>
		private string GetCountryFromCode(string aCountryCode)
		{
			string lsResult = "Bulgaria";
			switch (aCountryCode)
			{
				case "SI":
					lsResult = "Slovenia";
					break;
				case "BG":
					lsResult = "Bulgaria";
					break;
				default:
					lsResult = "Bulgaria";
					break;
			}
			return lsResult;
		}
		/// <summary>
		/// The code is trimmed before lookup, so " KGM " finds the KGM entry. The match is
		/// case-sensitive, and an unknown code returns an empty string rather than throwing.
		/// </summary>
		private string GetUnit(string aUnit)
		{
			if(Units.Contains(aUnit.Trim()))
			{
				return (string)Units[aUnit.Trim()];
			}
			return string.Empty;
		}
		/// <summary>
		/// The base constructor runs first, then the table is filled. Hashtable.Add throws
		/// ArgumentException for a key already present, so each new entry needs a code not yet
		/// listed, with case counted exactly.
		/// </summary>
		public eSLOGConversion():base()
		{
			Units = new System.Collections.Hashtable();

			Units.Add("ACR", "акър");
			Units.Add("AMT", "amount (EAN Code) A measurement of monetary amount");
			Units.Add("APX", "трой унция");
			Units.Add("ASM", "Power of alcohol by weight");
			Units.Add("ASV", "Power of alcohol per volume");
			Units.Add("BTU", "British unit of heat (1.055 kilojoules)");
			Units.Add("C0", "call unit rate for a telephone call. EANCOM Note: Code value is C0 (C Zero).");
			Units.Add("CEL", "градус Целзий");
			Units.Add("CMK", "кв. см");
			Units.Add("CMT", "см");
			Units.Add("DAY", "ден");
			Units.Add("Day", "ден");
			Units.Add("day", "ден");
			Units.Add("DMT", "дециметър");
			Units.Add("EA", "Each");
			Units.Add("FAH", "градуса Фаренхайт");
			Units.Add("FOT", "фут");
			Units.Add("GJO", "Giga Joule");
			Units.Add("GLI", "Gals(4.546092 dm3)");
			Units.Add("GRM", "грам");
			Units.Add("GWh", "Гигаватчас");
			Units.Add("HLT", "hl");
			Units.Add("HUR", "час");
			Units.Add("h", "час");
			Units.Add("INH", "инч");
			Units.Add("Jou", "Joule");
			Units.Add("KBA", "Kilobar");
			Units.Add("KEL", "келвин");
			Units.Add("KGM", "кг");
			Units.Add("CRF", "KHz");
			Units.Add("KJO", "kilojoules");
			Units.Add("KMT", "Kilometer");
			Units.Add("KVT", "KBт");
			Units.Add("KWH", "КВтч");
			Units.Add("KWT", "КВт");
			Units.Add("LNE", "Number of printed lines (EAN Code) Number of lines printed on paper for example. telegram.");
			Units.Add("LTR", "литър");
			Units.Add("MAL", "Mega liter");
			Units.Add("Maw", "мегават");
			Units.Add("MGM", "милиграм");
			Units.Add("MHZ", "megahertz");
			Units.Add("MIN", "минута");
			Units.Add("MLT", "милилитър");
			Units.Add("MMT", "мм");
			Units.Add("MTK", "кв. метър");
			Units.Add("MTQ", "куб. метър");
			Units.Add("MTR", "метър");
			Units.Add("MWh", "МВч");
			Units.Add("NAR", "параграф");
			Units.Add("NRL", "number of catalogs (roll, list)");
			Units.Add("ONZ", "унция");
			Units.Add("Oz", "ounce by volume of U.S. (29.5735 cm3)");
			Units.Add("Appointing ounce by volume", "UK (28.413 cm3)");
			Units.Add("P1", "процент");
			Units.Add("PCE", "брой");
			Units.Add("PCS", "брой");
			Units.Add("Pcs", "брой");
			Units.Add("pcs", "брой");
			Units.Add("PGE", "страница");
			Units.Add("PND", "pound (EAN Code)");
			Units.Add("PPM", "Cuts / million (EAN Code)");
			Units.Add("PTI", "пинт");
			Units.Add("PTN", "meal (EAN Code) Number of parts (tranches), which has divided the entire product.");
			Units.Add("QAN", "Quarter");
			Units.Add("QTI", "Quart (quarter gallon) UK (1.1136523 dm3)");
			Units.Add("RTO", "quotient (EAN Code)");
			Units.Add("SEC", "секунда");
			Units.Add("ST", "страница");
			Units.Add("VLT", "волт");
			Units.Add("WHR", "ватчас");
			Units.Add("WRD", "думи");
			Units.Add("WTT", "ват");
			Units.Add("YRD", "ярд");
		}
	}
}
