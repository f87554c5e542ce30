/*
 * A WPF window that creates a new sync profile or edits a saved one, and writes it back through
 * Helpers.ConfigData. The constructor fills the combo boxes: FTP connections from the saved
 * config, file types from the RFLFileTypes app setting, the after-completion choices, and
 * integration names from AccessHEATApi. To edit a profile, the caller calls BindData after
 * construction; it fills the fields and makes the name read-only, and SaveManageProfile later
 * reads that flag to choose update over add. The LDAP radio buttons switch between a fixed Data
 * folder with CSV only and the user's own folder and types, restored from txtfilePath and
 * cmbFileTypestemp.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using WinForms = System.Windows.Forms;

namespace WelneLia
{
    /// <summary>
    /// Interaction logic for ManageProfile.xaml
    /// </summary>
    public partial class ManageProfile : Window
    {
        /// <summary>
        /// One dialog instance is reused for every validation warning and error this window shows.
        /// </summary>
        CustomDialogue CDBox = new CustomDialogue();
        /// <summary>
        /// txtfilePath and cmbFileTypestemp hold an edited profile's own folder and file types so
        /// they can be restored when the LDAP radio returns to No; for a new profile they stay
        /// empty and null, so No clears the path and checks no type.
        /// </summary>
        string[] PreFileTypes; string txtfilePath = string.Empty; string[] cmbFileTypestemp;
        /// <summary>
        /// Every bind and save calls getConfig again instead of keeping a copy, and each save
        /// writes the whole settings object back with SetConfig.
        /// </summary>
        Helpers.ConfigData ConfigStngs = new Helpers.ConfigData();

        public ManageProfile()
        {
            InitializeComponent();
            BindControls();

            // A new profile starts in non-LDAP mode; BindData may switch it to Yes afterwards.
            IsLDAPNo.IsChecked = true;
        }

        /// <summary>
        /// Bind Controls  Files types,Select FTP and working directory folder
        /// </summary>
        public void BindControls()
        {
            BindFTP();
            BindFileTypes();
            BindFolderBrow();
            BindIntegrationName();
        }

        /// <summary>
        /// Bind FTP Details from Config file to COMBO BOX
        /// </summary>
        /// <param name="popDis"></param>
        private void BindFTP(bool popDis = true)
        {
            try
            {
                // Read before ItemsSource is replaced, because the replacement resets the text
                // that the rebind restores below.
                string selectedFTP = cmbFTP.Text;
                Helpers.RemoteFileListnerSetting Data = ConfigStngs.getConfig();
                List<Helpers.KeyValuePair> cmbbinding = new List<Helpers.KeyValuePair>();
                // The placeholder uses the HEAT_SELECT resource for both text and value; the save
                // checks compare the shown text with the literal "Select".
                cmbbinding.Add(new Helpers.KeyValuePair() { Text = Helpers.HeatResource.GetValue("HEAT_SELECT"), Value = Helpers.HeatResource.GetValue("HEAT_SELECT") });
                // A missing or empty FTP list leaves only the placeholder in the combo.
                if (Data.FTP != null && Data.FTP.Count() > 0)
                {
                    foreach (Helpers.FTPList items in Data.FTP.OrderBy(x => x.Name))
                    {
                        // Value is the connection type, not the name, so two connections can share
                        // a value; profiles store cmbFTP.Text, the connection name.
                        cmbbinding.Add(new Helpers.KeyValuePair() { Text = items.Name, Value = items.ConnType });
                    }
                }
                cmbFTP.ItemsSource = cmbbinding;
                cmbFTP.DisplayMemberPath = "Text";
                cmbFTP.SelectedValuePath = "Value";
                // The first bind shows the placeholder. A rebind after the FTP dialog closes
                // (popDis false) keeps the connection that was chosen, matched by name as in
                // BindData.
                cmbFTP.SelectedIndex = 0;
                if (!popDis) cmbFTP.Text = selectedFTP;
            }
            catch (Exception ex)
            {
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Bind FileTypes from Config file to Combox box
        /// </summary>  
        private void BindFileTypes(string[] SelItems = null)
        {
            try
            {
                // The setting is a pipe-separated list, sorted so the check list is alphabetical.
                PreFileTypes = Convert.ToString(ConfigurationManager.AppSettings["RFLFileTypes"]).Split('|');
                Array.Sort(PreFileTypes);
                UserControls.ObservableNodeList fileTypeNodes = new UserControls.ObservableNodeList();
                UserControls.Node fileTypeNode;
                foreach (var FileStrLst in PreFileTypes)
                {
                    fileTypeNode = new UserControls.Node(FileStrLst);
                    // Matching is exact and case-sensitive; BindData removes spaces first, so a
                    // saved "CSV, TXT" becomes ["CSV","TXT"] and checks those two nodes.
                    if (SelItems != null && SelItems.Contains(FileStrLst))
                    {
                        fileTypeNode.IsSelected = true;
                    }
                    fileTypeNodes.Add(fileTypeNode);
                }
                // A fresh node list replaces the old one, so earlier checks are dropped and only
                // SelItems decides what is checked.
                cmbFileTypes.ItemsSource = fileTypeNodes;
            }
            catch (Exception ex)
            {
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Bind Combox box for Destination Folder browsing condition
        /// </summary>
        private void BindFolderBrow()
        {
            try
            {
                List<Helpers.KeyValuePair> cmbbinding = new List<Helpers.KeyValuePair>();
                // The placeholder has an empty value; "AF" (archive) needs a destination folder at
                // save time, while "DF" (delete) does not.
                cmbbinding.Add(new Helpers.KeyValuePair() { Text = Helpers.HeatResource.GetValue("HEAT_SELECT"), Value = "" });
                cmbbinding.Add(new Helpers.KeyValuePair() { Text = Helpers.HeatResource.GetValue("MGN_PRO_ARCHIVE"), Value = "AF" });
                cmbbinding.Add(new Helpers.KeyValuePair() { Text = Helpers.HeatResource.GetValue("MGN_PRO_DELETE"), Value = "DF" });
                cmbAfterComp.ItemsSource = cmbbinding;
                cmbAfterComp.DisplayMemberPath = "Text";
                cmbAfterComp.SelectedValuePath = "Value";
                cmbAfterComp.SelectedIndex = 0;
                // Hidden while the placeholder is selected; DestFolderFunctionality shows them
                // again when "AF" is picked.
                txtDestPath.Visibility = Visibility.Hidden; btnDestBrow.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Bind HEAT Integration Name
        /// </summary>
        private void BindIntegrationName()
        {
            try
            {
                Helpers.AccessHEATApi HeatApi = new Helpers.AccessHEATApi();
                List<string> aff = HeatApi.GetHeatIntegrationNames();
                // Both combos share one list of plain strings with no SelectedValuePath, so
                // SelectedValue is the name itself, which lets BindData select by stored name.
                cmbIntegrationNameDelete.ItemsSource = aff; cmbIntegrationNameCreate.ItemsSource = aff;
                cmbIntegrationNameCreate.SelectedIndex = 0;
                cmbIntegrationNameDelete.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Load Manage FTP View
        /// </summary>
        /// <param name="FTPName"></param>
        private void ShowManageFtp(string FTPName = null)
        {
            try
            {
                // Only a named connection is preloaded; the single caller here opens the dialog
                // empty to add one.
                ManageFTP MFView = new ManageFTP();
                if (!string.IsNullOrEmpty(FTPName)) MFView.BindData(FTPName);
                // ShowDialog is modal, so this call returns only after the FTP window closes and
                // the handler has rebound the FTP combo, keeping the current pick.
                MFView.Closed += ManageFTP_Closed;
                MFView.ShowDialog();
            }
            catch (Exception ex)
            {
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
            }
        }

        private void IsLDAPCheckBox()
        {
            try
            {
                // LDAP mode fixes the folder to the application folder's Data subfolder and forces
                // CSV; the folder is created first so the path check in SaveManageProfile finds
                // it.
                if (IsLDAPYes.IsChecked == true)
                {
                    string ClientPath = Helpers.HeatApplicationFolder.Value();
                    if (!Directory.Exists(Path.Combine(ClientPath, "Data"))) Directory.CreateDirectory(Path.Combine(ClientPath, "Data"));

                    txtPath.Text = ClientPath + "Data";
                    // A one-element array ["CSV"] so BindFileTypes checks only the CSV node; the
                    // combo is then locked.
                    string capture = "CSV"; string[] txts = capture.Split(',');
                    BindFileTypes(txts);
                    cmbFileTypes.IsEnabled = false;
                    txtPath.IsEnabled = false; btnPath.IsEnabled = false;
                    // false shows the delete-integration row, which only LDAP profiles use.
                    MangeControls(false);
                }
                else
                {
                    // Restores what BindData kept for a non-LDAP profile; with a new profile this
                    // clears the path and unchecks all types.
                    txtPath.Text = txtfilePath;
                    BindFileTypes(cmbFileTypestemp);
                    cmbFileTypes.IsEnabled = true;
                    txtPath.IsEnabled = true;
                    btnPath.IsEnabled = true;
                    // Hides the delete row and resets its selection.
                    MangeControls(true);
                }
            }
            catch (Exception ex)
            {
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Save Manage profile
        /// </summary>
        private void SaveManageProfile()
        {
            try
            {
                // Each failing check puts its message in front, so the dialog lists errors in
                // reverse order of the checks, profile name first. Each failure also takes focus,
                // so focus ends on the last failing check in code order.
                string errstr = string.Empty;

                // The placeholder is caught by its shown text matching "Select", or by empty text.
                if (cmbAfterComp.Text.Trim() == "Select" || string.IsNullOrEmpty(cmbAfterComp.Text.Trim()))
                {
                    errstr = Helpers.HeatResource.GetValue("MGN_PRO_COMPLETION_ERR") + "\n" + errstr; cmbAfterComp.Focus();
                }
                else if (cmbAfterComp.SelectedValue.ToString() == "AF")
                {
                    if (string.IsNullOrEmpty(txtDestPath.Text.Trim()))
                    {
                        errstr = Helpers.HeatResource.GetValue("MGN_PRO_COMPLETION_BRW_ERR") + "\n" + errstr; txtDestPath.Focus();
                    }
                    else if (!Directory.Exists(txtDestPath.Text.Trim()))
                    {
                        errstr = Helpers.HeatResource.GetValue("MGN_PRO_COMPLETION_FOLD_VAL") + "\n" + errstr; txtDestPath.Focus();
                    }
                }

                if (cmbIntegrationNameCreate.Text.Trim() == "Select" || string.IsNullOrEmpty(cmbIntegrationNameCreate.Text.Trim()))
                {
                    errstr = Helpers.HeatResource.GetValue("MGN_PRO_ITN_CREATE_ERR") + "\n" + errstr;
                    cmbIntegrationNameCreate.Focus();
                }

                // A delete integration is required only for LDAP profiles.
                if (IsLDAPYes.IsChecked == true)
                {
                    if (cmbIntegrationNameDelete.Text.Trim() == "Select" || string.IsNullOrEmpty(cmbIntegrationNameDelete.Text.Trim()))
                    {
                        errstr = Helpers.HeatResource.GetValue("MGN_PRO_ITN_DELETE_ERR") + "\n" + errstr;
                        cmbIntegrationNameDelete.Focus();
                    }
                }


                if (cmbFTP.Text.Trim() == "Select" || string.IsNullOrEmpty(cmbFTP.Text.Trim()))
                {
                    errstr = Helpers.HeatResource.GetValue("MGN_PRO_FTP_ERR") + "\n" + errstr; cmbFTP.Focus();
                }

                if (cmbFileTypes.Text.Trim() == "Select" || string.IsNullOrEmpty(cmbFileTypes.Text.Trim()))
                {
                    errstr = Helpers.HeatResource.GetValue("MGN_PRO_FILETYPES_ERR") + "\n" + errstr; cmbFileTypes.Focus();
                }

                if (string.IsNullOrEmpty(txtPath.Text.Trim()))
                {
                    errstr = Helpers.HeatResource.GetValue("MGN_PRO_FF_SYNC_ERR") + "\n" + errstr; txtPath.Focus();
                }
                else if (!Directory.Exists(txtPath.Text.Trim()))
                {
                    // A missing folder is an error only in non-LDAP mode; in LDAP mode
                    // IsLDAPCheckBox created the Data folder.
                    if (IsLDAPYes.IsChecked == false)
                    {
                        errstr = Helpers.HeatResource.GetValue("MGN_PRO_FF_SYNC_VAL") + "\n" + errstr;
                        txtPath.Focus();
                    }
                }

                if (string.IsNullOrEmpty(txtProfileName.Text.Trim()))
                {
                    errstr = Helpers.HeatResource.GetValue("MGN_PRO_NAME_ERR") + "\n" + errstr;
                    txtProfileName.Focus();
                }
                else if (!Regex.IsMatch(txtProfileName.Text.Trim(), "^[a-zA-Z0-9_ -]+$"))
                {
                    errstr = Helpers.HeatResource.GetValue("MGN_PRO_NAME_VAL_ERR") + "\n" + errstr;
                    txtProfileName.Focus();
                }

                // Nothing is written unless every check passed.
                if (string.IsNullOrEmpty(errstr.Trim()))
                {
                    Helpers.RemoteFileListnerSetting Data = ConfigStngs.getConfig();
                    // A read-only name means BindData loaded an existing profile, so this is an
                    // update, not an add.
                    if (txtProfileName.IsReadOnly)
                    {
                        // The name match is exact and case-sensitive, and every matching entry
                        // gets the same new values.
                        List<Helpers.ProfileList> Values = Data.Profile.Where(x => x.Name == txtProfileName.Text.Trim()).ToList();
                        Values.ForEach(x =>
                        {
                            x.FTP = cmbFTP.Text; x.FilePath = txtPath.Text.Trim();
                            if (IsLDAPYes.IsChecked == true)
                            { x.IsLDAP = true; }
                            else { x.IsLDAP = false; }

                            x.FileTypes = cmbFileTypes.Text;
                            // The destination path is saved even when Delete is chosen, because
                            // the hidden text box keeps its text.
                            x.FileDelArch = cmbAfterComp.SelectedValue.ToString(); x.FileDelArchPath = txtDestPath.Text.Trim();
                            x.IntegrationNameCreate = cmbIntegrationNameCreate.SelectedValue.ToString();

                            // Stores the delete integration unless its text is "Select", in which
                            // case it stores an empty string.
                            x.IntegrationNameDelete = cmbIntegrationNameDelete.Text.Trim() != "Select" ? cmbIntegrationNameDelete.SelectedValue.ToString() : string.Empty;
                        });
                        ConfigStngs.SetConfig(Data);
                        this.Close();
                    }
                    else
                    {
                        // The new name is compared case-insensitively, so "daily" clashes with an
                        // existing "Daily"; the warning keeps the window open.
                        if (Data.Profile != null && Data.Profile.Where(x => x.Name.ToLower() == txtProfileName.Text.Trim().ToLower()).Count() >= 1)
                        {
                            CDBox.Show(Helpers.HeatResource.GetValue("MGN_PRO_NAME_EXISTS_ERR"), Helpers.HeatResource.GetValue("HEAT_WARNING"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Warning);
                            txtProfileName.Focus();
                        }
                        else
                        {
                            // The profile list is created on the first save, when the config has
                            // none yet.
                            if (Data.Profile == null) Data.Profile = new List<Helpers.ProfileList>();
                            Helpers.ProfileList newPro = new Helpers.ProfileList();
                            newPro.Name = txtProfileName.Text.Trim(); newPro.FTP = cmbFTP.Text; newPro.FilePath = txtPath.Text.Trim();
                            if (IsLDAPYes.IsChecked == true)
                            { newPro.IsLDAP = true; }
                            else { newPro.IsLDAP = false; }

                            newPro.FileTypes = cmbFileTypes.Text;
                            // New profiles start inactive; IsActive is the string "0", not a bool.
                            newPro.IsActive = "0";
                            newPro.FileDelArch = cmbAfterComp.SelectedValue.ToString(); newPro.FileDelArchPath = txtDestPath.Text.Trim();
                            newPro.IntegrationNameCreate = cmbIntegrationNameCreate.SelectedValue.ToString();
                            newPro.IntegrationNameDelete = cmbIntegrationNameDelete.Text.Trim() != "Select" ? cmbIntegrationNameDelete.SelectedValue.ToString() : string.Empty;
                            Data.Profile.Add(newPro);
                            ConfigStngs.SetConfig(Data);
                            this.Close();
                        }
                    }
                }
                else
                {
                    // Shows every collected error in one warning and leaves the config unchanged.
                    CDBox.Show(errstr, Helpers.HeatResource.GetValue("HEAT_WARNING"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // Any exception during save is logged and reported as a generic save error; the
                // window stays open.
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
                CDBox.Show(Helpers.HeatResource.GetValue("HEAT_SAVE_ERR"), Helpers.HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Destination folder visibility
        /// </summary>
        /// <param name="selDDfileBrow"></param>
        private void DestFolderFunctionality(string selDDfileBrow)
        {
            // Only "AF" shows the destination controls; "DF", "" or null hides them.
            if (selDDfileBrow == "AF")
            {
                txtDestPath.Visibility = Visibility.Visible; btnDestBrow.Visibility = Visibility.Visible;
            }
            else
            {
                txtDestPath.Visibility = Visibility.Hidden; btnDestBrow.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Windows explorer for Folder Browsing
        /// </summary>
        /// <param name="pathGiven"></param>
        /// <returns>explorer of selected path, or pathGiven when the dialog is cancelled</returns>
        private string OpenFolderDialog(string pathGiven = null)
        {
            // Returns pathGiven when the dialog is cancelled or throws, so callers can assign the
            // result back without losing the current text.
            string getPath = pathGiven ?? string.Empty;
            try
            {
                WinForms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
                if (!string.IsNullOrEmpty(pathGiven))
                {
                    folder.SelectedPath = pathGiven;
                }

                WinForms.DialogResult result = folder.ShowDialog();
                if (result == WinForms.DialogResult.OK)
                {
                    getPath = folder.SelectedPath;
                }

                return getPath;
            }
            catch (Exception ex)
            {
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
                return getPath;
            }
        }

        /// <summary>
        /// Bind Manage Profile page
        /// </summary>
        /// <param name="ProfileName"></param>
        public void BindData(string ProfileName)
        {
            try
            {
                Helpers.RemoteFileListnerSetting Data = ConfigStngs.getConfig();
                // Single throws if no profile or more than one profile has this exact name; the
                // catch logs it and leaves the form partly filled.
                var Getdata = Data.Profile.Where(x => x.Name == ProfileName).Single();
                txtProfileName.Text = Getdata.Name;
                // Turns SaveManageProfile into update mode and makes mainWindow_Loaded disable the
                // name box.
                txtProfileName.IsReadOnly = true;
                // Selects the FTP entry whose shown name matches the stored connection name.
                cmbFTP.Text = Getdata.FTP; txtPath.Text = Getdata.FilePath;
                // LDAP profiles keep empty restore values, because their folder and types are the
                // fixed Data folder and CSV, not user choices.
                txtfilePath = Getdata.IsLDAP ? string.Empty : Getdata.FilePath; string capture = Getdata.IsLDAP ? string.Empty : Getdata.FileTypes;
                // For example "CSV, TXT" becomes ["CSV","TXT"]; an empty string becomes [""],
                // which checks nothing.
                cmbFileTypestemp = capture.Replace(" ", "").Split(',');
                // Both restore values are set above because the Yes/No switch runs IsLDAPCheckBox,
                // whose No branch reads them.
                if (Getdata.IsLDAP)
                {
                    IsLDAPYes.IsChecked = true;
                }
                else
                {
                    IsLDAPNo.IsChecked = true;
                }
                // For a non-LDAP profile, No is already checked from the constructor, so this bind
                // is what checks the saved types.
                string[] txts = Getdata.FileTypes.Replace(" ", "").Split(',');

                BindFileTypes(txts);
                // Selects by the stored name, since the items are the name strings themselves.
                cmbIntegrationNameCreate.SelectedValue = Getdata.IntegrationNameCreate;
                // A blank stored delete name falls back to the first integration name.
                if (string.IsNullOrWhiteSpace(Getdata.IntegrationNameDelete))
                    cmbIntegrationNameDelete.SelectedIndex = 0;
                else
                    cmbIntegrationNameDelete.SelectedValue = Getdata.IntegrationNameDelete;

                // DestFolderFunctionality is called directly as well, so the destination controls
                // match the stored choice even if the selection did not change.
                cmbAfterComp.SelectedValue = Getdata.FileDelArch; DestFolderFunctionality(Getdata.FileDelArch); txtDestPath.Text = Getdata.FileDelArchPath;
            }
            catch (Exception ex)
            {
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Close Manage FTP and Bind Controls FTP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManageFTP_Closed(object sender, EventArgs e)
        {
            // false keeps the current FTP pick after the list is reloaded with any new
            // connections.
            BindFTP(false);
        }

        #region Events

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            IsLDAPCheckBox();
        }

        private void cmbAfterComp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // Convert.ToString turns a null selection into an empty string, which hides the
            // destination controls.
            string value = Convert.ToString(comboBox.SelectedValue);
            DestFolderFunctionality(value);
        }

        private void btnPath_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling the dialog leaves the current path as it was.
            txtPath.Text = OpenFolderDialog(txtPath.Text);
        }

        private void btnDestBrow_Click(object sender, RoutedEventArgs e)
        {
            txtDestPath.Text = OpenFolderDialog(txtDestPath.Text);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveManageProfile();
        }

        private void Control_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Point point = new System.Windows.Point();
                string name = string.Empty;
                // The help panel is placed relative to the top-left corner of main on screen, 5
                // units above the focused control.
                System.Windows.Point pointMain = main.PointToScreen(new System.Windows.Point(0, 0));
                // Only these four control types set a position and name; any other sender leaves
                // (0,0) and an empty name, so the help keys become "_FIELDNAME" and similar.
                if (sender is ComboBox)
                {
                    point = ((ComboBox)sender).PointToScreen(new System.Windows.Point(0, 0));
                    name = ((ComboBox)sender).Name;
                }
                else if (sender is TextBox)
                {
                    point = ((TextBox)sender).PointToScreen(new System.Windows.Point(0, 0));
                    name = ((TextBox)sender).Name;
                }
                else if (sender is UserControls.CheckComboBox)
                {
                    point = ((UserControls.CheckComboBox)sender).PointToScreen(new System.Windows.Point(0, 0));
                    name = ((UserControls.CheckComboBox)sender).Name;
                }
                else if (sender is Button)
                {
                    point = ((Button)sender).PointToScreen(new System.Windows.Point(0, 0));
                    name = ((Button)sender).Name;
                }
                Canvas.SetTop(grdContextHelp, (point.Y - pointMain.Y) - 5);

                // Keys are the control name plus a suffix, upper-cased: txtProfileName gives
                // "TXTPROFILENAME_FIELDNAME".
                ucContextHelp.FieldName = Helpers.HeatResource.GetValue((name + "_FieldName").ToUpper());
                ucContextHelp.HelpMessage = Helpers.HeatResource.GetValue((name + "_HelpMessage").ToUpper());
                ucContextHelp.ExampleMessage = Helpers.HeatResource.GetValue((name + "_ExampleMessage").ToUpper());

            }
            catch (Exception ex)
            {
                Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex);
            }
        }

        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // In edit mode the name box is focused and then disabled, so a saved profile's name
            // cannot be changed.
            if (txtProfileName.IsReadOnly) { txtProfileName.Focus(); txtProfileName.IsEnabled = false; }
            else { txtProfileName.Focus(); txtProfileName.IsEnabled = true; }
        }

        private void btnAddFTP_Click(object sender, RoutedEventArgs e)
        { ShowManageFtp(); }
        #endregion
        /// <summary>
        /// true is the non-LDAP layout: the delete row shrinks to zero height and the create label
        /// uses the plain integration-name text. false is the LDAP layout: the row is 45 pixels and
        /// the label uses the create variant.
        /// </summary>
        private void MangeControls(bool flag) {
            try {
                if (flag)
                {
                    rowIntegationDel.Height = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
                    lblIntegrationNameCreate.Text = Helpers.HeatResource.GetValue("MGN_PRO_FTP_INTEGRATIONNAME");
                    // Resets the hidden delete choice to the first name, so leaving LDAP mode
                    // drops any earlier pick.
                    cmbIntegrationNameDelete.SelectedIndex = 0;
                }
                else
                {
                    rowIntegationDel.Height = new System.Windows.GridLength(45, System.Windows.GridUnitType.Pixel);
                    lblIntegrationNameCreate.Text = Helpers.HeatResource.GetValue("MGN_PRO_FTP_INTEGRATIONNAME_CREATE");
                }
            } catch (Exception ex) { Helpers.LogWriterHelper.WriteLog(Helpers.Logging.GetErrorLogPath(), ex); }
        }
    }
}
