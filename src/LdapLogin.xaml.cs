/*
 * Lets the user create or edit an LDAP connection profile, checks the server and credentials,
 * saves the profile to a file and moves on to root node selection. The constructor loads any saved
 * profile named in Settings into the shared Rootobject and the Settings class, and fills the
 * fields when editing or resuming a draft. Next runs ValidateForm and ValidateConnection, copies
 * the trimmed values into Settings and the Rootobject, writes it through FileHelper and opens
 * RootNodeSelection. ShowProfilePage is shared by the buttons, ValidateConnection and
 * Window_Closing, and decides whether closing the window asks for confirmation and returns to the
 * Profiles screen.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using WelneLia.Helpers;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Net;

namespace WelneLia
{
    /// <summary>
    /// For LDAP Login
    /// </summary>
    public partial class LdapLogin : Window
    {
        #region Variables


        /// <summary>
        /// Page the saved profile has reached, parsed from its pageNo text. Zero means the profile
        /// has not yet been saved from this page; a later value is kept when the profile is written
        /// again.
        /// </summary>
        private int pageNo;
        private CustomDialogue CDBox = new CustomDialogue();

        /// <summary>
        /// Holds the whole profile record: a fresh object for a new profile, or the loaded file
        /// when one exists. ValidateAndWrite writes this same object back, so fields this form does
        /// not edit keep their loaded values.
        /// </summary>
        Rootobject root = new Rootobject();
        /// <summary>
        /// True means a close asks for confirmation and returns to Profiles; Next, Cancel and
        /// ValidateConnection clear it before they close the window themselves.
        /// </summary>
        private bool ShowProfilePage = true;

        #endregion Variables

        #region Constructor

        public LdapLogin()
        {
            InitializeComponent();
            try
            {
                //Load the saved profile into the settings class
                string fileName = Settings.LDAPSettingName;
                // The profile file sits under Config\LDAP in the application folder and is named
                // after the profile plus .txt. The full path is used only for the existence check,
                // while FileHelper is given just the file name.
                string filenameWithExt = fileName + ".txt";
                string path = string.Format("{0}\\Config\\LDAP\\{1}", HeatApplicationFolder.Value(), filenameWithExt);

                if (System.IO.File.Exists(path))
                {
                    //Get attributes from the config file 
                    FileHelper fileHelper = new FileHelper();
                    root = fileHelper.getConfig(filenameWithExt);
                    Settings.LDAPSettingName = root.settingName;
                    Settings.LDAPServer = root.server;
                    Settings.LDAPDomain = root.baseDn;
                    Settings.LDAPUserName = root.userName;
                    // The file keeps the password encrypted, so it is decrypted before it is shown
                    // in the password box.
                    Settings.LDAPPassword = HEATCryptography.DecryptData(root.password);
                }

                // A non-numeric value makes Convert.ToInt32 throw; the catch below only logs it,
                // so the fields are then left unbound.
                if (!string.IsNullOrEmpty(root.pageNo))
                {
                    pageNo = Convert.ToInt32(root.pageNo);
                }

                //Bind the data
                if (Settings.AddEditMode == "Edit" || (root.isDraft && pageNo > 0))
                {
                    txtProfile.Text = Settings.LDAPSettingName;
                    txtServer.Text = Settings.LDAPServer;
                    txtDomain.Text = Settings.LDAPDomain;
                    txtLDAPUserName.Text = Settings.LDAPUserName;
                    txtLDAPPassword.Password = Settings.LDAPPassword;
                    txtProfile.IsEnabled = false;
                }
                else
                {
                    // A new profile starts with empty fields, even if a file with that name was
                    // loaded into root.
                    txtProfile.Text = string.Empty;
                    txtServer.Text = string.Empty;
                    txtDomain.Text = string.Empty;
                    txtLDAPUserName.Text = string.Empty;
                    txtLDAPPassword.Password = string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        #endregion Constructor

        #region Event Handlers

        /// <summary>
        /// Validate Form entry
        /// </summary>
        /// <returns>Error Message</returns>
        private string ValidateForm()
        {
            // An empty return value means every check passed; both Next and Test Connection rely
            // on that.
            string errorMessage = string.Empty;
            // The file name uses the lower-cased profile name, so the existence check below looks
            // for that form of the name.
            string filenameWithExt = txtProfile.Text.ToLower() + ".txt";
            string path = string.Format("{0}\\Config\\LDAP\\{1}", HeatApplicationFolder.Value(), filenameWithExt);

            //Validate screen inputs
            if (string.IsNullOrEmpty(txtLDAPPassword.Password.Trim()))
            {
                // The checks run from the password up to the profile name, and each one prepends
                // its message. The dialog therefore lists the profile message first, and focus
                // ends on the last failing check run. For example, an empty server and profile
                // give the profile error above the server error, with focus in the profile box.
                errorMessage = HeatResource.GetValue("LDAP_LOGIN_PASSWORD_ERR") + "\n";
                //selecting the control
                txtLDAPPassword.Focus();
            }
            if (string.IsNullOrEmpty(txtLDAPUserName.Text.Trim()))
            {
                errorMessage = HeatResource.GetValue("LDAP_LOGIN_USERNAME_ERR") + "\n" + errorMessage;
                txtLDAPUserName.Focus();
            }
            if (string.IsNullOrEmpty(txtDomain.Text.Trim()))
            {
                errorMessage = HeatResource.GetValue("LDAP_LOGIN_DOMAIN_ERR") + "\n" + errorMessage;
                txtDomain.Focus();
            }
            if (string.IsNullOrEmpty(txtServer.Text.Trim()))
            {
                errorMessage = HeatResource.GetValue("LDAP_LOGIN_SERVER_ERR") + "\n" + errorMessage;
                txtServer.Focus();
            }
            // The profile-name checks form one chain, so they add at most one message: a blank
            // name, then a name with a space, then a name already saved.
            if (string.IsNullOrEmpty(txtProfile.Text.Trim()))
            {
                errorMessage = HeatResource.GetValue("LDAP_LOGIN_PROFILE_ERR") + "\n" + errorMessage;
                txtProfile.Focus();
            }
            else if (txtProfile.Text.Contains(" "))
            {
                errorMessage = HeatResource.GetValue("LDAP_LOGIN_PROFILE_EMPTY") + "\n" + errorMessage;
                txtProfile.Focus();
            }
            else if (System.IO.File.Exists(path) && txtProfile.IsEnabled)
            {
                // An existing file counts as a clash only while the name box is editable, that is,
                // for a new profile; in edit or draft mode the name is locked and its own file may
                // exist.
                errorMessage = HeatResource.GetValue("LDAP_LOGIN_PROFILE_EXISTS_ERR") + "\n" + errorMessage;
                txtProfile.Focus();
            }

            return errorMessage;
        }

        /// <summary>
        /// Method to validate the current page controls,
        /// write the profile and jump to the next screen
        /// </summary>
        private void ValidateAndWrite()
        {
            try
            {
                string errorMessage = ValidateForm();

                //If no validations are failed, write the profile and navigate to next screen
                if (string.IsNullOrEmpty(errorMessage))
                {
                    // ValidateConnection shows its own error dialog, so a false result ends the
                    // attempt with the form still open and nothing written.
                    if (ValidateConnection())
                    {
                        ////Update data to Settings class
                        Settings.LDAPSettingName = txtProfile.Text.Trim();
                        // Text values are trimmed before they are stored, while the password is
                        // kept exactly as typed.
                        Settings.LDAPServer = txtServer.Text.Trim();
                        Settings.LDAPDomain = txtDomain.Text.Trim();
                        Settings.LDAPUserName = txtLDAPUserName.Text.Trim();
                        Settings.LDAPPassword = txtLDAPPassword.Password;



                        //Update the root node of the profile
                        root.settingName = Settings.LDAPSettingName;
                        root.server = Settings.LDAPServer;
                        root.baseDn = Settings.LDAPDomain;
                        root.userName = Settings.LDAPUserName;
                        // Only the stored copy of the password is encrypted; Settings keeps the
                        // plain value.
                        root.password = HEATCryptography.EncryptData(Settings.LDAPPassword);
                        // In Add mode the profile is marked as a draft; in edit mode the loaded
                        // isDraft value is kept.
                        if (Settings.AddEditMode == "Add")
                        {
                            root.isDraft = true;
                        }
                        // Only a profile still at page zero moves to page 1, so a profile that has
                        // reached a later page keeps that page number.
                        if (pageNo == 0)
                        {
                            root.pageNo = "1";
                        }

                        //Write the LDAP profile
                        FileHelper fileHelper = new FileHelper();
                        // The profile is written before the next screen opens, so the file already
                        // holds these values when RootNodeSelection is created.
                        fileHelper.writeConfig(root);

                        // The wait cursor covers the creation of the next window; the finally
                        // block below clears it.
                        Mouse.OverrideCursor = Cursors.Wait;
                        btnNext.IsEnabled = false;
                        btnCancel.IsEnabled = false;
                        RootNodeSelection rootScreen = new RootNodeSelection();
                        rootScreen.Show();
                        btnNext.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        // Close raises Window_Closing, and since ShowProfilePage is false at this
                        // point, the window closes without the exit prompt.
                        Close();
                    }
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    CDBox.Show(errorMessage,
                                              HeatResource.GetValue("HEAT_WARNING"),
                                              CustomDialogue.CDMessageBoxButtons.OK,
                                              CustomDialogue.CDMessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // Failures here are only logged: the user sees no dialog and the window stays
                // open.
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
            finally
            {
                // Also clears the wait cursor that ValidateConnection leaves set after a
                // successful check.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Event to handle Actions after clicking Next button
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cleared before validation, so the close that follows a successful check does
                // not ask for confirmation.
                ShowProfilePage = false;
                ValidateAndWrite();
                // The window is still open only when a check failed, so closing it asks again.
                ShowProfilePage = true;
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Event to handle Actions after clicking Cancel button
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Go back to the Profiles screen
                ShowProfilePage = false;
                // ShowProfilePage is cleared first because this handler opens Profiles itself;
                // otherwise the closing prompt would ask again and could open a second Profiles
                // window.
                Profiles profileScreen = new Profiles();
                profileScreen.Show();
                this.Close();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Event to handle Actions after clicking Test Connection button
        /// </summary>
        private void btnTestConnection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same form checks as Next run first, so a test is tried only with every field
                // filled and a profile name that passes the name checks.
                string errorMessage = ValidateForm();
                if (string.IsNullOrEmpty(errorMessage))
                {
                    // TestConnection either returns true or throws, so reaching the success
                    // message means the bind succeeded. This test does not run the directory query
                    // that ValidateConnection adds for Next.
                    TestConnection();
                    CDBox.Show(HeatResource.GetValue("LDAP_TST_CON_SUCCESS"),
                              HeatResource.GetValue("HEAT_MESSAGE"),
                              CustomDialogue.CDMessageBoxButtons.OK,
                              CustomDialogue.CDMessageBoxIcon.Information);
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    CDBox.Show(errorMessage,
                                              HeatResource.GetValue("HEAT_WARNING"),
                                              CustomDialogue.CDMessageBoxButtons.OK,
                                              CustomDialogue.CDMessageBoxIcon.Warning);
                }
            }
            catch (Exception)
            {
                // Any exception from the try block, from the bind or elsewhere, ends here with a
                // general failure message and is not logged.
                CDBox.Show(HeatResource.GetValue("LDAP_TST_CON_FAILURE"),
                                           HeatResource.GetValue("HEAT_ERROR"),
                                           CustomDialogue.CDMessageBoxButtons.OK,
                                           CustomDialogue.CDMessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Prompts the user when applcation is abruptly closed
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Reached for a title-bar close and for any close while the flag is still true. Yes
            // returns to Profiles; No keeps this window open.
            if (ShowProfilePage)
            {
                CustomDialogue.CDMessageBoxResult result = CDBox.Show(HeatResource.GetValue("HEAT_EXIT_CONFIRMATION"),
                                              HeatResource.GetValue("HEAT_CONFIRMATION"),
                                              CustomDialogue.CDMessageBoxButtons.YesNo,
                                              CustomDialogue.CDMessageBoxIcon.Question);
                if ((result == CustomDialogue.CDMessageBoxResult.Yes))
                {
                    Profiles profileScreen = new Profiles();
                    profileScreen.Show();
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                e.Cancel = false;
            }
        }

        #region ContextHelp
        /// <summary>
        /// Applying context help information based on the controls focused
        /// </summary>
        private void Control_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                Point textBoxPosition = new Point();
                string name = string.Empty;
                Point mainPosition = main.PointToScreen(new Point(0, 0));

                Point basePosition = mainPosition;
                basePosition = mainPosition;

                // Only combo boxes, text boxes and password boxes supply a position and a name;
                // any other sender leaves the position at zero and the name empty.
                if (sender is ComboBox)
                {
                    textBoxPosition = ((ComboBox)sender).PointToScreen(new Point(0, 0));
                    name = ((ComboBox)sender).Name;
                }
                else if (sender is TextBox)
                {
                    textBoxPosition = ((TextBox)sender).PointToScreen(new Point(0, 0));
                    name = ((TextBox)sender).Name;
                }
                else if (sender is PasswordBox)
                {
                    textBoxPosition = ((PasswordBox)sender).PointToScreen(new Point(0, 0));
                    name = ((PasswordBox)sender).Name;
                }

                // The help panel's top is set to the focused control's screen position relative to
                // the top of main, less 5. For example, a control 120 units below main gives a top
                // of 115.
                Canvas.SetTop(grdContextHelp, textBoxPosition.Y - basePosition.Y - 5);

                // Resource keys are the control name plus a suffix, upper-cased; for txtServer the
                // field-name key is TXTSERVER_FIELDNAME.
                ucContextHelp.FieldName = HeatResource.GetValue((name + "_FieldName").ToUpper());
                ucContextHelp.HelpMessage = HeatResource.GetValue((name + "_HelpMessage").ToUpper());
                ucContextHelp.ExampleMessage = HeatResource.GetValue((name + "_ExampleMessage").ToUpper());
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }
        #endregion ContextHelp

        /// <summary>
        /// Focus the form on load
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The profile box is disabled when editing or resuming a draft, so focus then starts
            // in the server box.
            if (txtProfile.IsEnabled)
            {
                txtProfile.Focus();
            }
            else
            {
                txtServer.Focus();
            }
        }

        #endregion Event Handlers

        #region Helper Methods

        /// <summary>
        /// Method to Validate hostname connection
        /// </summary>
        /// <returns>true/false</returns>
        private bool ValidateConnection()
        {
            try
            {
                // Cleared at once; btnNext_Click sets it again when the window stays open.
                ShowProfilePage = false;
                // The wait cursor stays set after success; the caller's finally block clears it.
                Mouse.OverrideCursor = Cursors.Wait;
                // The first check is a bind through LdapConnection; a failed bind throws and lands
                // in the catch below.
                bool value = TestConnection();
                string ldapString = "LDAP://" + txtServer.Text.Trim() + "/" + txtDomain.Text.Trim();
                using (DirectoryEntry ldapConnection = new DirectoryEntry(ldapString, txtLDAPUserName.Text, txtLDAPPassword.Password, AuthenticationTypes.Secure))
                using (DirectorySearcher ds = new DirectorySearcher(ldapConnection))
                {
                    // Creating a DirectoryEntry does not contact the server, so a search for any
                    // object forces the bind and makes an unreachable server or a wrong base DN
                    // throw; the result collection is disposed at once.
                    ds.Filter = "(objectClass=*)";
                    ds.FindAll().Dispose();
                }
                return true;
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                // An exception with this particular HResult is shown as a connection failure and
                // logged. Any other exception is reported as an invalid domain and not logged.
                // Both cases return false.
                if (ex.HResult == -2146233088)
                {
                    CDBox.Show(HeatResource.GetValue("LDAP_CON_FAILURE"),
                                              HeatResource.GetValue("HEAT_ERROR"),
                                              CustomDialogue.CDMessageBoxButtons.OK,
                                              CustomDialogue.CDMessageBoxIcon.Error);
                    LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                    return false;
                }
                else
                {
                    CDBox.Show(HeatResource.GetValue("LDAP_LOGIN_DOMAIN_INVALID_ERR"),
                                             HeatResource.GetValue("HEAT_ERROR"),
                                             CustomDialogue.CDMessageBoxButtons.OK,
                                             CustomDialogue.CDMessageBoxIcon.Error);
                    return false;
                }
            }
        }

        /// <summary>
        /// Helper method to test the connection
        /// </summary>
        /// <returns>true</returns>
        private bool TestConnection()
        {
            //Connects to the LDAP Server with the given credentials
            using (LdapConnection lc = new LdapConnection(txtServer.Text))
            {
                // The connection is made to the untrimmed server text, with the typed user name
                // and password as network credentials.
                NetworkCredential nc = new NetworkCredential(txtLDAPUserName.Text, txtLDAPPassword.Password);
                lc.Credential = nc;
                // Bind throws when the server cannot be reached or the credentials are rejected,
                // so the return below is reached only after a successful bind.
                lc.Bind();
            }
            return true;
        }

        #endregion Helper Methods
    }
}
