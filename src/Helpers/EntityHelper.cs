/*
 * Holds the data shapes for an LDAP sync profile and the process-wide values that the wizard
 * windows share. Rootobject is the profile that FileHelper.getConfig returns and
 * FileHelper.writeConfig saves. The root node window fills its startNode, sampleLdapEntry and
 * pageNo before saving it. Linkedfield, Mappingfield and Role are the element types of its arrays.
 * Settings is static, so a value one window writes is what the next window reads.
 */
namespace WelneLia.Helpers
{
    /// <summary>
    /// Saved profile. RootNodeSelection restores its root and sample nodes only when AddEditMode is
    /// "Edit", or when isDraft is true and pageNo parses above 1.
    /// </summary>
    public class Rootobject
    {
        public string settingName { get; set; }
        public string server { get; set; }
        public string baseDn { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
        public string filterPreset { get; set; }
        public string objectFilter { get; set; }
        /// <summary>
        /// Semicolon-separated distinguished names. It may end in ';', which readers remove with
        /// TrimEnd(';') before splitting.
        /// </summary>
        public string startNode { get; set; }
        /// <summary>
        /// A single distinguished name. The root node window accepts it only if it matches a node
        /// loaded into its tree.
        /// </summary>
        public string sampleLdapEntry { get; set; }
        public string excludeObjects { get; set; }
        public bool openLdapAuth { get; set; }
        public bool incrementalUpdates { get; set; }
        public bool syncRepl { get; set; }
        public bool openLdapNtlm { get; set; }
        public bool sslConnection { get; set; }
        public bool savePassword { get; set; }
        public int connectionTimeout { get; set; }
        public string targetObject { get; set; }
        public string rolesCombo { get; set; }
        public string binding_directoryId { get; set; }
        public string binding_objectId { get; set; }
        public bool keepExisting { get; set; }
        public string parentOrgUnitId { get; set; }
        public string parentOrgUnitName { get; set; }
        public bool addLdapToAccounts { get; set; }
        public bool overrideLoginToAccounts { get; set; }
        public bool addUntrustedLdapsCert { get; set; }
        public bool disableUsers { get; set; }
        public string disableUsers_directoryField { get; set; }
        public string disableUsers_value { get; set; }
        public bool disableUsers_isBitmask { get; set; }
        public bool disableUsersExpiredInAD { get; set; }
        public Linkedfield[] linkedFields { get; set; }
        public string mappingPreset { get; set; }
        public Mappingfield[] mappingFields { get; set; }
        public Role[] roles { get; set; }
        public string parentOrgUnit { get; set; }
        public string fieldsTableId { get; set; }
        public string linkedObjectsTableId { get; set; }
        public bool isDraft { get; set; }
        /// <summary>
        /// Kept as text. Readers skip an empty value and otherwise use Convert.ToInt32, which
        /// throws on non-numeric text.
        /// </summary>
        public string pageNo { get; set; }
        public string lastModifiedDateTime { get; set; }
        public string lastRunStatus { get; set; }
        public string lastRunDateTime { get; set; }
    }

    public class Linkedfield
    {
        public string linkFieldOrRelationshipName { get; set; }
        public string gridLinkedObjectDirectoryField { get; set; }
        public string gridLinkedObjectObjectField { get; set; }
        public string gridLinkedObjectValue { get; set; }
    }

    public class Mappingfield
    {
        public string gridObjectField { get; set; }
        public string gridDirectoryField { get; set; }
        public bool gridUseDefault { get; set; }
        public string gridValue { get; set; }
        public bool gridIsRequired { get; set; }
    }

    public class Role
    {
        public bool IsRoleSelected { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
    /// <summary>
    /// Process-wide state. A window that reads these values in its constructor, such as
    /// RootNodeSelection, needs them set before it is created.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Only the exact string "Edit" counts as edit mode. Null or any other value means a new
        /// profile.
        /// </summary>
        public static string AddEditMode { get; set; }

        //Heat Credentials
        public static string HeatUrl { get; set; }
        public static string HeatUserName { get; set; }
        public static string HeatPassword { get; set; }
        public static string HeatTenantID { get; set; }
        public static string HeatSessionKey { get; set; }

        //LDAP Credentials
        public static string LDAPSettingName { get; set; }
        public static string LDAPServer { get; set; }
        public static string LDAPDomain { get; set; }
        public static string LDAPUserName { get; set; }
        public static string LDAPPassword { get; set; }
        /// <summary>
        /// Holds the same semicolon-separated form as Rootobject.startNode.
        /// </summary>
        public static string LDAPRootNode { get; set; }
        public static string LDAPSampleNode { get; set; }
    }
}
