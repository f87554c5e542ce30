/*
 * Collects a server URL, a user name, a password and a target application, checks the credentials
 * with a REST login call, and on success stores them and opens the next screen. ValidateLogin runs
 * the field checks and takes the tenant from the URL host. It then calls AccessHEATApi.LoginCheck
 * and writes the values to the shared Settings class and to an encrypted settings file before
 * opening the Profiles or ManageConnections window. The isLDAPRed flag links that success path to
 * Window_Closing: it must be set before Close, or closing this window shuts down the whole
 * application.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Input;
using WelneLia.Helpers;

namespace WelneLia
{
    /// <summary>
    /// For HEAT Login
    /// Validates User credentials using REST API
    /// </summary>
    public partial class HeatLogin : Window
    {
        #region Variables

        /// <summary>
        /// Set only after a successful login, just before Close; while it is false, any close of
        /// this window ends the application.
        /// </summary>
        private bool isLDAPRed;
        private CustomDialogue CDBox = new CustomDialogue();

        #endregion Variables

        #region Constructor

        public HeatLogin()
        {
            InitializeComponent();
            // Fills the application list and sets the first focus once the XAML controls exist.
            BindData();
        }

        #endregion Constructor

        #region Helper methods

        /// <summary>
        /// Method to bind Data to Applications combo box
        /// </summary>
        private void BindData()
        {
            // Index 0 is the placeholder that ValidateLogin rejects; indexes 1 and 2 are the two
            // applications, and their titles also decide which window opens after login.
            string[] items = new string[]
            {
                HeatResource.GetValue("HEAT_SELECT"),HeatResource.GetValue("HEAT_TITLE_RFL"),HeatResource.GetValue("HEAT_TITLE_ADSYNC")
            };

            cmbApplication.ItemsSource = items;
            // Index 2 preselects the ADSync entry, so a user who never touches the list goes on to
            // the Profiles screen.
            cmbApplication.SelectedIndex = 2;
            txtUrl.Focus();
        }

        /// <summary>
        /// Method to validate the login and enter the next page on success
        /// </summary>
        private void ValidateLogin()
        {
            try
            {
                string errorMessage = string.Empty;
                // The checks run from the application list back to the URL, and each one prepends
                // its message. The dialog therefore lists the URL message first and the
                // application message last, and focus ends on the last failing check run. For
                // example, an empty user name and password give the user-name error above the
                // password error, with focus in the user-name box.
                if (cmbApplication.Text == HeatResource.GetValue("HEAT_SELECT"))
                {
                    errorMessage = HeatResource.GetValue("LOGIN_SERVICE_ERR") + "\n";
                    cmbApplication.Focus();
                }
                if (string.IsNullOrEmpty(txtPassword.Password.Trim()))
                {
                    errorMessage = HeatResource.GetValue("HEAT_PASSWORD_ERR") + "\n" + errorMessage;
                    txtPassword.Focus();
                }
                if (string.IsNullOrEmpty(txtUserName.Text.Trim()))
                {
                    errorMessage = HeatResource.GetValue("HEAT_USERNAME_ERR") + "\n" + errorMessage;
                    txtUserName.Focus();
                }
                if (string.IsNullOrEmpty(txtUrl.Text.Trim()))
                {
                    errorMessage = HeatResource.GetValue("LOGIN_URL_ERR") + "\n" + errorMessage;
                    txtUrl.Focus();
                }

                if (string.IsNullOrEmpty(errorMessage))
                {
                    AccessHEATApi accessApi = new AccessHEATApi();

                    //Check if the URL is a valid url
                    string serverAddress = txtUrl.Text.Trim();
                    string tenant = "";
                    string[] properties = serverAddress.Split('/');
                    if (properties.Length >= 3)
                    {
                        //The host part of the URL is the tenant
                        string siteDomain = properties[2];
                        tenant = siteDomain;
                    }
                    // A missing host part and a string that Uri does not accept as well formed are
                    // both rejected before any network call is made.
                    if (string.IsNullOrEmpty(tenant) || !Uri.IsWellFormedUriString(serverAddress, UriKind.RelativeOrAbsolute))
                    {
                        CDBox.Show(HeatResource.GetValue("LOGIN_URL_INV_ERR"),
                                               HeatResource.GetValue("HEAT_WARNING"),
                                               CustomDialogue.CDMessageBoxButtons.OK,
                                               CustomDialogue.CDMessageBoxIcon.Warning);
                        txtUrl.Focus();
                    }
                    else
                    {
                        // LoginCheck runs synchronously on the UI thread, so the wait cursor and
                        // the disabled buttons are what show that a request is in progress.
                        Mouse.OverrideCursor = Cursors.Wait;
                        btnNext.IsEnabled = false;
                        btnCancel.IsEnabled = false;

                        //Api URL
                        string ApiURL = serverAddress + ConfigurationManager.AppSettings["HEATServiceExt"].ToString();

                        //Call to the method with the credentials input
                        bool validatedUser = accessApi.LoginCheck(ApiURL, txtUserName.Text, txtPassword.Password, tenant);
                        // The buttons come back as soon as the call returns, whatever its result;
                        // the exception path re-enables them separately.
                        btnNext.IsEnabled = true;
                        btnCancel.IsEnabled = true;
                        if (validatedUser)
                        {
                            //Update the same to the settings class
                            Settings.HeatUrl = ApiURL;
                            Settings.HeatUserName = txtUserName.Text;
                            Settings.HeatPassword = txtPassword.Password;
                            Settings.HeatTenantID = tenant;

                            //Saving to encrypted file
                            HEATCredentials credentials = new HEATCredentials();
                            // The stored record differs from Settings only in the password, which
                            // goes through HEATCryptography.EncryptData before ConfigData writes
                            // it.
                            credentials.HeatUrl = ApiURL;
                            credentials.HeatUserName = txtUserName.Text;
                            credentials.HeatPassword = HEATCryptography.EncryptData(txtPassword.Password);
                            credentials.HeatTenantID = tenant;
                            ConfigData configData = new ConfigData();
                            configData.SetServiceSetting(credentials);

                            //Redirect to Profiles screen and close current screen on Login success
                            //if ADSync goes to Profile page
                            if (cmbApplication.Text == Convert.ToString(HeatResource.GetValue("HEAT_TITLE_ADSYNC")))
                            {
                                Profiles profilesScreen = new Profiles();
                                profilesScreen.Show();
                            }//else goes to ManageConnection page
                            else
                            {
                                // The placeholder entry was rejected earlier, so this branch
                                // covers only the RFL title.
                                ManageConnections manageConnectionScreen = new ManageConnections();
                                manageConnectionScreen.Show();
                            }

                            // Must come before Close, because Close raises Window_Closing, which
                            // reads this flag to decide whether to shut the application down.
                            isLDAPRed = true;
                            Close();
                        }
                        else
                        {
                            // A rejected login leaves the window open for another attempt, with
                            // the user name focused.
                            Mouse.OverrideCursor = null;
                            CDBox.Show(HeatResource.GetValue("LOGIN_INVALID_ERR"),
                                                   HeatResource.GetValue("HEAT_ERROR"),
                                                   CustomDialogue.CDMessageBoxButtons.OK,
                                                   CustomDialogue.CDMessageBoxIcon.Error);
                            txtUserName.Focus();
                        }
                    }
                }
                else
                {
                    // All empty-field messages collected above are shown together in one warning.
                    Mouse.OverrideCursor = null;
                    CDBox.Show(errorMessage,
                                           HeatResource.GetValue("HEAT_WARNING"),
                                           CustomDialogue.CDMessageBoxButtons.OK,
                                           CustomDialogue.CDMessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // The window stays open with its buttons usable, and the failure is shown.
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                btnNext.IsEnabled = true;
                btnCancel.IsEnabled = true;
                Mouse.OverrideCursor = null;
                CDBox.Show(HeatResource.GetValue("LOGIN_INVALID_ERR"),
                                       HeatResource.GetValue("HEAT_ERROR"),
                                       CustomDialogue.CDMessageBoxButtons.OK,
                                       CustomDialogue.CDMessageBoxIcon.Error);
            }
            finally
            {
                // Resetting here covers every path, including the success path, which sets the
                // wait cursor and does not clear it before Close.
                Mouse.OverrideCursor = null;
            }
        }

        #endregion Helper methods

        #region Event Handlers

        /// <summary>
        /// Event to handle Login
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            ValidateLogin();
        }

        /// <summary>
        /// Event to handle Cancelling Login
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //Close this form
            Close();
        }

        /// <summary>
        /// Shut down the application if the window is closed without a successful login
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Both branches let the close go ahead. They differ only in whether the application is
            // shut down, which also happens when Cancel is pressed.
            if (isLDAPRed)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = false;
                Application.Current.Shutdown();
            }
        }

        #endregion Event Handlers
    }
}
