/*
 * Implements a dialog that creates or edits one named remote connection entry (FTP, SFTP, HTTPS or
 * network share) in the listener settings read and written through ConfigData. The type combo's
 * selected value carries two meanings: it is the default port for that type and the key compared
 * against app settings to pick the type. BindData switches the window into edit mode by disabling
 * the name box, and AddMangeFTP and the Loaded handler read that flag. Both saving and testing run
 * ValidateManageFTP first and act only when it returns an empty string. Selection changes and
 * BindData share the same layout switch, which hides the port and path rows for network shares.
 */
using WelneLia.Helpers;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;


namespace WelneLia
{
    /// <summary>
    /// Interaction logic for ManageFTP.xaml
    /// </summary>
    public partial class ManageFTP : Window
    {
        /// <summary>
        /// Dialog helper shared by validation warnings, test results and the duplicate-name
        /// warning.
        /// </summary>
        CustomDialogue CDBox = new CustomDialogue();
        /// <summary>
        /// Settings store; every load and save goes through getConfig and SetConfig on this one
        /// instance.
        /// </summary>
        ConfigData ConfigStngs = new ConfigData();
        public ManageFTP()
        {
            InitializeComponent();
            BindFTPConnTypes();
        }

        #region Form Data
        /// <summary>
        /// Fills the connection type combo so that each item's Value is the configured default port
        /// for FTP, SFTP and HTTPS, and is empty for a UNC path. Because the Value doubles as the
        /// type key, the empty Value is what later code tests for "network share". The placeholder
        /// item uses its own text as its Value, so it is non-empty and passes the port checks like
        /// a real type.
        /// </summary>
        private void BindFTPConnTypes()
        {
            List<KeyValuePair> kp = new List<KeyValuePair>();
            kp.Add(new KeyValuePair() { Text = HeatResource.GetValue("HEAT_SELECT"), Value = HeatResource.GetValue("HEAT_SELECT") });
            kp.Add(new KeyValuePair() { Text = HeatResource.GetValue("HEAT_FTP"), Value = ConfigurationManager.AppSettings["RFLDefaultFTPPortNo"].ToString() });
            kp.Add(new KeyValuePair() { Text = HeatResource.GetValue("HEAT_SFTP"), Value = ConfigurationManager.AppSettings["RFLDefaultSFTPPortNo"].ToString() });
            kp.Add(new KeyValuePair() { Text = HeatResource.GetValue("HEAT_HTTPS"), Value = ConfigurationManager.AppSettings["RFLDefaultHTTPSPortNo"].ToString() });
            kp.Add(new KeyValuePair() { Text = HeatResource.GetValue("HEAT_UNC_PATH"), Value = string.Empty});


            cmbConnType.ItemsSource = kp;

            cmbConnType.DisplayMemberPath = "Text";
            cmbConnType.SelectedValuePath = "Value";
            // Index 1 is the FTP item, so a new entry starts as FTP with its default port copied
            // in by the selection handler.
            if (cmbConnType.Items.Count > 0)
                cmbConnType.SelectedIndex = 1;


            
        }
        /// <summary>
        /// Loads the entry whose Name matches FtpName exactly and shows it for editing. Single
        /// throws if there are zero or several matches, and the catch only logs, leaving the form
        /// partly filled.
        /// </summary>
        public void BindData(string FtpName)
        {
            try
            {
                RemoteFileListnerSetting rmtFileListnerSetting;
                rmtFileListnerSetting = ConfigStngs.getConfig();
                FTPList ftpMangeData = rmtFileListnerSetting.FTP.Where(x => x.Name == FtpName).Single();
                txtFTPName.Text = ftpMangeData.Name;
                // The disabled name box is the edit-mode flag: AddMangeFTP updates instead of
                // adding, and the Loaded handler focuses the type combo instead.
                txtFTPName.IsEnabled = false;
                txtFTPServer.Text = ftpMangeData.Server;
                txtUsername.Text = ftpMangeData.Username;
                txtDirectoryPath.Text= ftpMangeData.UploadDirectory;
                // Stored passwords are encrypted, so the plain text is restored here and
                // re-encrypted on save.
                txtPassword.Password = HEATCryptography.DecryptData( ftpMangeData.Password);
                // Setting SelectedValue raises the selection handler, which overwrites the port
                // box with the type's default port. The stored port is assigned on the next line
                // so that it wins; swapping these two lines would show the default port instead.
                cmbConnType.SelectedValue = ftpMangeData.ConnType;
                txtPort.Text = ftpMangeData.Port;
                // Repeats the selection handler's layout switch: an empty type means a network
                // share, so the port and path rows collapse to zero height.
                if (string.IsNullOrWhiteSpace(ftpMangeData.ConnType.ToString()))
                {
                    lblportMan.Visibility = Visibility.Collapsed;
                    txtDirectoryPath.IsEnabled = false;
                    rowPort.Height = new GridLength(0, GridUnitType.Pixel);
                    rowPath.Height = new GridLength(0, GridUnitType.Pixel);
                    lblFTPServer.Text = HeatResource.GetValue("MGN_NTWRK_SERVER");
                }
                else
                {
                    lblportMan.Visibility = Visibility.Visible;
                    txtDirectoryPath.IsEnabled = true;
                    rowPort.Height = new GridLength(45, GridUnitType.Pixel);
                    rowPath.Height = new GridLength(45, GridUnitType.Pixel);
                    lblFTPServer.Text = HeatResource.GetValue("MGN_FTP_SERVER");
                }
                
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }



        /// <summary>
        /// Builds one warning text for every failing field, or returns an empty string when all
        /// fields pass. The checks run bottom-up and each new message is prepended, so the final
        /// text reads top-down: type, name, server, port, username, password. Each failure also
        /// calls Focus, and the last call wins, so focus ends on the highest failing field. For
        /// example, with an empty name and an empty password, the name message comes first and the
        /// name box keeps focus.
        /// </summary>
        private string ValidateManageFTP()
        {
            string errorMessage = string.Empty;
            int num;
            // Trim makes a password of only spaces count as missing.
            if (string.IsNullOrEmpty(txtPassword.Password.Trim()))
            {
                errorMessage = HeatResource.GetValue("HEAT_PASSWORD_ERR") + "\n";
                txtPassword.Focus();
            }

            if (string.IsNullOrEmpty(txtUsername.Text.Trim()))
            {
                errorMessage = HeatResource.GetValue("HEAT_USERNAME_ERR") + "\n" + errorMessage;
                txtUsername.Focus();
            }



            // A port is checked only for types with a non-empty Value: it must be given and parse
            // as an int. A network share has no port row.
            if (string.IsNullOrEmpty(txtPort.Text.Trim()) && !string.IsNullOrWhiteSpace(cmbConnType.SelectedValue.ToString()))
            {
                errorMessage = HeatResource.GetValue("MGN_FTP_PORT_ERR") + "\n" + errorMessage;
                txtPort.Focus();
            }
            else if (!string.IsNullOrWhiteSpace(Convert.ToString(cmbConnType.SelectedValue)) && !int.TryParse(txtPort.Text.Trim(), out num))
            {
                // Reached only when the port text is present, so this catches non-numeric input
                // such as "21a". Network shares skip both port checks.
                errorMessage = HeatResource.GetValue("MGN_FTP_PORT_NUM_ERR") + "\n" + errorMessage;
                txtPort.Focus();
            }


            if (string.IsNullOrEmpty(txtFTPServer.Text.Trim()))
            {
                errorMessage = HeatResource.GetValue("MGN_FTP_SERVER_ERR") + "\n" + errorMessage;
                txtFTPServer.Focus();
            }
            else if (Convert.ToString( cmbConnType.SelectedValue)== ConfigurationManager.AppSettings["RFLDefaultFTPPortNo"].ToString() && !Regex.IsMatch(txtFTPServer.Text.Trim(), @"^(ftp)://([\w+?\.\w+])+([a-zA-Z0-9\~\!\@\#\$\%\^\&\*\(\)_\-\=\+\\\/\?\.\:\;\'\,]*)?$", RegexOptions.IgnoreCase))
            {
                errorMessage = HeatResource.GetValue("MGN_FTP_SERVER_VAL_ERR") + "\n" + errorMessage;
                txtFTPServer.Focus();
            }

            if (string.IsNullOrEmpty(txtFTPName.Text.Trim()))
            {
                errorMessage = HeatResource.GetValue("MGN_FTP_NAME_ERR") + "\n" + errorMessage;
                txtFTPName.Focus();
            }
            else if (!(Regex.IsMatch(txtFTPName.Text.Trim(), @"^[a-zA-Z0-9_ -]+$")))
            {
                errorMessage = HeatResource.GetValue("MGN_FTP_NAME_VAL_ERR") + "\n" + errorMessage;
                txtFTPName.Focus();
            }



            // Compares the displayed text rather than the value to detect that the placeholder
            // item is still selected.
            if (cmbConnType.Text == Convert.ToString(HeatResource.GetValue("HEAT_SELECT")))
            {
                errorMessage = HeatResource.GetValue("MGN_FTP_TYPE") + "\n" + errorMessage;
                cmbConnType.Focus();
            }


            return errorMessage;
        }
        #endregion
        #region Test Connection
        /// <summary>
        /// Validates the form and then calls the FileConnector check that matches the selected
        /// type. A non-blank value that is not the FTP or SFTP default port falls through to HTTPS.
        /// The result's second element equal to "Success" decides which dialog appears.
        /// </summary>
        private void TestConnection()
        {
            try
            {
                string errorMessage = ValidateManageFTP();
                if (string.IsNullOrEmpty(errorMessage))
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    FileConnector fConnector = new FileConnector();
                    fConnector.FTPUrl = txtFTPServer.Text.Trim();
                    fConnector.userName = txtUsername.Text.Trim();
                    fConnector.password = txtPassword.Password.Trim();
                    // A blank port leaves PortNo unset and clears the upload directory, which fits
                    // network shares whose rows are hidden.
                    if (!string.IsNullOrWhiteSpace(txtPort.Text))
                    {
                        fConnector.PortNo = Convert.ToInt32(txtPort.Text.Trim());
                        fConnector.UploadDirectory = txtDirectoryPath.Text.Trim();
                    }
                    else
                        fConnector.UploadDirectory = string.Empty;
                    string[] connCheck = new string[2];

                    // The protocol is chosen from the combo value, not the port box, so a custom
                    // port still keeps its type.
                    if (cmbConnType.SelectedValue.ToString() == ConfigurationManager.AppSettings["RFLDefaultFTPPortNo"].ToString())
                    {
                        connCheck = fConnector.CheckFTPConnection();
                    }
                    else if (cmbConnType.SelectedValue.ToString() == ConfigurationManager.AppSettings["RFLDefaultSFTPPortNo"].ToString())
                    {
                        connCheck = fConnector.CheckSFTPConnection();
                    }
                    else if (string.IsNullOrWhiteSpace(cmbConnType.SelectedValue.ToString()))
                    {
                        connCheck = fConnector.checkNetworkShareConnection();
                    }
                    else
                    {
                        connCheck = fConnector.CheckHTTPSConnection();
                    }

                    // Clears the wait cursor before the modal result dialog. The catch and finally
                    // blocks also clear it, so an exception from a check cannot leave it stuck.
                    Mouse.OverrideCursor = null;
                    if (connCheck[1] == "Success")
                    {
                        CDBox.Show(HeatResource.GetValue("HEAT_SUCCESS_CON"),
                                   HeatResource.GetValue("HEAT_MESSAGE"), CustomDialogue.CDMessageBoxButtons.OK,
                                   CustomDialogue.CDMessageBoxIcon.Information);
                    }
                    else
                    {
                        CDBox.Show(HeatResource.GetValue("HEAT_FAILED_CON"),
                                   HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK,
                                   CustomDialogue.CDMessageBoxIcon.Error);
                    }
                }
                else
                {
                    CDBox.Show(errorMessage,
                                  HeatResource.GetValue("HEAT_WARNING"), CustomDialogue.CDMessageBoxButtons.OK,
                                  CustomDialogue.CDMessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                CDBox.Show(HeatResource.GetValue("HEAT_FAILED_CON"),
                                                      HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK,
                                                      CustomDialogue.CDMessageBoxIcon.Error);
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion
        #region Add/Edit Manage FTP
        /// <summary>
        /// Saves the form to settings and closes the window when it succeeds. In edit mode it
        /// updates every entry whose name matches exactly. Otherwise it adds a new entry unless the
        /// name already exists, ignoring letter case. Exceptions are only logged, and the window
        /// stays open.
        /// </summary>
        private void AddMangeFTP()
        {
            string errorMessage;
            try
            {
                errorMessage = ValidateManageFTP();
                if (string.IsNullOrEmpty(errorMessage))
                {
                    // The password is encrypted once and used by both the update and add paths.
                    string encodedPassword = HEATCryptography.EncryptData(txtPassword.Password.Trim());

                    RemoteFileListnerSetting rmtFileListnerSetting;
                    rmtFileListnerSetting = ConfigStngs.getConfig();
                    //if UPDATE
                    if (txtFTPName.IsEnabled == false)
                    {
                        // ToList lets ForEach assign to each match. If no entry matches, nothing
                        // changes but the settings are still saved and the window closes.
                        rmtFileListnerSetting.FTP.Where(x => x.Name == txtFTPName.Text.Trim()).ToList().ForEach(x =>
                        {
                            x.Port = txtPort.Text.Trim();
                            x.UploadDirectory = txtDirectoryPath.Text.Trim();
                            x.ConnType = cmbConnType.SelectedValue.ToString();
                            x.Password = encodedPassword;
                            x.Server = txtFTPServer.Text.Trim();
                            x.Username = txtUsername.Text.Trim();
                            
                            });
                        ConfigStngs.SetConfig(rmtFileListnerSetting);
                        Close();
                    }
                    else
                    {
                        // The duplicate test lowercases both sides, so "Main" is rejected when
                        // "main" exists. The update path above matches names case-sensitively.
                        if ((rmtFileListnerSetting.FTP != null) && (rmtFileListnerSetting.FTP.Where(x => x.Name.ToLower() == txtFTPName.Text.Trim().ToLower()).Count() >= 1))
                        {
                            CDBox.Show(HeatResource.GetValue("MGN_FTP_NAME_EXISTS_ERR"),
                                                HeatResource.GetValue("HEAT_WARNING"), CustomDialogue.CDMessageBoxButtons.OK,
                                                CustomDialogue.CDMessageBoxIcon.Warning);
                            txtFTPName.Focus();
                        }
                        else
                        {
                            // A settings file without any entries yields a null list, so one is
                            // created before adding.
                            if (rmtFileListnerSetting.FTP == null)
                                rmtFileListnerSetting.FTP = new List<FTPList>();
                            FTPList ftpMang = new FTPList();
                            ftpMang.Name = txtFTPName.Text.Trim();
                            ftpMang.Password = encodedPassword;
                            ftpMang.Server = txtFTPServer.Text.Trim();
                            ftpMang.Username = txtUsername.Text.Trim();
                            ftpMang.Port = txtPort.Text.Trim();
                            ftpMang.UploadDirectory = txtDirectoryPath.Text.Trim();
                            ftpMang.ConnType = cmbConnType.SelectedValue.ToString();
                            rmtFileListnerSetting.FTP.Add(ftpMang);
                            ConfigStngs.SetConfig(rmtFileListnerSetting);
                            Close();
                        }
                    }
                }
                else
                {
                    CDBox.Show(errorMessage,
                                  HeatResource.GetValue("HEAT_WARNING"), CustomDialogue.CDMessageBoxButtons.OK,
                                  CustomDialogue.CDMessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }
        #endregion
        #region Events
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        /// <summary>
        /// Copies the chosen type's default port into the port box, replacing whatever the user
        /// typed, except for the placeholder and network-share items. It then toggles the layout:
        /// an empty value hides the port and path rows, disables the directory box and relabels the
        /// server field.
        /// </summary>
        private void cmbConnType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Convert.ToString(cmbConnType.SelectedValue) != HeatResource.GetValue("HEAT_SELECT") && Convert.ToString(cmbConnType.SelectedValue) != "")
                txtPort.Text = Convert.ToString(cmbConnType.SelectedValue);

            if (string.IsNullOrWhiteSpace(cmbConnType.SelectedValue.ToString()))
            {
                lblportMan.Visibility = Visibility.Collapsed;
                txtDirectoryPath.IsEnabled = false;
                rowPort.Height = new GridLength(0, GridUnitType.Pixel);
                rowPath.Height = new GridLength(0, GridUnitType.Pixel);
                lblFTPServer.Text = HeatResource.GetValue("MGN_NTWRK_SERVER");
            }
            else
            {
                lblportMan.Visibility = Visibility.Visible;
                txtDirectoryPath.IsEnabled = true;
                rowPort.Height = new GridLength(45, GridUnitType.Pixel);
                rowPath.Height = new GridLength(45, GridUnitType.Pixel);
                lblFTPServer.Text = HeatResource.GetValue("MGN_FTP_SERVER");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            TestConnection();
        }



        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            AddMangeFTP();
        }

        /// <summary>
        /// Moves the shared context help panel beside the focused control and loads its help text.
        /// The panel's top is the control's screen Y minus the window root's screen Y, minus 5. For
        /// example, a root at Y 100 and a control at Y 260 give a top of 155. A sender that is not
        /// one of the three handled types leaves the point at (0,0) and the name empty.
        /// </summary>
        private void Control_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                Point point = new Point();
                string controlName=string.Empty;
                Point RelativePoint = main.PointToScreen(new Point(0.0,0.0));
                Point AbsolutePoint = RelativePoint;
                AbsolutePoint = RelativePoint ;
                if (sender is ComboBox)
                {
                    point = ((ComboBox)sender).PointToScreen(new Point(0.0, 0.0));
                    controlName = ((ComboBox)sender).Name;
                }
              else if (sender is TextBox)
                {
                    point = ((TextBox)sender).PointToScreen(new Point(0.0, 0.0));
                    controlName = ((TextBox)sender).Name;
                }
                else if (sender is PasswordBox)
                {
                    point = ((PasswordBox)sender).PointToScreen(new Point(0.0, 0.0));
                    controlName = ((PasswordBox)sender).Name;
                }
                Canvas.SetTop(grdContextHelp, point.Y - AbsolutePoint.Y - 5);

                // Help keys are the control name plus a suffix, uppercased, such as
                // "TXTFTPSERVER_FIELDNAME". For a network share the server field uses the
                // "_NTWRK_" keys, because it holds a share path instead of a server address.
                if (string.IsNullOrWhiteSpace(cmbConnType.SelectedValue.ToString()) && controlName == "txtFTPServer")
                {
                    ucContextHelp.FieldName = HeatResource.GetValue((controlName + "_NTWRK_FieldName").ToUpper()); ;
                    ucContextHelp.HelpMessage = HeatResource.GetValue((controlName + "_NTWRK_HelpMessage").ToUpper());
                    ucContextHelp.ExampleMessage = HeatResource.GetValue((controlName + "_NTWRK_ExampleMessage").ToUpper());
                }
                else
                {
                    ucContextHelp.FieldName = HeatResource.GetValue((controlName + "_FieldName").ToUpper()); ;
                    ucContextHelp.HelpMessage = HeatResource.GetValue((controlName + "_HelpMessage").ToUpper());
                    ucContextHelp.ExampleMessage = HeatResource.GetValue((controlName + "_ExampleMessage").ToUpper());
                }
            }
            catch(Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }



        /// <summary>
        /// In edit mode the name box is disabled and cannot take focus, so the type combo receives
        /// focus instead.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (txtFTPName.IsEnabled)
            txtFTPName.Focus();
            else
                cmbConnType.Focus();
        }
    }
}
