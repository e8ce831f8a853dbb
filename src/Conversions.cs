using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
#pragma warning disable 1591

namespace Jalberia.e_Invoice.Shared {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum ContentTypeType {
        
        /// <remarks/>
        PDF = 0,
        
        /// <remarks/>
        DOC = 1,
        
        /// <remarks/>
        XLS = 2,
        
        /// <remarks/>
        TXT = 3,
        
        /// <remarks/>
        JPEG = 4,
        
        /// <remarks/>
        PNG = 5,
        
        /// <remarks/>
        DOCX = 6,
        
        /// <remarks/>
        XLSX = 7,
        
        /// <remarks/>
        PPTX = 8,
        
        /// <remarks/>
        ZIP = 9,
        
        /// <remarks/>
        PPT = 10,
    }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/01903/v1.3.2#")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
public enum QualifierType {	
	/// <remarks/>
	OIDAsURI,
	/// <remarks/>
	OIDAsURN,
}
#pragma warning restore 1591
