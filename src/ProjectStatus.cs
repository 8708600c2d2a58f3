using System.CodeDom.Compiler;
using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("NetCFSvcUtil", "4.0.0.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(TypeName = "ProjectStatus", Namespace = "http://www.talvefen.com/")]
public enum ProjectStatus
{

    [System.Xml.Serialization.XmlEnumAttribute("TooManyRespondents")]
    TooManyRespondents = -6,

    [System.Xml.Serialization.XmlEnumAttribute("NoName")]
    NoName = -5,

    [System.Xml.Serialization.XmlEnumAttribute("Paused")]
    Paused = -4,

    [System.Xml.Serialization.XmlEnumAttribute("Closed")]
    Closed = -3,

    [System.Xml.Serialization.XmlEnumAttribute("NotStarted")]
    NotStarted = -2,

    [System.Xml.Serialization.XmlEnumAttribute("Unknown")]
    Unknown = 0,

    [System.Xml.Serialization.XmlEnumAttribute("Live")]
    Live = 1,

    [System.Xml.Serialization.XmlEnumAttribute("Error")]
    Error = 99,
}
