namespace SymeMex.Droid {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NetCFSvcUtil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.talvefen.com/")]
    public partial class NewServiceFileDetails {
    }
}
