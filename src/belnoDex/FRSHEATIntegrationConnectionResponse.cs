namespace WelneLia.belnoDex {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34209")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="SaaS.Services")]
    public partial class FRSHEATIntegrationConnectionResponse {
        
        private string connectionStatusField;
        
        private string sessionKeyField;
        
        /// <remarks/>
        public string connectionStatus {
            get {
                return this.connectionStatusField;
            }
            set {
                this.connectionStatusField = value;
            }
        }
        
        /// <remarks/>
        public string sessionKey {
            get {
                return this.sessionKeyField;
            }
            set {
                this.sessionKeyField = value;
            }
        }
    }
}
