/*
 * Shows the stored profiles and FTP connections in two grids and rebuilds both from the saved
 * config whenever something changes. BindData reads the config through ConfigData and refills two
 * DataTables that live as long as the window. It then binds their sorted default views to the
 * grids and sets the empty-list labels. Add and edit open a modal child window whose Closed event
 * triggers a rebind, while delete and activate edit the config object, save it with SetConfig and
 * rebind. A normal close asks for confirmation and then shuts the application down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using WelneLia.Helpers;
using System.Data;
using System.Configuration;
using System.ComponentModel;

namespace WelneLia
{
    /// <summary>
    /// Interaction logic for manageconnections.xaml
    /// </summary>
    public partial class ManageConnections : Window
    {
        CustomDialogue CDBox = new CustomDialogue();
        WelneLia.Helpers.ConfigData ConfigStngs = new WelneLia.Helpers.ConfigData();
        /// <summary>
        /// Both tables are kept across rebinds: their columns are added once on first fill, and
        /// their rows are cleared at the start of each BindData call.
        /// </summary>
        DataTable ProfileDt = new DataTable();
        DataTable FTPDt = new DataTable();
        /// <summary>
        /// Set to true only by btnADSync_Click just before it closes the window, so Window_Closing
        /// lets that close through without the confirmation or the shutdown.
        /// </summary>
        private bool isLDAPRed = false;
        public ManageConnections()
        {
            InitializeComponent();
            BindData();
        }
        private void BindData(bool popDis = true)
        {
            try
            {
                // Rows are cleared but columns are kept, so a rebind replaces the contents instead
                // of appending a second copy of every entry.
                if (ProfileDt.Rows.Count > 0)
                    ProfileDt.Rows.Clear();

                if (FTPDt.Rows.Count > 0)
                    FTPDt.Rows.Clear();

                // The config is read again on every call, so the grids show whatever was last
                // saved, including changes written by child windows.
                RemoteFileListnerSetting appConfigStngs = ConfigStngs.getConfig();
                if ((appConfigStngs.Profile != null && appConfigStngs.Profile.Count() > 0) || (appConfigStngs.FTP != null && appConfigStngs.FTP.Count() > 0))
                {
                    if (appConfigStngs.Profile != null && appConfigStngs.Profile.Count() > 0)
                    {
                        var proDt = appConfigStngs.Profile;
                        // Columns exist only after the first non-empty fill, which is why this
                        // check stands in for "first time".
                        if (ProfileDt.Columns.Count < 1)
                        {
                            ProfileDt.Columns.Add("ProfileName", typeof(string));
                            ProfileDt.Columns.Add("FTP", typeof(string));
                            ProfileDt.Columns.Add("FolderPath", typeof(string));
                            ProfileDt.Columns.Add("FileTypes", typeof(string));
                            ProfileDt.Columns.Add("Status", typeof(string));
                            ProfileDt.Columns.Add("IsLDAP", typeof(bool));
                            ProfileDt.Columns.Add("IsActive", typeof(bool));
                        }
                        foreach (var profile in proDt)
                        {
                            DataRow DataRow = ProfileDt.NewRow();
                            DataRow[0] = profile.Name;
                            DataRow[1] = profile.FTP;
                            DataRow[2] = profile.FilePath;
                            DataRow[3] = profile.FileTypes;
                            // Status text depends only on IsActive: "0" gives the deactivated
                            // resource text and any other value gives the active text.
                            DataRow[4] = profile.IsActive == "0" ? HeatResource.GetValue("HEAT_DEACTIVE") : HeatResource.GetValue("HEAT_ACTIVE");
                            DataRow[5] = Convert.ToBoolean(profile.IsLDAP);
                            // IsActive goes through Int16 before bool, so "0" becomes false and
                            // "1" becomes true. A non-numeric string throws, and the catch below
                            // logs it.
                            DataRow[6] = Convert.ToBoolean(Convert.ToInt16(profile.IsActive));
                            ProfileDt.Rows.Add(DataRow);
                        }
                        // The grid binds to the sorted view, not the table, so rows appear ordered
                        // by profile name whatever their order in the config.
                        ProfileDt.DefaultView.Sort = "ProfileName ASC";
                        dgvProfile.ItemsSource = ProfileDt.DefaultView;
                        lblEmtyProfGrdMsg.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        lblEmtyProfGrdMsg.Visibility = Visibility.Visible;
                    }

                    if (appConfigStngs.FTP != null && appConfigStngs.FTP.Count() > 0)
                    {
                        var proDt = appConfigStngs.FTP;
                        if (FTPDt.Columns.Count < 1)
                        {
                            // These columns are added without a type, so they default to string.
                            FTPDt.Columns.Add("FTPName");
                            FTPDt.Columns.Add("Server");
                            FTPDt.Columns.Add("UserName");
                            FTPDt.Columns.Add("ConnectionType");
                        }

                        foreach (var item in proDt)
                        {
                            DataRow DataRow = FTPDt.NewRow();
                            DataRow[0] = item.Name;
                            DataRow[1] = item.Server;
                            DataRow[2] = item.Username;
                            // The connection type label comes from comparing ConnType with the two
                            // port settings in appSettings. A match with the FTP setting gives the
                            // FTP label, and a match with the SFTP setting gives the SFTP label. A
                            // blank or whitespace value gives the UNC path label, and any other
                            // value gives HTTPS. A missing appSetting makes ToString throw, and
                            // the catch logs it.
                            DataRow[3] = item.ConnType == ConfigurationManager.AppSettings["RFLDefaultFTPPortNo"].ToString() ? HeatResource.GetValue("HEAT_FTP") : (item.ConnType == ConfigurationManager.AppSettings["RFLDefaultSFTPPortNo"].ToString() ? HeatResource.GetValue("HEAT_SFTP") : (string.IsNullOrWhiteSpace(item.ConnType) ? HeatResource.GetValue("HEAT_UNC_PATH") : HeatResource.GetValue("HEAT_HTTPS")));
                            FTPDt.Rows.Add(DataRow);
                        }
                        FTPDt.DefaultView.Sort = "FTPName ASC";
                        dgvFTP.ItemsSource = FTPDt.DefaultView;
                        lblEmtyFtpGrdMsg.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        lblEmtyFtpGrdMsg.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Both lists are empty here, so both empty-list labels are shown.
                    if (appConfigStngs.FTP == null || appConfigStngs.FTP.Count() < 1)
                        lblEmtyFtpGrdMsg.Visibility = Visibility.Visible;
                    if (appConfigStngs.Profile == null || appConfigStngs.Profile.Count() < 1)
                        lblEmtyProfGrdMsg.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception ex)
            {
                // Failures are only logged. The user sees no message, and the grids keep what they
                // were last bound to.
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }
        private void ShowManageFtp(string FTPName = null)
        {
            var addftpwin = new ManageFTP();
            // With a name, the child window loads that entry for editing before it is shown;
            // without one, it opens blank for adding.
            if (!string.IsNullOrEmpty(FTPName))
            {
                addftpwin.BindData(FTPName);
            }
            // The handler is attached before ShowDialog, so the rebind runs once the modal window
            // closes. The FTP and profile windows share this one handler.
            addftpwin.Closed += new System.EventHandler(this.ManageProfile_Closed);
            addftpwin.ShowDialog();
        }
        private void ShowManageProfile(string ProfileName = null)
        {
            var profilewin = new ManageProfile();
            if (!string.IsNullOrEmpty(ProfileName))
            {
                profilewin.BindData(ProfileName);
            }
            profilewin.Closed += new System.EventHandler(this.ManageProfile_Closed);
            profilewin.ShowDialog();
        }
        public void ProfileDelete(string ProfileName)
        {
            try
            {
                // Nothing is changed unless the user answers Yes.
                CustomDialogue.CDMessageBoxResult result = CDBox.Show(HeatResource.GetValue("MGN_CON_DELETE_PRO_CONF"), HeatResource.GetValue("HEAT_CONFIRMATION"),
                    CustomDialogue.CDMessageBoxButtons.YesNo, CustomDialogue.CDMessageBoxIcon.Question);
                if (result == CustomDialogue.CDMessageBoxResult.Yes)
                {
                    RemoteFileListnerSetting appConfigStgs = ConfigStngs.getConfig();
                    // RemoveAll drops every profile with this name, including duplicates, and the
                    // result is saved and then rebound.
                    appConfigStgs.Profile.RemoveAll(x => x.Name == ProfileName);
                    ConfigStngs.SetConfig(appConfigStgs);
                    BindData();
                }
            }
            catch (System.Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }
        public void DeleteFTPDetails(string FTPName)
        {
            try
            {
                CustomDialogue.CDMessageBoxResult result = CDBox.Show(HeatResource.GetValue("MGN_CON_DELETE_FTP_CONF"), HeatResource.GetValue("HEAT_CONFIRMATION"),
                    CustomDialogue.CDMessageBoxButtons.YesNo, CustomDialogue.CDMessageBoxIcon.Question);
                if (result == CustomDialogue.CDMessageBoxResult.Yes)
                {
                    RemoteFileListnerSetting appConfigStgs = ConfigStngs.getConfig();
                    // With no profile list, nothing can reference the FTP entry, so it is removed
                    // straight away.
                    if (appConfigStgs.Profile == null)
                    {
                        appConfigStgs.FTP.RemoveAll(x => x.Name == FTPName);
                        ConfigStngs.SetConfig(appConfigStgs);
                        BindData();
                    }
                    else
                    {
                        // The FTP entry counts as in use if any profile's FTP field equals its
                        // name. The query is deferred and runs at Count.
                        var proObj = appConfigStgs.Profile.Where(x => x.FTP == FTPName);
                        if (proObj.Count() < 1)
                        {
                            appConfigStgs.FTP.RemoveAll(x => x.Name == FTPName);
                            ConfigStngs.SetConfig(appConfigStgs);
                            BindData();
                        }
                        else
                        {
                            // An FTP entry still in use is not removed. The user gets a warning,
                            // and the config is not saved.
                            CDBox.Show(HeatResource.GetValue("MGN_PRO_FTP_USE_ERR"), HeatResource.GetValue("HEAT_WARNING"),
                                CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Warning);
                            return;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }
        private void ManageProfile_Closed(object sender, System.EventArgs e)
        {
            // Called when a child window closes, so the grids pick up anything it saved.
            BindData(false);
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btnAddProfile_Click(object sender, RoutedEventArgs e)
        {
            ShowManageProfile();
        }
        private void btnAddFTP_Click(object sender, RoutedEventArgs e)
        {
            ShowManageFtp();
        }
        private void btnFTPEdit_Click(object sender, RoutedEventArgs e)
        {
            var FtpEditObj = (Button)sender;
            // The clicked button's CommandParameter, converted to a string, is used as the FTP
            // name. An empty result opens the window in add mode.
            ShowManageFtp(Convert.ToString(FtpEditObj.CommandParameter));
        }
        private void btnFTPDelete_Click(object sender, RoutedEventArgs e)
        {
            var FtpDeleteObj = (Button)sender;
            // The CommandParameter string is passed on as the FTP name to delete, and the
            // confirmation and in-use check happen there.
            DeleteFTPDetails(Convert.ToString(FtpDeleteObj.CommandParameter));
        }
        private void btnActiveDeact_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ProfileActiveDeactObj = (Button)sender;
                // The wait cursor is set before the config work, and the finally block clears it
                // even if that work throws.
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                RemoteFileListnerSetting appConfigStgs = ConfigStngs.getConfig();

                // Single throws when no profile or more than one profile has this name. The catch
                // then logs the error, and nothing is saved.
                var ProDts = appConfigStgs.Profile.Where(x => x.Name == Convert.ToString(ProfileActiveDeactObj.CommandParameter)).Single();

                // The new value comes from ProDts, read before the change: "1" becomes "0", and
                // any other value becomes "1". For example, a profile at "0" is saved as "1" and
                // shows the active status after the rebind.
                appConfigStgs.Profile.Where(x => x.Name == Convert.ToString(ProfileActiveDeactObj.CommandParameter)).ToList().ForEach(x => { x.IsActive = ProDts.IsActive == "1" ? "0" : "1"; });

                ConfigStngs.SetConfig(appConfigStgs);
                BindData();
            }
            catch (System.Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        private void btnProfileEdit_Click(object sender, RoutedEventArgs e)
        {
            var ProfileEditObj = (Button)sender;
            ShowManageProfile(Convert.ToString(ProfileEditObj.CommandParameter));
        }
        private void btnProfileDelete_Click(object sender, RoutedEventArgs e)
        {
            var ProfileDeleteObj = (Button)sender;
            // The CommandParameter string is used as the profile name to delete.
            ProfileDelete(Convert.ToString(ProfileDeleteObj.CommandParameter));
        }
        private void btnADSync_Click(object sender, RoutedEventArgs e)
        {
            // The Profiles window opens without blocking, and the flag is set before Close so the
            // closing handler lets this window go.
            var profilewin = new Profiles();
            profilewin.Show();
            isLDAPRed = true;
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // On an ordinary close, No cancels it and keeps the window open. Yes shuts down the
            // whole application, not just this window.
            if (!isLDAPRed)
            {
                CustomDialogue.CDMessageBoxResult result = CDBox.Show(HeatResource.GetValue("HEAT_EXIT_CONFIRM"), HeatResource.GetValue("HEAT_CONFIRMATION"),
                    CustomDialogue.CDMessageBoxButtons.YesNo, CustomDialogue.CDMessageBoxIcon.Question);
                if (result == CustomDialogue.CDMessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    e.Cancel = false;
                    System.Windows.Application.Current.Shutdown();
                }
            }
            else
            {
                // A close caused by opening the directory sync window goes ahead with no prompt,
                // and the application keeps running.
                e.Cancel = false;
            }
        }

        private void dgvProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selected cells are cleared on every selection change, so clicks on a row do not
            // leave it highlighted.
            dgvProfile.UnselectAllCells();
        }

        private void dgvFTP_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The same clearing as the profile grid, applied to the FTP grid.
            dgvFTP.UnselectAllCells();
        }
    }
}
