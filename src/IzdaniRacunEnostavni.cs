/*
 * Declares the XmlSerializer model for reading an eSLOG invoice, rooted at IzdaniRacunEnostavni
 * with one Racun. Racun, GlavaRacuna and DatumiRacuna hold their children in object arrays where
 * the element name picks the type, so a reader finds a part by testing each entry's type. Coded
 * fields are enums whose XmlEnum text must match the input exactly; a code outside a type's
 * members makes deserialization fail. An enum element that is absent reads as the type's first
 * member. Amounts are double or float, and dates are DateTime except DatumRacuna, which is kept as
 * raw text.
 */
using System;
using System.Xml.Serialization;

// The Slovenian eSLOG invoice that eSLOGConversion reads. Every member is an element of its own name;
// an enum member ItemNN stands for the code NN.
public class IzdaniRacunEnostavni
{
    /// <summary>
    /// Left null when the input has no Racun element.
    /// </summary>
    public Racun Racun { get; set; }
}

/// <summary>
/// The invoice's parts in document order.
/// </summary>
public class Racun
{
    /// <summary>
    /// Any part may occur any number of times, or not at all. Each PostavkeRacuna element, one per
    /// line item, becomes its own entry. The serializer skips child elements whose names are not
    /// listed.
    /// </summary>
    [XmlElement("GlavaRacuna", typeof(GlavaRacuna))]
    [XmlElement("DatumiRacuna", typeof(DatumiRacuna))]
    [XmlElement("Valuta", typeof(Valuta))]
    [XmlElement("PodatkiPodjetja", typeof(PodatkiPodjetja))]
    [XmlElement("PlacilniPogoji", typeof(PlacilniPogoji))]
    [XmlElement("PovzetekDavkovRacuna", typeof(PovzetekDavkovRacuna))]
    [XmlElement("PovzetekZneskovRacuna", typeof(PovzetekZneskovRacuna))]
    [XmlElement("ReferencniDokumenti", typeof(ReferencniDokumenti))]
    [XmlElement("PoljubnoBesedilo", typeof(PoljubnoBesedilo))]
    [XmlElement("PostavkeRacuna", typeof(PostavkeRacuna))]
    public object[] Items { get; set; }
}

public class GlavaRacuna
{
    /// <summary>
    /// VrstaRacuna and FunkcijaRacuna have different enum types and StevilkaRacuna is the only
    /// string, so each entry's type alone tells which element it came from.
    /// </summary>
    [XmlElement("VrstaRacuna", typeof(VrstaRacuna))]
    [XmlElement("FunkcijaRacuna", typeof(FunkcijaRacuna))]
    [XmlElement("StevilkaRacuna", typeof(string))]
    public object[] Items { get; set; }
}

/// <summary>
/// Input text such as 380 reads as Item380, and Item380 is written back as 380.
/// </summary>
public enum VrstaRacuna
{
    [XmlEnum("325")] Item325,
    [XmlEnum("380")] Item380,
    [XmlEnum("381")] Item381,
    [XmlEnum("383")] Item383,
    [XmlEnum("386")] Item386,
}

public enum FunkcijaRacuna
{
    [XmlEnum("9")] Item9,
    [XmlEnum("31")] Item31,
}

/// <summary>
/// The date kind, then the date as yyyyMMdd or yyyy-MM-ddTHH:mm:ss.
/// </summary>
public class DatumiRacuna
{
    /// <summary>
    /// Both values sit in one array: a VrstaDatuma, then its DatumRacuna string. Because the date
    /// stays text, neither format is checked here; parsing it is left to whoever reads the entry.
    /// </summary>
    [XmlElement("VrstaDatuma", typeof(VrstaDatuma))]
    [XmlElement("DatumRacuna", typeof(string))]
    public object[] Items { get; set; }
}

public enum VrstaDatuma
{
    [XmlEnum("35")] Item35,
    [XmlEnum("137")] Item137,
    [XmlEnum("325")] Item325,
}

public class Valuta
{
    /// <summary>
    /// A plain string, so any currency text is accepted here, unlike the enum-typed currencies
    /// elsewhere.
    /// </summary>
    public string KodaValute { get; set; }
}

public class PlacilniPogoji
{
    public PlacilniRoki PlacilniRoki { get; set; }
}

public class PlacilniRoki
{
    /// <summary>
    /// Read from the Datum element and parsed by the serializer as a DateTime, unlike the text kept
    /// in DatumRacuna.
    /// </summary>
    [XmlElement("Datum")]
    public DateTime DatumAsDateTime { get; set; }
}

public class PodatkiPodjetja
{
    public NazivNaslovPodjetja NazivNaslovPodjetja { get; set; }
    /// <summary>
    /// Repeated ReferencniPodatkiPodjetja elements, each pairing a kind with its value.
    /// </summary>
    [XmlElement("ReferencniPodatkiPodjetja")]
    public ReferencniPodatkiPodjetja[] ReferencniPodatkiPodjetja { get; set; }
    [XmlElement("KontaktiPodjetja")]
    public KontaktiPodjetja[] KontaktiPodjetja { get; set; }
}

public class NazivNaslovPodjetja
{
    /// <summary>
    /// If this element is absent it reads as II, the enum's first member, so the party is treated
    /// as the biller.
    /// </summary>
    public VrstaPartnerja VrstaPartnerja { get; set; }
    public NazivPartnerja NazivPartnerja { get; set; }
    public Ulica Ulica { get; set; }
    public string Kraj { get; set; }
    public string KodaDrzave { get; set; }
    public string PostnaStevilka { get; set; }
}

/// <summary>
/// II is the biller, DP the recipient.
/// </summary>
public enum VrstaPartnerja
{
    II,
    DP,
}

public class NazivPartnerja
{
    /// <summary>
    /// Up to four name lines, each of which may be null.
    /// </summary>
    public string NazivPartnerja1 { get; set; }
    public string NazivPartnerja2 { get; set; }
    public string NazivPartnerja3 { get; set; }
    public string NazivPartnerja4 { get; set; }
}

public class Ulica
{
    /// <summary>
    /// Up to four street lines, each of which may be null.
    /// </summary>
    public string Ulica1 { get; set; }
    public string Ulica2 { get; set; }
    public string Ulica3 { get; set; }
    public string Ulica4 { get; set; }
}

public class ReferencniPodatkiPodjetja
{
    /// <summary>
    /// Absent, this reads as VA, the only member.
    /// </summary>
    public VrstaPodatkaPodjetja VrstaPodatkaPodjetja { get; set; }
    public string PodatekPodjetja { get; set; }
}

/// <summary>
/// VA is the VAT number.
/// </summary>
public enum VrstaPodatkaPodjetja
{
    VA,
}

public class KontaktiPodjetja
{
    public KontaktnaOseba KontaktnaOseba { get; set; }
    /// <summary>
    /// Repeated Komunikacije elements, each a kind plus a number or address. An absent kind reads
    /// as FX.
    /// </summary>
    [XmlElement("Komunikacije")]
    public Komunikacije[] Komunikacije { get; set; }
}

public class KontaktnaOseba
{
    public string ImeOsebe { get; set; }
}

public class Komunikacije
{
    public VrstaKomunikacije VrstaKomunikacije { get; set; }
    public string StevilkaKomunikacije { get; set; }
}

/// <summary>
/// FX is a fax, EM an e-mail address, TE a phone.
/// </summary>
public enum VrstaKomunikacije
{
    FX,
    EM,
    TE,
}

public class PovzetekDavkovRacuna
{
    public DavkiRacuna DavkiRacuna { get; set; }
    /// <summary>
    /// Repeated ZneskiDavkov elements, each tagged by VrstaZneskaDavka. An absent tag reads as
    /// Item77.
    /// </summary>
    [XmlElement("ZneskiDavkov")]
    public ZneskiDavkov[] ZneskiDavkov { get; set; }
}

public class DavkiRacuna
{
    public double OdstotekDavka { get; set; }
}

public class ZneskiDavkov
{
    public VrstaZneskaDavka VrstaZneskaDavka { get; set; }
    /// <summary>
    /// Read as a float, which keeps only about seven significant digits.
    /// </summary>
    public float ZnesekDavka { get; set; }
}

/// <summary>
/// 124 is the tax amount, 125 the taxable base.
/// </summary>
public enum VrstaZneskaDavka
{
    [XmlEnum("77")] Item77,
    [XmlEnum("79")] Item79,
    [XmlEnum("124")] Item124,
    [XmlEnum("125")] Item125,
    [XmlEnum("176")] Item176,
}

public class PovzetekZneskovRacuna
{
    /// <summary>
    /// PovzetekZneskovRacuna holds a single ZneskiRacuna. Further totals arrive as further
    /// PovzetekZneskovRacuna entries in Racun.Items.
    /// </summary>
    public ZneskiRacuna ZneskiRacuna { get; set; }
}

public class ZneskiRacuna
{
    public VrstaZneska VrstaZneska { get; set; }
    public double ZnesekRacuna { get; set; }
}

/// <summary>
/// 86 is the gross total.
/// </summary>
public enum VrstaZneska
{
    [XmlEnum("86")] Item86,
}

public class ReferencniDokumenti
{
    public ReferencniDokumentiVrstaDokumenta VrstaDokumenta { get; set; }
    public string StevilkaDokumenta { get; set; }
}

public enum ReferencniDokumentiVrstaDokumenta
{
    ON,
}

public class PoljubnoBesedilo
{
    public VrstaBesedila VrstaBesedila { get; set; }
    public Besedilo Besedilo { get; set; }
}

public enum VrstaBesedila
{
    ZZZ,
}

public class Besedilo
{
    public string Tekst1 { get; set; }
    public string Tekst2 { get; set; }
}

/// <summary>
/// One line item.
/// </summary>
public class PostavkeRacuna
{
    /// <summary>
    /// Postavka, holding the line number, occurs once; every other group repeats. Amounts and
    /// prices carry a kind code, so one is picked by its code, e.g. the ZneskiPostavke whose kind
    /// is Item66.
    /// </summary>
    public Postavka Postavka { get; set; }
    [XmlElement("OpisiArtiklov")]
    public OpisiArtiklov[] OpisiArtiklov { get; set; }
    [XmlElement("DodatnaIdentifikacijaArtikla")]
    public DodatnaIdentifikacijaArtikla[] DodatnaIdentifikacijaArtikla { get; set; }
    [XmlElement("KolicinaArtikla")]
    public KolicinaArtikla[] KolicinaArtikla { get; set; }
    [XmlElement("ZneskiPostavke")]
    public ZneskiPostavke[] ZneskiPostavke { get; set; }
    [XmlElement("CenaPostavke")]
    public CenaPostavke[] CenaPostavke { get; set; }
    [XmlElement("DavkiPostavke")]
    public DavkiPostavke[] DavkiPostavke { get; set; }
}

public class Postavka
{
    public string StevilkaVrstice { get; set; }
}

public class OpisiArtiklov
{
    public KodaOpisaArtikla KodaOpisaArtikla { get; set; }
    public OpisArtikla OpisArtikla { get; set; }
}

public enum KodaOpisaArtikla
{
    F,
}

public class OpisArtikla
{
    public string OpisArtikla1 { get; set; }
    public string OpisArtikla2 { get; set; }
}

public class DodatnaIdentifikacijaArtikla
{
    public string StevilkaArtiklaDodatna { get; set; }
}

public class KolicinaArtikla
{
    /// <summary>
    /// The quantity is a double and EnotaMere is free text.
    /// </summary>
    public double Kolicina { get; set; }
    public string EnotaMere { get; set; }
}

public class ZneskiPostavke
{
    public VrstaZneskaPostavke VrstaZneskaPostavke { get; set; }
    public double ZnesekPostavke { get; set; }
}

/// <summary>
/// 66 is the line amount.
/// </summary>
public enum VrstaZneskaPostavke
{
    [XmlEnum("38")] Item38,
    [XmlEnum("66")] Item66,
    [XmlEnum("203")] Item203,
    [XmlEnum("262")] Item262,
}

public class CenaPostavke
{
    public VrstaCene VrstaCene { get; set; }
    public double Cena { get; set; }
}

/// <summary>
/// AAB is the unit price.
/// </summary>
public enum VrstaCene
{
    AAA,
    AAB,
}

public class DavkiPostavke
{
    public DavkiNaPostavki DavkiNaPostavki { get; set; }
    [XmlElement("ZneskiDavkovPostavke")]
    public ZneskiDavkovPostavke[] ZneskiDavkovPostavke { get; set; }
}

public class DavkiNaPostavki
{
    public VrstaDavkaPostavke VrstaDavkaPostavke { get; set; }
    /// <summary>
    /// OdstotekDavkaPostavke is read as a double.
    /// </summary>
    public double OdstotekDavkaPostavke { get; set; }
}

/// <summary>
/// VAT, or EXC for excise.
/// </summary>
public enum VrstaDavkaPostavke
{
    VAT,
    EXC,
}

public class ZneskiDavkovPostavke
{
    public VrstaZneskaDavkaPostavke VrstaZneskaDavkaPostavke { get; set; }
    public double Znesek { get; set; }
}

public enum VrstaZneskaDavkaPostavke
{
    [XmlEnum("124")] Item124,
    [XmlEnum("125")] Item125,
    /// <summary>
    /// XB5 has no XmlEnum, so it matches the input text XB5 by its member name.
    /// </summary>
    XB5,
}
