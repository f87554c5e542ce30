namespace WelneLia.belnoDex {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.34209")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="FRSHEATIntegrationSoap", Namespace="SaaS.Services")]
    public partial class FRSHEATIntegration : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("SaaS.Services/Connect", RequestNamespace="SaaS.Services", ResponseNamespace="SaaS.Services", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FRSHEATIntegrationConnectionResponse Connect(string userName, string password, string tenantId, string role) {
            object[] results = this.Invoke("Connect", new object[] {
                        userName,
                        password,
                        tenantId,
                        role});
            return ((FRSHEATIntegrationConnectionResponse)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("SaaS.Services/GetAllSchemaForObject", RequestNamespace="SaaS.Services", ResponseNamespace="SaaS.Services", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAllSchemaForObject(string sessionKey, string tenantId, string objectName) {
            object[] results = this.Invoke("GetAllSchemaForObject", new object[] {
                        sessionKey,
                        tenantId,
                        objectName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("SaaS.Services/Search", RequestNamespace="SaaS.Services", ResponseNamespace="SaaS.Services", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FRSHEATIntegrationSearchResponse Search(string sessionKey, string tenantId, ObjectQueryDefinition query) {
            object[] results = this.Invoke("Search", new object[] {
                        sessionKey,
                        tenantId,
                        query});
            return ((FRSHEATIntegrationSearchResponse)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("SaaS.Services/IntegrationScheduleNow", RequestNamespace="SaaS.Services", ResponseNamespace="SaaS.Services", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FRSHEATIntegrationScheduleNowResponse IntegrationScheduleNow(string sessionKey, string tenantId, string integrationName) {
            object[] results = this.Invoke("IntegrationScheduleNow", new object[] {
                        sessionKey,
                        tenantId,
                        integrationName});
            return ((FRSHEATIntegrationScheduleNowResponse)(results[0]));
        }
    }
}
