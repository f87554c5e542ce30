/*
 * Exports directory entries found over LDAP with a named profile's settings to CSV files, then
 * records the run in that profile. The public ExportToCSV resets per-run state, has ReadConfig
 * fill the connection fields and fieldMappings, and runs GetLDAPResults first for changed entries
 * and then for deleted ones. Each result list goes to the private ExportToCSV, which flattens
 * results through GenerateSearchResultsToSring and GetProperty, writes them with CsvFileWriter and
 * sets the counters. UpdateConfig then stores the outcome and the next delta start. Steps report
 * failure through the shared Status flag rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Web.Script.Serialization;
using System.IO;
using System.Resources;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WelneLia.Helpers
{
    public class ExportLDAP
    {
        private string server = string.Empty;
        private string baseDn = string.Empty;
        private string userName = string.Empty;
        private string password = string.Empty;
        private string filterPreset = string.Empty;
        private string objectFilter = string.Empty;
        private string startNodes = string.Empty;
        private string whenChanged = string.Empty;
        private string profileConfigName = string.Empty;
        private string timeStamp = string.Empty;
        /// <summary>
        /// Data rows written in this run to the created/updated file and, below, the deleted file;
        /// both zero makes the public ExportToCSV return 2.
        /// </summary>
        private int newlyCreatedRecords = 0;
        private int newlyDeltedRecords = 0;
        /// <summary>
        /// True when the run reads only entries changed since whenChanged; the first GetLDAPResults
        /// call sets it, and the deleted search runs only when it is true.
        /// </summary>
        private bool isGetDiff = true;

        /// <summary>
        /// Shared failure flag: a step that fails sets it false, which stops file writing, makes
        /// the run return 0 and is stored as the last run status.
        /// </summary>
        private bool Status = true;

        /// <summary>
        /// Column list in output order: each mapping gives one CSV header (GridObjectField) and one
        /// value per record.
        /// </summary>
        private List<FieldMapping> fieldMappings = new List<FieldMapping>();

        /// <summary>
        /// Returns 0 on failure, 2 when neither export wrote a record, and 1 when at least one
        /// record was written.
        /// </summary>
        public int ExportToCSV(string profileName)
        {
            try
            {
                this.Status = true;
                // Cleared so that GetLDAPResults decides afresh, from the profile's stored time,
                // whether this run is a delta.
                this.isGetDiff = false;
                profileConfigName = profileName;
                this.newlyCreatedRecords = 0;
                this.newlyDeltedRecords = 0;
                // One stamp per run, so the created and deleted files of the same run share a name
                // suffix when file names are not static.
                timeStamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                if (ReadConfig())
                {
                    try
                    {
                        // Order matters: the first call sets isGetDiff, which the deleted search
                        // in the second call depends on.
                        ExportToCSV(GetLDAPResults());
                        ExportToCSV(GetLDAPResults(true), "Deleted");
                    }
                    catch (Exception ge)
                    {
                        LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ge);
                        this.Status = false;
                        return 0;
                    }
                    // Reached only when neither export threw; the stored status still reflects
                    // Status, which the exports may have set false.
                    UpdateConfig();
                }
                // A profile that could not be read, or a search that failed, is a failure and not
                // a run with no change.
                if (!this.Status)
                {
                    return 0;
                }
                    if (this.newlyCreatedRecords == 0 && this.newlyDeltedRecords == 0)
                {
                    return 2;
                } //if the return value is 2 showing in connector no change.
                    return 1;
                }
            catch (Exception ge)
            {
                
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ge);
                return 0;
            }
        }
        /// <summary>
        /// Loads Config\LDAP\&lt;profile&gt;.txt as JSON and copies its keys into the fields;
        /// returns false and sets Status false when the file is missing or cannot be parsed.
        /// </summary>
        private bool ReadConfig()
        {
            try
            {
                string configPath = HeatApplicationFolder.Value() + "Config\\LDAP\\" + profileConfigName + ".txt";
                if (File.Exists(configPath))
                {
                    String s = File.ReadAllText(configPath);
                    // A single object is wrapped in brackets so one object and an array of objects
                    // parse alike; keys in later objects overwrite earlier ones. An empty file
                    // makes Substring throw, which the catch turns into a failed read.
                    if (s.Substring(0, 1) != "[")
                    {
                        s = "[" + s + "]";
                    }
                    JArray ja = JArray.Parse(s);

                    foreach (var j in ja)
                    {
                        var jo = (JObject)j;
                        foreach (var item in jo)
                        {
                            switch (item.Key)
                            {
                                case "server":
                                    // A null value leaves the field as it was, here and for the
                                    // keys below.
                                    if ((string)item.Value == null)
                                        break;
                                    server = (string)item.Value;
                                    break;
                                case "baseDn":
                                    if ((string)item.Value == null)
                                        break;
                                    baseDn = (string)item.Value;
                                    break;
                                case "userName":
                                    if ((string)item.Value == null)
                                        break;
                                    userName = (string)item.Value;
                                    break;
                                case "password":
                                    if ((string)item.Value == null)
                                        break;
                                    // The stored password is encrypted; it is decrypted once here
                                    // and passed to each DirectoryEntry.
                                    password = HEATCryptography.DecryptData(Convert.ToString(item.Value));
                                    break;
                                case "filterPreset":
                                    if ((string)item.Value == null)
                                        break;
                                    filterPreset = (string)item.Value;
                                    break;
                                case "objectFilter":
                                    if ((string)item.Value == null)
                                        break;
                                    objectFilter = (string)item.Value;
                                    break;
                                case "startNode":
                                    if ((string)item.Value == null)
                                        break;
                                    startNodes = (string)item.Value;
                                    break;
                                case "mappingFields":
                                    // Replaces all earlier mappings, including DN and role
                                    // mappings added for keys read before this one; the DN check
                                    // below adds DN again afterwards.
                                    this.fieldMappings.Clear();
                                    var jmappings = item.Value;
                                    if (jmappings == null)
                                        break;
                                    foreach (var jm in jmappings)
                                    {
                                        var jmo = (JObject)jm;
                                        var fm = new FieldMapping();
                                        // A missing key leaves that property null.
                                        if (jmo["gridObjectField"] != null)
                                        {
                                            fm.GridObjectField = jmo["gridObjectField"].ToString();
                                        }
                                        if (jmo["gridDirectoryField"] != null)
                                        {
                                            fm.GridDirectoryField = jmo["gridDirectoryField"].ToString();
                                        }
                                        if (jmo["gridUseDefault"] != null)
                                        {
                                            fm.GridUseDefault = jmo["gridUseDefault"].ToString();
                                        }
                                        if (jmo["gridValue"] != null)
                                        {
                                            fm.GridValue = jmo["gridValue"].ToString();
                                        }
                                        if (jmo["gridIsRequired"] != null)
                                        {
                                            fm.GridIsRequired = jmo["gridIsRequired"].ToString();
                                        }
                                        fieldMappings.Add(fm);
                                    }
                                    break;
                                case "roles":
                                    var jroles = item.Value;
                                    if (jroles == null)
                                        break;
                                    var rolesStr = string.Empty;
                                    foreach (var jr in jroles)
                                    {
                                        var jro = (JObject)jr;
                                        // Only roles flagged selected and carrying a display name
                                        // count; for roles A selected, B not and C selected the
                                        // value becomes "A,C".
                                        if (jro["IsRoleSelected"] != null && jro["DisplayName"] != null && jro["IsRoleSelected"].ToString().ToLower() == "true")
                                        {
                                            rolesStr = rolesStr + (string.IsNullOrWhiteSpace(rolesStr) ? string.Empty : ",") + jro["DisplayName"].ToString();
                                        }
                                    }
                                    if (string.IsNullOrWhiteSpace(rolesStr))
                                        break; //no need for role mapping in case no role is selected.

                                    // GenerateSearchResultsToSring treats a *role* directory field
                                    // as a fixed value, so every record gets this same role list.
                                    FieldMapping roleFieldMapping = new FieldMapping();
                                    roleFieldMapping.GridObjectField = "*Role*";
                                    roleFieldMapping.GridDirectoryField = "*Role*";
                                    roleFieldMapping.GridUseDefault = "False";
                                    roleFieldMapping.GridIsRequired = "False";
                                    roleFieldMapping.GridValue = rolesStr;
                                    fieldMappings.Add(roleFieldMapping);
                                    break;
                                case "lastModifiedDateTime":
                                    if ((string)item.Value == null)
                                        break;
                                    // UpdateConfig stores this as a UTC yyyyMMddHHmmss string,
                                    // which the filters in GetLDAPResults turn into a generalized
                                    // time by appending ".0Z".
                                    whenChanged = (string)item.Value;
                                    break;
                                default:
                                    break;
                            }
                            // Checked after every key, so once a key has been read a DN column
                            // mapped to distinguishedname is present, added at the end unless the
                            // profile maps DN itself.
                            if (fieldMappings.Where(x => x.GridObjectField.ToLower() == "DN".ToLower()).Count() == 0)
                            {
                                var fieldMapping = new FieldMapping();
                                fieldMapping.GridObjectField = "DN";
                                fieldMapping.GridDirectoryField = "distinguishedname";
                                fieldMapping.GridUseDefault = "False";
                                fieldMapping.GridIsRequired = "False";
                                fieldMapping.GridValue = string.Empty;
                                fieldMappings.Add(fieldMapping);
                            } //the server  [Data] always expect a unique id by DN field.
                        }
                    }
                    LogWriterHelper.WriteLog(Logging.GetProfileLogPath(), string.Format(HeatResource.GetValue("LDAPEXP_PROFILEREADED"), profileConfigName));
                    return true;
                }
                else
                {
                    LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), string.Format(HeatResource.GetValue("LDAPEXP_PROFILENOTFOUND"), profileConfigName));
                    this.Status = false;
                    return false;
                }
            }
            catch (Exception ce)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ce);
                this.Status = false;
                return false;
            }
        }

        /// <summary>
        /// Returns one result collection per search; with a blank server or on error it logs, sets
        /// Status false and returns what it has so far, possibly nothing. The caller disposes the
        /// collections.
        /// </summary>
        private List<SearchResultCollection> GetLDAPResults(bool isdelete = false)
        {
            List<SearchResultCollection> lstsearch = new List<SearchResultCollection>();
            try
            {
                if (!string.IsNullOrWhiteSpace(server))
                {
                    var dataFolder = HeatApplicationFolder.Value() + "Data";
                    if (isdelete)
                    {
                        if (isGetDiff == true) //if it is first sync from LDAP, not need to get in deleted directory
                        {
                            // The collection keeps its own copy of the search root, so the entry
                            // and the searcher are released here; ExportToCSV releases the collection.
                            using (var deLdap = new DirectoryEntry("LDAP://" + server, userName, password))
                            using (var searchLdapDeleted = new DirectorySearcher(deLdap))
                            {
                                // Deleted objects are searched from the server root, not the start
                                // nodes, and only those marked isDeleted and changed at or after
                                // whenChanged match.
                                string filterLdapDeleted = "(&" + ConfigurationManager.AppSettings["LDAPFilter"].ToString() + "(isDeleted=TRUE)" + "(whenChanged>=" + whenChanged + ".0Z))";
                                searchLdapDeleted.PageSize = 10000;
                                // Without Tombstone the search does not return deleted objects.
                                searchLdapDeleted.Tombstone = true;
                                searchLdapDeleted.Filter = filterLdapDeleted;

                                lstsearch.Add(searchLdapDeleted.FindAll()); //loop
                            }
                        }
                    }
                    else
                    {
                        // A stored time makes this run a delta; with none, every matching entry is
                        // read and the deleted search is skipped.
                        if (!string.IsNullOrEmpty(whenChanged) && isGetDiff == false) //if it is first sync from LDAP, not need to get in deleted directory
                        {
                            isGetDiff = true;
                        }
                        // StringSplitOptions.None keeps empty parts: an empty startNode gives one
                        // search of the server root, "OU=A;OU=B" gives two searches, and a
                        // trailing ";" adds a root search.
                        var strNodes = startNodes.Split(new[] { ";" }, StringSplitOptions.None); //we can have more than 1 start nodes
                        foreach (var strNode in strNodes)
                        {
                            using (var deLdap = new DirectoryEntry("LDAP://" + server + (string.IsNullOrWhiteSpace(strNode) ? string.Empty : ("/" + strNode)), userName, password))
                            using (var searchLdap = new DirectorySearcher(deLdap))
                            {
                                // The LDAPFilter setting is wrapped in (&...) so that the delta
                                // clause can be ANDed in below.
                                string filterLdap = "(&" + ConfigurationManager.AppSettings["LDAPFilter"].ToString() + ")";
                                if (this.isGetDiff == true)
                                {
                                    filterLdap = "(&" + ConfigurationManager.AppSettings["LDAPFilter"].ToString() + "(whenChanged>=" + whenChanged + ".0Z))";
                                }
                                // Setting a page size makes FindAll page through results instead
                                // of stopping at the server's single-response limit.
                                searchLdap.PageSize = 1000;
                                searchLdap.Filter = filterLdap;

                                lstsearch.Add(searchLdap.FindAll()); //loop
                            }
                        }
                    }
                }
                else
                {
                    LogWriterHelper.WriteLog(Logging.GetProfileLogPath(), string.Format(HeatResource.GetValue("LDAPEXP_NOLDAPSETINGSFOUND"), this.profileConfigName));
                    this.Status = false;
                }
            }
            catch (Exception ge)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ge);
                this.Status = false;
            }
            return lstsearch;
        }
        /// <summary>
        /// Fields are joined with the ASCII unit separator and records with the record separator,
        /// which directory text does not hold, so a value with a caret or a pipe stays one field.
        /// ExportToCSV splits them again.
        /// </summary>
        private string GenerateSearchResultsToSring(SearchResultCollection searchResults, string type)
        {
            var sb = new StringBuilder();
            try
            {
                if (searchResults.Count > 0)
                {
                    foreach (SearchResult searchResult in searchResults)
                    {
                        var sbResult = new StringBuilder();
                        // Stays true unless a required attribute is blank; false drops the whole
                        // record.
                        bool isUsingUPNCWhoName = true;
                        bool isFirstRecord = true;
                        foreach (var mapping in fieldMappings)
                        {
                            var str = string.Empty;
                            // Predefined-value, role, use-default and provided-field mappings take
                            // the configured GridValue for every record instead of reading the
                            // entry.
                            if (mapping.GridDirectoryField.ToLower().Contains("LDAP-Wizard-Predefined-Value".ToLower()) || mapping.GridDirectoryField.ToLower() == "*role*" || mapping.GridUseDefault.ToLower().Trim() == "true" || mapping.GridDirectoryField.ToLower() == HeatResource.GetValue("LDAP_MAPPING_PROVIDE_FIELD").ToLower())
                            {
                                str = mapping.GridValue;
                            }
                            else
                            {
                                str = GetProperty(searchResult, mapping.GridDirectoryField);
                                // Required fields are not checked for deleted exports, so those
                                // records are kept even with blank required attributes.
                                if (type.ToLower() != "deleted" && mapping.GridIsRequired.ToLower().Trim() == "true" && string.IsNullOrWhiteSpace(str))
                                {
                                    isUsingUPNCWhoName = false;
                                    break; //consider the null value has issues
                                }
                            }
                            // The separator goes before every value but the first, so n mappings
                            // give n-1 unit separators per record.
                            sbResult.Append((isFirstRecord ? string.Empty : "\u001F") + str);
                            isFirstRecord = false;
                        }
                        if (isUsingUPNCWhoName)
                        {
                            // Each kept record ends with a record separator, so the joined text
                            // ends with one too.
                            sb.Append(sbResult.ToString() + "\u001E");
                        }
                    }
                }
            }
            catch (Exception ge)
            {
                // On error the records built so far are returned and Status is set false, which
                // stops the caller from writing a file.
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ge);
                this.Status = false;
            }
            return sb.ToString();
        }
        /// <summary>
        /// Writes one CSV file for the given type from all collections, or logs that nothing
        /// changed when no record survives; type also picks the file name part and the counter set.
        /// </summary>
        private void ExportToCSV(List<SearchResultCollection> searchResultsList, string type = "CreatedUpdated")
        {
            try
            {
                var results = string.Empty;
                foreach (SearchResultCollection searchResults in searchResultsList)
                {
                    results = results + GenerateSearchResultsToSring(searchResults, type);
                    // Each collection is disposed as soon as it has been converted.
                    searchResults.Dispose();
                }                
                // After a failed search or read the results are incomplete, so no file is written.
                if (!this.Status)
                {
                    return;
                }

                if (!string.IsNullOrWhiteSpace(results))
                {
                    // Generating csv header
                    StringBuilder sb = new StringBuilder();
                    // The header follows the same mapping order as the records, so columns line
                    // up.
                    fieldMappings.ForEach(x => { sb.Append((string.IsNullOrWhiteSpace(sb.ToString()) ? string.Empty : "\u001F") + x.GridObjectField); });
                    sb.Append("\u001E");
                    results = sb.ToString() + results;

                    var dataFolder = HeatApplicationFolder.Value();
                    if (!Directory.Exists(Path.Combine(dataFolder, "Data")))
                    {
                        Directory.CreateDirectory(Path.Combine(dataFolder, "Data"));
                    }
                    var resultFile = string.Empty;
                    // A static name is overwritten on every run; otherwise the name carries a
                    // UserList part and the run's time stamp.
                    if (ConfigurationManager.AppSettings["IsStaticFileName"].ToString().ToLower() == "true")
                    {
                        resultFile = string.Format("{0}Data\\{1}", HeatApplicationFolder.Value(), this.profileConfigName + "_" + type + ".csv");
                    }
                    else
                    {
                        resultFile = string.Format("{0}Data\\{1}", HeatApplicationFolder.Value(), this.profileConfigName + "_UserList_" + type + "_" + timeStamp + ".csv");
                    }
                    //Exporting to CSV.
                    using (var writer = new CsvFileWriter(resultFile))
                    {
                        // Because the text ends with a record separator, the last part of this
                        // split is empty.
                        var lines = results.Split('\u001E');

                        // Stops before that empty last part; the header is part 0.
                        for (var i = 0; i < lines.Length-1; i++)
                        {
                            var rows = lines[i].Split('\u001F');
                            var row = new CsvRow();
                            for (var f = 0; f < rows.Length; f++)
                            {
                                // CsvFileWriter quotes any value that holds a comma or a quote.
                                row.Add(string.Format("{0}", rows[f]));
                            }
                            writer.WriteRow(row);
                        }
                        if (type == "Deleted")
                        {
                            // lines holds the header, one part per record and the empty tail, so
                            // records are lines - 2; a header and three records split into five
                            // parts, giving 3.
                            this.newlyDeltedRecords = lines.Count() - 2;
                        }
                        else
                        {
                            this.newlyCreatedRecords = lines.Count() - 2;
                        }
                                
                        LogWriterHelper.WriteLog(Logging.GetProfileLogPath(), string.Format(HeatResource.GetValue("LDAPEXP_FILECREATEDWITHRECORDS"), resultFile, lines.Count() - 2));
                    }
                }
                else
                {
                    LogWriterHelper.WriteLog(Logging.GetProfileLogPath(), string.Format(HeatResource.GetValue("LDAPEXP_NOCHANGESFOUND"), this.profileConfigName, type));


                }
            }
            catch (Exception ge)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ge);
                this.Status = false;
            }
        }

        /// <summary>
        /// Returns the first value of a possibly multi-valued attribute as text, or an empty string
        /// when the entry lacks it or reading fails; a failure also sets Status false.
        /// </summary>
        private string GetProperty(SearchResult searchResult, string PropertyName)
        {
            try
            {
                if (searchResult.Properties.Contains(PropertyName))
                {
                    return searchResult.Properties[PropertyName][0].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ge)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ge);
                this.Status = false;
                return string.Empty;
            }
        }

        /// <summary>
        /// Rewrites the profile file from FileHelper's config plus this run's outcome; it runs only
        /// after both exports returned without throwing.
        /// </summary>
        private void UpdateConfig()
        {
            Rootobject info = new Rootobject();
            var configName = profileConfigName + ".txt";
            var configPath = string.Format("{0}\\Config\\LDAP\\{1}", HeatApplicationFolder.Value(), configName);
            if (File.Exists(configPath))
            {
                FileHelper helper = new FileHelper();
                info = helper.getConfig(configName);
                // Only a successful run moves the delta start forward, so changes from a failed
                // run are read again next time.
                if (Status)
                {
                    // UTC in yyyyMMddHHmmss, the form the whenChanged filters expect once ".0Z" is
                    // appended.
                    info.lastModifiedDateTime = DateTime.Now.ToUniversalTime().ToString("yyyyMMddHHmmss");
                }
                info.lastRunStatus = Status ? "Success" : "Failed";
                info.lastRunDateTime = DateTime.Now.ToString();
                // The whole profile file is replaced with the serialized object.
                string json = new JavaScriptSerializer().Serialize(info);
                StreamWriter sw = new StreamWriter(configPath);
                sw.WriteLine(json);
                sw.Close();
            }
        }


    }
}
