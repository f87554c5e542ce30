namespace WelneLia.belnoDex {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34209")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="SaaS.Services")]
    public partial class FRSHEATIntegrationSearchResponse {
        
        private string statusField;
        
        private WebServiceBusinessObject[][] objListField;
        
        /// <remarks/>
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public WebServiceBusinessObject[][] objList {
            get {
                return this.objListField;
            }
            set {
                this.objListField = value;
            }
        }
    }
}
