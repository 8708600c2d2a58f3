namespace SymeMex.Droid {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NetCFSvcUtil", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.talvefen.com/")]
    public partial class SurveyInfo {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Id { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string DisplayName { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string FileName { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string ServerPath { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Version { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public int FileLength { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public int WebHostVersion { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public ProjectStatus Status { get; set; }
    }
}
