/*
 * Talks to the HEAT service through a belnoDex.FRSHEATIntegration client. LoginCheck connects and
 * stores the returned session key in Settings.HeatSessionKey. Each other method first calls
 * LoginCheck with the credentials held in Settings, then passes that shared key and the tenant ID
 * to its own call. Schema and search results become plain lists: employee field names, role name
 * pairs and integration names. Failures end in null, a partial list or a response carrying the
 * exception message, so callers must check the result rather than expect an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace WelneLia.Helpers
{
    public class AccessHEATApi
    {
        /// <summary>
        /// Returns true only when Connect reports the status "Success". As a side effect it
        /// replaces Settings.HeatSessionKey, which every later call in this class reads, so it must
        /// run before them.
        /// </summary>
        public bool LoginCheck(string url, string userName, string password, string tenantID)
        {
            // Each session is opened with this fixed role, whatever credentials are passed in.
            string role = "Admin";
            var client = new belnoDex.FRSHEATIntegration();
            try
            {
                client.Url = url;
                // Only this client gets a timeout; the clients in the other methods keep their
                // default.
                client.Timeout = 300000;
                var connectionResponse = client.Connect(userName, password, tenantID, role);

                if (connectionResponse.connectionStatus == "Success")
                {
                    Settings.HeatSessionKey = connectionResponse.sessionKey;
                    return true;
                }
                else
                {
                    // A non-success status leaves the previously stored session key in place.
                    return false;
                }

            }
            catch (Exception ex)
            {
                // The cause, such as an unreachable server, is kept in the error log.
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                return false;
            }
        }

        public List<string> GetHeatEmployeeAttribs()
        {
            var client = new belnoDex.FRSHEATIntegration();
            try
            {
                // The login runs on a separate client; only the session key it stores carries over
                // to this one.
                var loginSucessful = LoginCheck(Settings.HeatUrl, Settings.HeatUserName, Settings.HeatPassword, Settings.HeatTenantID);

                if (loginSucessful)
                {
                    client.Url = Settings.HeatUrl;
                    // The reply is XML describing the "Employee#" object, which ParseXML maps onto
                    // BusinessObject.
                    var heatFieldsResult = client.GetAllSchemaForObject(Settings.HeatSessionKey, Settings.HeatTenantID, "Employee#");
                    var results = ParseHelpers.ParseXML<BusinessObject>(heatFieldsResult);
                    List<string> attributeList = new List<string>();

                    // Only FieldName is kept. If the XML has no Fields element, Fields stays null,
                    // the loop throws, and the catch returns null.
                    for (int i = 0; i < results.Fields.Length; i++)
                    {
                        attributeList.Add(results.Fields[i].FieldName);
                    }
                    return attributeList;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                // Null here stands for either a failed login or any exception, and the caller
                // cannot tell which.
                return null;
            }
        }


        public List<KeyValuePair> GetRoleList()
        {
            var client = new belnoDex.FRSHEATIntegration();
            try
            {

                var loginSucessful = LoginCheck(Settings.HeatUrl, Settings.HeatUserName, Settings.HeatPassword, Settings.HeatTenantID);
                if (loginSucessful)
                {
                    client.Url = Settings.HeatUrl;
                    belnoDex.ObjectQueryDefinition query = new belnoDex.ObjectQueryDefinition();

                    query.Select = new belnoDex.SelectClass();
                    // Select.All asks for every column of every Frs_def_role record.
                    query.Select.All = true;
                    query.From = new belnoDex.FromClass();
                    query.From.Object = "Frs_def_role";

                    var connectionResponse = client.Search(Settings.HeatSessionKey, Settings.HeatTenantID, query);
                    var rolen = connectionResponse.objList;

                    List<KeyValuePair> roleList = new List<KeyValuePair>();
                    
                 
                    for (int i = 0; i < rolen.Length; i++)
                    {
                        
                        // Example: a record with Name "Admin" and DisplayName "Administrator"
                        // becomes Value "Admin", Text "Administrator".
                        KeyValuePair roleId = new KeyValuePair();

                        // Fields are found by name, as for the integration names below, so their
                        // order in the record does not matter.
                        roleId.Value = rolen[i][0].FieldValues.First(x => x.Name == "Name").Value.ToString();
                        // First throws when a record lacks the field, and ToString throws on a
                        // null Value; the catch then drops the whole list and returns null.
                        roleId.Text = rolen[i][0].FieldValues.First(x => x.Name == "DisplayName").Value.ToString();

                        roleList.Add(roleId);

                        
                    }

                    return roleList;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                return null;
            }
        }



        public List<string> GetHeatIntegrationNames()
        {
            var client = new belnoDex.FRSHEATIntegration();
            List<string> IntegrationNames = new List<string>();
            // The "Select" entry always comes first, so a failed login or search still yields the
            // one-item list ["Select"].
            IntegrationNames.Add("Select");
            try
            {

                client.Url = Settings.HeatUrl;

                belnoDex.ObjectQueryDefinition query = new belnoDex.ObjectQueryDefinition();
                query.Select = new belnoDex.SelectClass();
                query.Select.All = true;
                query.From = new belnoDex.FromClass();
                query.From.Object = "Frs_def_integration";
                // The service sorts by Name ascending, so the names follow "Select" in that order.
                query.OrderBy = new belnoDex.OrderByClass[1];
                query.OrderBy[0] = new belnoDex.OrderByClass();
                query.OrderBy[0].Name = "Name";
                query.OrderBy[0].Direction = "Asc";

                var loginSucessful = LoginCheck(Settings.HeatUrl, Settings.HeatUserName, Settings.HeatPassword, Settings.HeatTenantID);
                if (loginSucessful)
                {
                    var connectionResponse = client.Search(Settings.HeatSessionKey, Settings.HeatTenantID, query);
                    if (connectionResponse.status == "Success")
                    {
                        var results = connectionResponse.objList;
                        foreach (var objList in results)
                        {
                            // Records without a Name field are skipped rather than failing the
                            // whole list, unlike in GetRoleList.
                            if (objList[0].FieldValues.Where(x => x.Name == "Name").Count() > 0)
                            {
                                IntegrationNames.Add(objList[0].FieldValues.Where(x => x.Name == "Name").First().Value.ToString());

                            }
                        }

                    }
                }
                return IntegrationNames;
            }
            catch (Exception)
            {

                // The exception is not logged, and any names added before it are still returned.
                return IntegrationNames;
            }
        }

        public belnoDex.FRSHEATIntegrationScheduleNowResponse HeatIntegrationScheduleNow(string integrationName)
        {
            var client = new belnoDex.FRSHEATIntegration();
            // Made up front so that a failed login returns an empty response instead of null.
            belnoDex.FRSHEATIntegrationScheduleNowResponse response = new belnoDex.FRSHEATIntegrationScheduleNowResponse();
            try
            {
                client.Url = Settings.HeatUrl;

                
                var loginSucessful = LoginCheck(Settings.HeatUrl, Settings.HeatUserName, Settings.HeatPassword, Settings.HeatTenantID);
                if (loginSucessful)
                {
                    response = client.IntegrationScheduleNow(Settings.HeatSessionKey, Settings.HeatTenantID, integrationName);
                }

                return response;
            }
            catch (Exception ex)
            {
                // Callers see failures only through exceptionReason on the returned object.
                response.exceptionReason = ex.Message;
                return response;
            }
        }
    }
}
