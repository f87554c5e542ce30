/*
 * Third page of an LDAP profile wizard: the user maps employee fields to LDAP attributes, picks
 * roles and sets a schedule, and the page saves all of it with the connection settings to the
 * profile's text file under Config\LDAP. On construction it loads any stored profile into rootr
 * and the static Settings. It then reads attribute names from the sample LDAP entry and fills the
 * combo boxes, the role list and the grid table dt. Each button that saves first reloads rootr
 * from disk. WriteToConfigFile then builds root from Settings, roleList and dt, logs the change by
 * comparing root against rootr, and writes the file. The ShowProfilePage flag tells Window_Closing
 * whether a button closed the window and already opened the next page, or whether the window frame
 * did, which needs confirmation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WelneLia.Helpers;

namespace WelneLia
{
    /// <summary>
    /// Interaction logic for FieldMappings.xaml
    /// </summary>
    public partial class FieldMappings : Window
    {
        /// <summary>
        /// Scheduler wrapper used to find this profile's existing task when the page loads, and to
        /// create or delete that task when Ok is pressed.
        /// </summary>
        HEATTaskScheduler HTSch = new HEATTaskScheduler();
        CustomDialogue CDBox = new CustomDialogue();
        /// <summary>
        /// Backing table for the mapping grid. The grid binds to its DefaultView, so rows added or
        /// removed here show in dgMapping, and WriteToConfigFile turns each row into a
        /// Mappingfield.
        /// </summary>
        System.Data.DataTable dt = new System.Data.DataTable();
        /// <summary>
        /// Roles in the order GetRoleList returned them. The list box shows a sorted copy, while
        /// WriteToConfigFile writes every role from this list.
        /// </summary>
        List<KeyValuePair> roleList = new List<KeyValuePair>();

        /// <summary>
        /// Profile as last read from disk. Every saving handler reloads it first, so its draft
        /// flag, run times and the old values in the change log reflect the file at save time.
        /// </summary>
        Rootobject rootr = new Rootobject();
        /// <summary>
        /// Profile being written; WriteToConfigFile overwrites its fields on each save.
        /// </summary>
        Rootobject root = new Rootobject();
        /// <summary>
        /// Stays true until a button that navigates away clears it; Window_Closing asks for exit
        /// confirmation only while it is true.
        /// </summary>
        bool ShowProfilePage = true;
        /// <summary>
        /// Wizard page recorded in the loaded profile. Saved grid rows are restored only when it is
        /// above 2, and WriteToConfigFile records "3" whenever this page saves.
        /// </summary>
        private int pageNo = 0;

        public FieldMappings()
        {
            InitializeComponent();

            // Default for the schedule picker; it is replaced with the task's next run time when a
            // scheduled task for this profile is found.
            tpJob.Value = System.DateTime.Now;

            BindGridAndInitComponents();
        }

        /// <summary>
        /// Must run only once per instance, because adding the five grid columns a second time
        /// would throw a DuplicateNameException. Everything is in one try, so a failure such as an
        /// unreachable LDAP server is logged and every later step is skipped, leaving the combos,
        /// roles and grid unbound.
        /// </summary>
        private void BindGridAndInitComponents()
        {
            try
            {
                string fileName = Settings.LDAPSettingName;

                string iniFileName = fileName + ".txt";
                // For example, a setting named Staff resolves to Staff.txt in the Config\LDAP
                // folder under HeatApplicationFolder.Value().
                string iniFilePath = string.Format(@"{0}\Config\LDAP\{1}", HeatApplicationFolder.Value(), iniFileName);

                if (File.Exists(iniFilePath))
                {
                    //Check if iniFilePath exists - then read root object elements
                    FileHelper fileHelper = new FileHelper();
                    // getConfig takes only the file name, while the existence check above uses the
                    // full path.
                    rootr = fileHelper.getConfig(iniFileName);

                    Settings.LDAPSettingName = rootr.settingName;
                    Settings.LDAPServer = rootr.server;
                    Settings.LDAPDomain = rootr.baseDn;
                    Settings.LDAPUserName = rootr.userName;
                    // The file holds the password encrypted. Settings keeps it decrypted for the
                    // directory bind below, and WriteToConfigFile encrypts it again on save.
                    Settings.LDAPPassword = HEATCryptography.DecryptData(rootr.password);
                    Settings.LDAPRootNode = rootr.startNode;
                    Settings.LDAPSampleNode = rootr.sampleLdapEntry;
                }

                // When no page is recorded, pageNo stays 0, so the four default mapping rows are
                // used below.
                if (!string.IsNullOrEmpty(rootr.pageNo))
                {
                    pageNo = Convert.ToInt32(rootr.pageNo);
                }

                List<string> ldapFields = new List<string>();

                string strLDAP = "LDAP://" + Settings.LDAPServer + "/" + Settings.LDAPSampleNode;
                using (DirectoryEntry entry = new DirectoryEntry(strLDAP, Settings.LDAPUserName, Settings.LDAPPassword, AuthenticationTypes.Secure))
                {
                    System.DirectoryServices.PropertyCollection collection = entry.Properties;
                    // The LDAP combo offers only the property names that this one sample entry's
                    // collection reports.
                    foreach (string value in collection.PropertyNames)
                    {
                        ldapFields.Add(value);
                    }
                }
                // Orders the List
                List<string> orderedLDAPFieldList = ldapFields.OrderBy(o => o).ToList();
                // Added after sorting so the user-provided choice always sits last;
                // cmbLdapField_SelectionChanged recognises it by this same resource text.
                orderedLDAPFieldList.Add(HeatResource.GetValue("LDAP_MAPPING_PROVIDE_FIELD"));//User Provided value
                cmbLdapField.ItemsSource = orderedLDAPFieldList;

                AccessHEATApi HAPI = new AccessHEATApi();

                List<string> employeeAttribs = HAPI.GetHeatEmployeeAttribs();
                // Orders the List
                 List<string> orderedEmployeeAttribList = employeeAttribs.OrderBy(o => o).ToList();
                cmbHeatField.ItemsSource = orderedEmployeeAttribList;

                // Kept unsorted in the field because WriteToConfigFile writes roles from it; only
                // the bound copy is sorted by display text.
                roleList = HAPI.GetRoleList();
                // Orders the List
                 List<KeyValuePair> orderedRoleList = roleList.OrderBy(o => o.Text).ToList();
                lbRoles.ItemsSource = orderedRoleList;

                // Items are KeyValuePair objects. Text is shown, and Value is the role name that
                // is matched against saved roles and written as Role.Name.
                lbRoles.DisplayMemberPath = "Text";
                lbRoles.SelectedValuePath = "Value";

                // Clear removes rows only, which is why the columns added next make this method
                // safe to run only once per table.
                dt.Clear();
                // These column names are the keys used by btnAdd_Click, btnDelete_Click and
                // WriteToConfigFile; renaming one means changing every lookup.
                dt.Columns.Add("Heat Field", typeof(string));
                dt.Columns.Add("LDAP Field", typeof(string));
                dt.Columns.Add("Default Value", typeof(string));
                dt.Columns.Add("UseDefault", typeof(bool));
                dt.Columns.Add("IsRequired", typeof(bool));

                // Saved rows are restored only when the profile already reached this page (pageNo
                // above 2) and is either being edited or was left as a draft; otherwise four
                // default mappings are shown. For example, a draft saved at page 2 still gets the
                // defaults.
                if ((Settings.AddEditMode == "Edit" && pageNo > 2) || (rootr.isDraft && pageNo > 2))
                {
                    foreach (Mappingfield mField in rootr.mappingFields)
                    {
                        DataRow r = dt.NewRow();
                        r["Heat Field"] = mField.gridObjectField;
                        r["LDAP Field"] = mField.gridDirectoryField;
                        r["Default Value"] = mField.gridValue;
                        r["UseDefault"] = mField.gridUseDefault;
                        r["IsRequired"] = mField.gridIsRequired;

                        dt.Rows.Add(r);
                    }
                }
                else
                {
                    // Default rows leave Default Value unset (DBNull), which the "as string" cast
                    // in WriteToConfigFile turns into null.
                    DataRow rMail = dt.NewRow();

                    rMail["Heat Field"] = "LoginID";
                    rMail["LDAP Field"] = "samaccountname";
                    rMail["UseDefault"] = false;// Default is UseDefault = false
                    rMail["IsRequired"] = false;
                    dt.Rows.Add(rMail);

                    DataRow rFName = dt.NewRow();
                    rFName["Heat Field"] = "PrimaryEmail";
                    rFName["LDAP Field"] = "mail";
                    rFName["UseDefault"] = false;// Default is UseDefault = false
                    rFName["IsRequired"] = false;
                    dt.Rows.Add(rFName);

                    DataRow rsurname = dt.NewRow();
                    rsurname["Heat Field"] = "FirstName";
                    rsurname["LDAP Field"] = "givenname";
                    rsurname["UseDefault"] = false;// Default is UseDefault = false
                    rsurname["IsRequired"] = false;
                    dt.Rows.Add(rsurname);

                    DataRow rdn = dt.NewRow();
                    rdn["Heat Field"] = "LastName";
                    rdn["LDAP Field"] = "sn";
                    rdn["UseDefault"] = false;// Default is UseDefault = false
                    rdn["IsRequired"] = false;
                    dt.Rows.Add(rdn);
                }

                // Both branches bind the same view; they differ only in whether the empty-grid
                // message is shown.
                if (dt.Rows.Count > 0)
                {
                    dgMapping.ItemsSource = dt.DefaultView;
                    lblEmtyGrdMsg.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    lblEmtyGrdMsg.Visibility = System.Windows.Visibility.Visible;
                    dgMapping.ItemsSource = dt.DefaultView;
                }

                // Unlike the grid rows, saved roles and the scheduled task are restored in Edit
                // mode whatever the page number.
                if (Settings.AddEditMode == "Edit" || (rootr.isDraft && pageNo > 2))
                {
                    foreach (Role r in rootr.roles)
                    {
                        // Matching is by role name (the item's Value). A saved role that the
                        // current list lacks has no item to select, and a role saved as unselected
                        // stays unselected.
                        for (int i = 0; i < lbRoles.Items.Count; i++)
                        {
                            KeyValuePair pair = (KeyValuePair)lbRoles.Items[i];

                            if (r.Name == pair.Value.ToString())
                            {
                                if (r.IsRoleSelected)
                                {
                                    lbRoles.SelectedItems.Add(pair);
                                }
                            }
                        }
                    }

                    // A profile's scheduled task is recognised only by the name LDAPSettingName
                    // plus "_Task". Finding it ticks the job box and shows the task's next run
                    // time.
                    TaskScheduler.IRegisteredTaskCollection currTasks = HTSch.GetListofTasks();

                    if (currTasks != null)
                    {
                        foreach (TaskScheduler.IRegisteredTask t in currTasks)
                        {
                            if (t.Name == (Settings.LDAPSettingName + "_Task"))
                            {
                                chkJob.IsChecked = true;
                                tpJob.Value = t.NextRunTime;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Adds one mapping row from the two combo boxes and the default value box. Both combo
        /// texts must be non-empty, and the error message points at whichever one is missing. The
        /// Heat field must not already have a row, otherwise a warning is shown and the table is
        /// left unchanged.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string validationMsg = string.Empty;

                //Check validation
                if (cmbHeatField.Text == string.Empty && cmbLdapField.Text == string.Empty)
                {
                    validationMsg = HeatResource.GetValue("LDAP_CMB_FIELD_SEL_VAL");
                    cmbHeatField.Focus();
                }
                else if (cmbHeatField.Text != string.Empty && cmbLdapField.Text == string.Empty)
                {
                    validationMsg = HeatResource.GetValue("LDAP_CMBLDAP_FIELD_CHECK");
                    cmbLdapField.Focus();
                }
                else if (cmbHeatField.Text == string.Empty && cmbLdapField.Text != string.Empty)
                {
                    validationMsg = HeatResource.GetValue("LDAP_CMBHEAT_FIELD_CHECK");
                    cmbHeatField.Focus();
                }

                if (string.IsNullOrEmpty(validationMsg))
                {
                    // When the user-provided item is chosen, its resource text itself is stored as
                    // the LDAP field, with the typed value in Default Value.
                    string ldapValue = cmbLdapField.Text;

                    // A row counts as existing when its Heat Field is the chosen field, so "Name"
                    // can still be mapped beside "FirstName".
                    var found = dt.AsEnumerable().Where(r => r.Field<string>("Heat Field") == cmbHeatField.Text);

                    //Check if record is existing based on the grdLdapMappings and gridHeatField text field
                    if (found.Count() == 0)
                    {
                        DataRow r = dt.NewRow();

                        r["Heat Field"] = cmbHeatField.Text;
                        r["LDAP Field"] = ldapValue;
                        // Trimmed, so "  x " is stored as "x"; an empty box stores an empty string
                        // rather than DBNull.
                        r["Default Value"] = txtDefaultValue.Text.Trim();
                        r["UseDefault"] = false;
                        r["IsRequired"] = false;
                        dt.Rows.Add(r);

                        // After an add the count is at least one, so in practice only the first
                        // branch runs.
                        if (dt.Rows.Count > 0)
                        {
                            dgMapping.Items.Refresh();
                            lblEmtyGrdMsg.Visibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            dgMapping.Items.Refresh();
                            lblEmtyGrdMsg.Visibility = System.Windows.Visibility.Visible;
                        }

                        // Resets both combos to their first items rather than clearing them, so
                        // the next add starts from the first entry of each sorted list.
                        cmbHeatField.SelectedIndex = 0;
                        cmbLdapField.SelectedIndex = 0;
                        txtDefaultValue.Text = string.Empty;
                    }
                    else
                    {
                        CDBox.Show(HeatResource.GetValue("LDAP_FM_EXISTS"), HeatResource.GetValue("HEAT_WARNING"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Warning);
                    }
                }
                else
                {
                    CDBox.Show(validationMsg, HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        private void cmbLdapField_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Compares the selected text with the resource entry that
                // BindGridAndInitComponents added last. The label then asks for a provided value
                // instead of a default.
                if (cmbLdapField.SelectedItem as string == HeatResource.GetValue("LDAP_MAPPING_PROVIDE_FIELD"))
                {
                    txtDefaultValue.Focus();
                    lblDefaultValue.Content = HeatResource.GetValue("LDAP_MAPPING_PROVIDE");
                }
                else
                {
                    lblDefaultValue.Content = HeatResource.GetValue("LDAP_MAPPING_DEFAULT");
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Saves the profile as final, switches to Edit mode and runs the export once, blocking
        /// this handler until the export returns. The window stays open, and ShowProfilePage is
        /// left unchanged.
        /// </summary>
        private void btnRunNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileName = Settings.LDAPSettingName;

                string iniFileName = fileName + ".txt";
                string iniFilePath = string.Format(@"{0}\Config\LDAP\{1}", HeatApplicationFolder.Value(), iniFileName);

                if (File.Exists(iniFilePath))
                {
                    //Check if iniFilePath exists - then read root object elements
                    FileHelper fileHelper = new FileHelper();
                    rootr = fileHelper.getConfig(iniFileName);
                }

                //Save first; a failed save has been reported, and nothing is run.
                if (!WriteToConfigFile("Ok"))
                {
                    return;
                }

                // From now on, saves from this window log field-level changes through
                // LogMessageForEdit instead of a "created" line.
                Settings.AddEditMode = "Edit";

                Mouse.OverrideCursor = Cursors.Wait;

                //Run Task Scheduler Now For Selected Profile, if exceptions then deal with them accordingly
                ExportLDAP export = new ExportLDAP();
                // Result codes: 1 is success and 2 is success with no records; any other value
                // shows the failure message.
                int result = export.ExportToCSV(Settings.LDAPSettingName.Trim());

                // Cleared before the dialog so the wait cursor is not shown over the message box;
                // the finally block clears it again when an exception skips this line.
                Mouse.OverrideCursor = null;

                if (result == 1)
                {
                    CDBox.Show(HeatResource.GetValue("LDAP_MAPPING_RUN_ONCE_SUCCESS"), HeatResource.GetValue("HEAT_MESSAGE"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Information);
                }
                else if (result == 2)
                {
                    CDBox.Show(HeatResource.GetValue("LDAP_MAPPING_RUN_ONCE_SUCCESS_WITH_NO_RECORDS"), HeatResource.GetValue("HEAT_MESSAGE"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Information);
                }
                else
                {
                    CDBox.Show(HeatResource.GetValue("LDAP_MAPPING_RUN_ONCE_FAILURE"), HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Leaves without saving. ShowProfilePage is cleared first so that Window_Closing neither
        /// asks for confirmation nor opens a second Profiles window.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProfilePage = false;

                //Goto Profile Page
                Profiles profiles = new Profiles();
                profiles.Show();
                this.Close();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Saves with "Prev", which keeps the draft flag only if the stored profile already was a
        /// draft, then opens the root node selection page.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProfilePage = false;

                Mouse.OverrideCursor = Cursors.Wait;

                // The buttons stay disabled while the save runs, so a second click cannot start
                // another save.
                btnOk.IsEnabled = false;
                btnPrev.IsEnabled = false;
                btnCancel.IsEnabled = false;

                string iniFileName = Settings.LDAPSettingName + ".txt";
                string iniFilePath = string.Format(@"{0}\Config\LDAP\{1}", HeatApplicationFolder.Value(), iniFileName);

                // rootr is reloaded before saving, as in btnOk_Click, so that going back after Run
                // Now keeps the saved draft flag and run timestamps.
                if (File.Exists(iniFilePath))
                {
                    FileHelper fileHelper = new FileHelper();
                    rootr = fileHelper.getConfig(iniFileName);
                }

                //Write to respective ini file before going to next page
                if (!WriteToConfigFile("Prev"))
                {
                    // The save failed and was reported; the finally block enables the buttons.
                    ShowProfilePage = true;
                    return;
                }

                //Goto RootNodeSelection Page
                RootNodeSelection rootNode = new RootNodeSelection();
                rootNode.Show();
                this.Close();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
            finally
            {
                // As in btnOk_Click, this also runs after Close has been called.
                Mouse.OverrideCursor = null;
                btnOk.IsEnabled = true;
                btnPrev.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Saves as final, then creates or deletes the scheduled task according to the job
        /// checkbox, and returns to the profile list.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProfilePage = false;

                Mouse.OverrideCursor = Cursors.Wait;

                btnOk.IsEnabled = false;
                btnPrev.IsEnabled = false;
                btnCancel.IsEnabled = false;

                string fileName = Settings.LDAPSettingName;

                string iniFileName = fileName + ".txt";
                string iniFilePath = string.Format(@"{0}\Config\LDAP\{1}", HeatApplicationFolder.Value(), iniFileName);

                if (File.Exists(iniFilePath))
                {
                    //Check if iniFilePath exists - then read root object elements
                    FileHelper fileHelper = new FileHelper();
                    rootr = fileHelper.getConfig(iniFileName);
                }

                //Write to respective ini file before going to first page
                if (!WriteToConfigFile("Ok"))
                {
                    // The save failed and was reported; the finally block enables the buttons.
                    ShowProfilePage = true;
                    return;
                }

                // IsChecked is nullable; a null (indeterminate) state neither creates nor deletes
                // the task.
                bool? chk = chkJob.IsChecked;
                // This local dt hides the grid table field for the rest of the method. The picker
                // must hold a value here, or reading .Value throws and the outer catch logs it.
                DateTime dt = tpJob.Value.Value;

                try
                {
                    if (chk == true)
                    {
                        HTSch.CreateTask(Settings.LDAPSettingName, dt);
                    }
                    else if (chk == false)
                    {
                        HTSch.DeleteTask(Settings.LDAPSettingName);
                    }

                    //Goto Profile Page
                    Profiles profiles = new Profiles();
                    profiles.Show();
                    this.Close();
                }
                catch (UnauthorizedAccessException )
                {
                    // This branch is reached only after the profile was saved. The window stays
                    // open and only the access message is shown.
                    Mouse.OverrideCursor = null;
                    CDBox.Show(HeatResource.GetValue("LDAP_MAPPING_ACCESS_INFO"), HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
                btnOk.IsEnabled = true;
                btnPrev.IsEnabled = true;
                btnCancel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns false, after showing the error, when the profile could not be written, so the
        /// caller keeps the window open instead of going on as if it were saved.
        /// </summary>
        private bool WriteToConfigFile(string operation)
        {
            try
            {
                // root is rebuilt from Settings rather than from rootr, so the values set on
                // earlier wizard pages are what get written.
                root.settingName = Settings.LDAPSettingName;
                root.server = Settings.LDAPServer;
                root.baseDn = Settings.LDAPDomain;
                root.userName = Settings.LDAPUserName;
                // Encrypted again here because Settings holds the decrypted password.
                root.password = HEATCryptography.EncryptData(Settings.LDAPPassword);
                root.startNode = Settings.LDAPRootNode;
                root.sampleLdapEntry = Settings.LDAPSampleNode;
                root.overrideLoginToAccounts = false;

                List<Role> listRoleObject = new List<Role>();

                // For example, "Ok" gives false. "Prev" gives true only when rootr.isDraft is
                // true, and false for a profile already saved as final.
                if (operation == "Ok" || rootr.isDraft == false)
                {
                    root.isDraft = false;
                }
                else//Prev && rootr.Isdraft == true(edit mode)
                {
                    root.isDraft = true;
                }

                // Set to 3 on every save, so a later load restores the grid rows, which
                // BindGridAndInitComponents does only when pageNo is above 2.
                root.pageNo = "3";

                // Run history is copied from the freshly reloaded rootr, since this page does not
                // change it.
                root.lastModifiedDateTime = rootr.lastModifiedDateTime;
                root.lastRunDateTime = rootr.lastRunDateTime;
                root.lastRunStatus = rootr.lastRunStatus;

                // Every role from GetRoleList is written with IsRoleSelected false, and the
                // selected ones are flagged below. For example, roles A and B with only B selected
                // are saved as A false and B true.
                foreach (KeyValuePair pair in roleList)
                {
                    Role r = new Role();
                    r.Name = pair.Value;
                    r.DisplayName = pair.Text;
                    r.IsRoleSelected = false;//Default is false

                    listRoleObject.Add(r);
                }

                root.roles = listRoleObject.ToArray();

                foreach (var pair in lbRoles.SelectedItems)//loop the selected items
                {
                    KeyValuePair p = (KeyValuePair)pair;

                    foreach (Role r in root.roles)
                    {
                        if (r.Name == p.Value.ToString())
                        {
                            r.IsRoleSelected = true;
                        }
                    }
                }

                List<Mappingfield> listMappingFields = new List<Mappingfield>();

                // One Mappingfield per grid row, in table order; "as string" turns a DBNull
                // Default Value into null.
                foreach (DataRow dr in dt.Rows)
                {
                    Mappingfield mField = new Mappingfield();
                    mField.gridObjectField = dr["Heat Field"] as string;
                    mField.gridDirectoryField = dr["LDAP Field"] as string;
                    mField.gridValue = dr["Default Value"] as string;
                    mField.gridUseDefault = Convert.ToBoolean(dr["UseDefault"]);
                    mField.gridIsRequired = Convert.ToBoolean(dr["IsRequired"]);

                    listMappingFields.Add(mField);
                }

                root.mappingFields = listMappingFields.ToArray();

                string logEntry;

                // In Add mode only a "created" line is logged. Otherwise the log gets the
                // differences from LogMessageForEdit, or a generic "updated" line when none of the
                // compared fields changed.
                if (Settings.AddEditMode == "Add")
                {
                    logEntry = "Profile: " + Settings.LDAPSettingName + " created";
                    LogWriterHelper.WriteLog(Logging.GetProfileLogPath(), logEntry);
                }
                else
                {
                    logEntry = LogMessageForEdit();
                    if (string.IsNullOrEmpty(logEntry))
                    {
                        logEntry = "Profile: " + Settings.LDAPSettingName + " updated";
                    }

                    LogWriterHelper.WriteLog(Logging.GetProfileLogPath(), logEntry);
                }

                //Write front page settings to ini file
                FileHelper fileHelper = new FileHelper();
                // The log line is written before the file, so a write that fails here still leaves
                // the profile log entry.
                fileHelper.writeConfig(root);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, whether in logging or in writing, is logged. The wait cursor is
                // cleared so the dialog can be used, and false tells the caller to stay on this
                // page.
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                Mouse.OverrideCursor = null;
                CDBox.Show(HeatResource.GetValue("HEAT_SAVE_ERR"), HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Builds one line per changed connection field by comparing rootr (the file as reloaded
        /// before saving) with root. The sample entry, roles and mappings are not compared, so a
        /// change to those alone yields an empty string.
        /// </summary>
        private string LogMessageForEdit()
        {
            string logEntry = "";

            if (rootr.settingName != root.settingName)
            {
                logEntry = " Field = settingName - Old Value = " + rootr.settingName + " - New Value = " + root.settingName + System.Environment.NewLine;
            }
            if (rootr.server != root.server)
            {
                logEntry = logEntry + " Field = server - Old Value = " + rootr.server + " - New Value = " + root.server + System.Environment.NewLine;
            }
            if (rootr.baseDn != root.baseDn)
            {
                logEntry = logEntry + " Field = baseDn - Old Value = " + rootr.baseDn + " - New Value = " + root.baseDn + System.Environment.NewLine;
            }
            if (rootr.userName != root.userName)
            {
                logEntry = logEntry + " Field = userName - Old Value = " + rootr.userName + " - New Value = " + root.userName + System.Environment.NewLine;
            }
            if (rootr.password != root.password)
            {
                // Compares the encrypted strings and logs only that a change happened, never
                // either value.
                logEntry = logEntry + " Field = password - changed" + System.Environment.NewLine;
            }
            if (rootr.startNode != root.startNode)
            {
                logEntry = logEntry + " Field = startNode - Old Value = " + rootr.startNode + " - New Value = " + root.startNode + System.Environment.NewLine;
            }

            if (rootr.overrideLoginToAccounts != root.overrideLoginToAccounts)
            {
                logEntry = logEntry + " Field = overrideLoginToAccounts - Old Value = " + rootr.overrideLoginToAccounts + " - New Value = " + root.overrideLoginToAccounts + System.Environment.NewLine;
            }


            return logEntry;
        }


        /// <summary>
        /// After a Yes, removes each row whose Heat Field matches the clicked button's
        /// CommandParameter. The loop runs backwards so that a removal does not shift rows still
        /// waiting to be checked.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            CustomDialogue.CDMessageBoxResult result = CDBox.Show(HeatResource.GetValue("LDAP_PROFILE_DELETE_MSG"), HeatResource.GetValue("HEAT_CONFIRMATION"), CustomDialogue.CDMessageBoxButtons.YesNo, CustomDialogue.CDMessageBoxIcon.Question);

            if (result == CustomDialogue.CDMessageBoxResult.Yes)
            {
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    DataRow row = dt.Rows[i];
                    if (row["Heat Field"] == ((Button)sender).CommandParameter)
                    {
                        dt.Rows.Remove(row);
                    }
                }

                //Accept the delete
                dt.AcceptChanges();

                // Rebinding the view and toggling the empty-grid message keeps the grid and the
                // hint in step, including after the last row is deleted.
                if (dt.Rows.Count > 0)
                {
                    dgMapping.ItemsSource = dt.DefaultView;
                    lblEmtyGrdMsg.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {

                    lblEmtyGrdMsg.Visibility = System.Windows.Visibility.Visible;
                    dgMapping.ItemsSource = dt.DefaultView;
                }
            }
        }

        /// <summary>
        /// A close from the window frame (ShowProfilePage true) asks for confirmation: Yes opens
        /// the profile list and lets the window close, and No cancels the close. Closes started by
        /// a button skip the prompt, because the button already cleared the flag.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ShowProfilePage)
            {
                CustomDialogue.CDMessageBoxResult result = CDBox.Show(HeatResource.GetValue("HEAT_EXIT_CONFIRMATION"), HeatResource.GetValue("HEAT_CONFIRMATION"), CustomDialogue.CDMessageBoxButtons.YesNo, CustomDialogue.CDMessageBoxIcon.Question);

                if (result == CustomDialogue.CDMessageBoxResult.Yes)
                {
                    Profiles profiles = new Profiles();
                    profiles.Show();

                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                    return;
                }
            }

            e.Cancel = false;
        }
    }
}
