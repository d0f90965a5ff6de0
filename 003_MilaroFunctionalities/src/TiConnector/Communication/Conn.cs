using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TiConnector.Communication
{
#pragma warning disable 1591

    /// <summary>
    /// <para xml:lang="de">Aufzählung von gültigen Zustandsarten eines Fehlerzustandes. </para><para xml:lang="en"> Enumeration of all allowed types of the status of errors. </para>
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    public enum ErrorStateSeverity {
        
	    /// <remarks/>
	    Fatal,
        
	    /// <remarks/>
	    Error,
        
	    /// <remarks/>
	    Warning,
        
	    /// <remarks/>
	    Info,
    }

    /// <summary>
    /// <para xml:lang="de">Aufzählungstyp, der die verschiedenen Ergebnisstati beschreibt, die zurückgeliefert werden.  </para><para xml:lang="en">Enumeration type that describes the various result states that will be returned</para>
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    public enum Result {
        
	    /// <remarks/>
	    OK,
        
	    /// <remarks/>
	    Warning,
    }

    /// <summary>
    /// <para xml:lang="de">Aufzählungstyp für alle verschiedenen Fehlerarten. </para><para xml:lang="en">Enum type for different error types.  </para>
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    public enum ErrorStateType {
        
	    /// <remarks/>
	    Operation,
        
	    /// <remarks/>
	    Security,
        
	    /// <remarks/>
	    Infrastructure,
    }

    /// <summary>
    /// <para xml:lang="de">Status des VPN-Tunnels zum Internet.   </para><para xml:lang="en">Status of the VPN tunnel to the Internet.   </para>
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    public enum ConnectorVPNTIStatusConnectionStatus {
        
	    /// <remarks/>
	    Online,
        
	    /// <remarks/>
	    Offline,
    }

    /// <summary>
    /// <para xml:lang="de">Status des VPN-Tunnels zum Internet.   </para><para xml:lang="en">Status of the VPN tunnel to the Internet.   </para>
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    public enum ConnectorVPNSISStatusConnectionStatus {
        
	    /// <remarks/>
	    Online,
        
	    /// <remarks/>
	    Offline,
    }

    /// <summary>
    /// <para xml:lang="de">Definition des Enums, welches Zugriffsarten für Elemente in einer XML Struktur festlegt. </para><para xml:lang="en">Definition of Enum which set the type of access for elements within an XML structure. </para>
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    public enum ItemsChoiceType2 {
        
	    /// <remarks/>
	    [System.Xml.Serialization.XmlEnumAttribute("##any:")]
	    Item,
        
	    /// <remarks/>
	    KeyName,
        
	    /// <remarks/>
	    KeyValue,
        
	    /// <remarks/>
	    MgmtData,
        
	    /// <remarks/>
	    PGPData,
        
	    /// <remarks/>
	    RetrievalMethod,
        
	    /// <remarks/>
	    SPKIData,
        
	    /// <remarks/>
	    X509Data,
    }

    /// <summary>
    /// <para xml:lang="de">Entscheidungstypen. </para><para xml:lang="en">Types of decisions.</para>
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:oasis:names:tc:SAML:1.0:assertion")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
    public enum DecisionType {
        
	    /// <remarks/>
	    Permit,
        
	    /// <remarks/>
	    Deny,
        
	    /// <remarks/>
	    Indeterminate,
    }

    namespace Conn.EventService
    {
	    /// <summary>
	    /// <para xml:lang="de">Enum, welches die unterstützen Kartentypen darstellt. </para><para xml:lang="en"> Enum which represent the supported types of cards.</para>
	    /// </summary>
	    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
	    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
	    public enum CardTypeType {
        
		    /// <summary>
		    /// <para xml:lang="de"> Gesundheitskarte (eGK) protected by EF.Recovery mit LÖP</para><para xml:lang="en"> Electronic health card (eGK) protected by EF.Recovery with termination password</para>
		    /// </summary>
		    EGK,
        
		    /// <summary>
		    /// <para xml:lang="de">QES-fähiger Heilberufsausweis (HPC2/3.1 Karte)</para><para xml:lang="en"> QES-capable healthcare professional card (HPC2/3.1)</para>
		    /// </summary>
		    [System.Xml.Serialization.XmlEnumAttribute("HBA-qSig")]
		    HBAqSig,
        
		    /// <summary>
		    /// <para xml:lang="de">QES-fähiger Heilberufsausweis (HPC-OTP-Karte)</para><para xml:lang="en">QES-capable healthcare professional card (HPC OTP)</para>
		    /// </summary>
		    HBA,
        
		    /// <summary>
		    /// <para xml:lang="de">Institutionen und Organisationskarte</para><para xml:lang="en">Institution and Organization card</para>
		    /// </summary>
		    [System.Xml.Serialization.XmlEnumAttribute("SMC-B")]
		    SMCB,
        
		    /// <summary>
		    /// <para xml:lang="de">Institutionen und Organisationskarte für Systemkomponenten  </para><para xml:lang="en">Institution and organization card for system modules</para>
		    /// </summary>
		    [System.Xml.Serialization.XmlEnumAttribute("HSM-B")]
		    HSMB,
        
		    /// <summary>
		    /// <para xml:lang="de">Institutionen und Organisationskarte für Kostenträger  </para><para xml:lang="en">Institution and organization card for cost reimbursement</para>
		    /// </summary>
		    [System.Xml.Serialization.XmlEnumAttribute("SMC-KT")]
		    SMCKT,
        
		    /// <summary>
		    /// <para xml:lang="de">Krankenversicherten-Karte (Governikus p7 Karte)</para><para xml:lang="en">health insurance card (Governikus p7)</para>
		    /// </summary>
		    KVK,
        
		    /// <summary>
		    /// <para xml:lang="de">ZOD_2.0-Karte</para><para xml:lang="en">dental professional card</para>
		    /// </summary>
		    [System.Xml.Serialization.XmlEnumAttribute("ZOD_2.0")]
		    ZOD_20,
        
		    /// <summary>
		    /// <para xml:lang="de">Unbekannter Kartentyp</para><para xml:lang="en">unknown card types</para>
		    /// </summary>
		    UNKNOWN,
        
		    /// <summary>
		    /// <para xml:lang="de">Verschlüsselungsfähiger nicht qualifizierter heilberufsausweis (HPC Plus 41 Karte) </para><para xml:lang="en">Encryption-capable unqualified healthcare professional card (HPC Plus 41)</para>
		    /// </summary>
		    HBAx,
        
		    /// <summary>
		    /// <para xml:lang="de">Praxisausweis (für Smartcard-basierte Komponenten, z. B. KoCoBox MED+)</para><para xml:lang="en">Institution and organization card of type "Praxisausweis"</para>
		    /// </summary>
		    [System.Xml.Serialization.XmlEnumAttribute("SM-B")]
		    SMB,
	    }
    }
    #pragma warning restore 1591
}
