/*
 * Lists saved LDAP profiles and lets the user add, edit, delete, run or schedule them. BindGrid
 * reads each .txt config in the application's Config/LDAP folder and builds a DataTable row for
 * every profile that has a setting name. A row is marked Active when a task named "<name>_Task"
 * exists in the Task Scheduler folder named by the SchedulerFolder app setting. BindGrid runs when
 * the window is created, after a delete and whenever the schedule popup closes. Handlers that open
 * another window first set isLDAPRed, so Window_Closing lets the window close without asking to
 * quit the application.
 */
using WelneLia.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TaskScheduler;

namespace WelneLia
{
    /// <summary>
    /// Interaction logic for Profiles.xaml
    /// </summary>
    public partial class Profiles : Window
    {
        /// <summary>
        /// One dialog instance serves every confirmation and result message in this window.
        /// </summary>
        CustomDialogue CDBox = new CustomDialogue();
        /// <summary>
        /// Used only by the delete handler to remove a profile's scheduled task.
        /// </summary>
        HEATTaskScheduler HTSch = new HEATTaskScheduler();
        /// <summary>
        /// Set to true just before this window closes itself to open another window. It stays false
        /// for the Exit button or the title-bar close, and then Window_Closing asks whether to quit
        /// the whole application.
        /// </summary>
        bool isLDAPRed;

        public Profiles()
        {
            InitializeComponent();
            // Any failure inside BindGrid is logged, so the window still opens, possibly with an
            // empty grid.
            BindGrid();
        }

        /// <summary>
        /// Add New LDAP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddNewProfile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // LdapLogin is given "Add" mode and blank static Settings, so it does not start
                // with values left over from an earlier Edit.
                Settings.AddEditMode = "Add";
                Settings.LDAPSettingName = string.Empty;
                Settings.LDAPServer = string.Empty;
                Settings.LDAPDomain = string.Empty;
                Settings.LDAPUserName = string.Empty;
                Settings.LDAPPassword = string.Empty;
                Settings.LDAPRootNode = string.Empty;
                LdapLogin ldp = new LdapLogin();
                ldp.Show();
                // The flag must be set before Close, because Close raises Window_Closing, which
                // reads it.
                isLDAPRed = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Exit the Application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // isLDAPRed is still false here, so Window_Closing asks for confirmation, and Yes
            // shuts down the whole application.
            this.Close();
        }

        public void BindGrid()
        {
            try
            {
                string CD = HeatApplicationFolder.Value();
                string LDAP_Folder_Path = System.IO.Path.Combine(CD, "Config/LDAP");
                // Creating the folder on first use keeps GetFiles from throwing when the folder
                // does not exist yet.
                if (!System.IO.Directory.Exists(LDAP_Folder_Path))
                {
                    System.IO.Directory.CreateDirectory(LDAP_Folder_Path);
                }
                string folderPath = string.Format(@"{0}Config/LDAP", HeatApplicationFolder.Value());
                // Only .txt files are read, and only bare file names are passed to getConfig, in
                // the same "<name>.txt" form that btnEdit_Click builds.
                string[] array = System.IO.Directory
                     .GetFiles(folderPath, "*.txt")
                     .Select(path => System.IO.Path.GetFileName(path))
                     .ToArray();

                FileHelper fileHelper = new FileHelper();
                List<Rootobject> rootdata = new List<Rootobject>();

                foreach (string fileName in array)
                {
                    Rootobject robj = fileHelper.getConfig(fileName);
                    // Configs for which getConfig returns null are skipped silently.
                    if (robj != null)
                    {
                        rootdata.Add(robj);
                    }
                }

                DataTable dtProfile = new DataTable();
                dtProfile.Clear();
                dtProfile.Columns.Add("Name", typeof(string));
                dtProfile.Columns.Add("Server", typeof(string));
                dtProfile.Columns.Add("Start Node", typeof(string));
                dtProfile.Columns.Add("Job Name", typeof(string));
                dtProfile.Columns.Add("Scheduled Time", typeof(string));
                dtProfile.Columns.Add("Last Successful Run", typeof(string));
                dtProfile.Columns.Add("Last Run Status", typeof(string));
                dtProfile.Columns.Add("Status", typeof(string));
                dtProfile.Columns.Add("IsScheduled", typeof(bool));
                dtProfile.Columns.Add("IsDraft", typeof(bool));

                // The task list is fetched once for all profiles. It is null when the scheduler
                // folder cannot be read, and then every row stays unscheduled.
                IRegisteredTaskCollection iRegTaskCollect = GetListofTasks();

                foreach (Rootobject rInfo in rootdata)
                {
                    if (!string.IsNullOrEmpty(rInfo.settingName))
                    {
                        DataRow dRow = dtProfile.NewRow();
                        dRow["Name"] = rInfo.settingName;
                        dRow["Server"] = rInfo.server;
                        dRow["Start Node"] = rInfo.startNode;
                        dRow["IsDraft"] = rInfo.isDraft;
                        // Status starts as Draft or Ready. The task match below overrides it with
                        // Active.
                        if (rInfo.isDraft)
                        {
                            dRow["Status"] = "Draft";
                        }
                        else
                        {
                            dRow["Status"] = "Ready";
                        }
                        dRow["Last Run Status"] = rInfo.lastRunStatus;
                        if (!string.IsNullOrWhiteSpace(rInfo.lastRunDateTime))
                        {
                            // Blank values leave the cell empty. A value DateTime.Parse cannot
                            // read throws FormatException, which the outer catch logs, and then no
                            // profile is bound at all. The parsed DateTime is stored as text
                            // because the column's type is string.
                            dRow["Last Successful Run"] = DateTime.Parse(rInfo.lastRunDateTime);
                        }

                        dRow["IsScheduled"] = false;
                        // This is the OLE Automation zero date. A task whose NextRunTime equals it
                        // keeps an empty Scheduled Time but is still marked scheduled.
                        DateTime dateTime = new DateTime(1899, 12, 30);
                        if (null != iRegTaskCollect)
                        {
                            foreach (IRegisteredTask sInfo in iRegTaskCollect)
                            {
                                // The match is exact and case-sensitive. For example, profile
                                // "Sales" matches only the task "Sales_Task".
                                if (sInfo.Name == rInfo.settingName + "_Task")
                                {
                                    dRow["Job Name"] = sInfo.Name;
                                    if (DateTime.Compare(sInfo.NextRunTime, dateTime) != 0)
                                    {
                                        dRow["Scheduled Time"] = sInfo.NextRunTime;
                                    }
                                    dRow["IsScheduled"] = true;
                                    dRow["Status"] = "Active";
                                }
                            }
                        }
                        // Profiles with an empty setting name never reach this point, so they get
                        // no row.
                        dtProfile.Rows.Add(dRow);
                    }
                }
                // Both branches bind the view, so an empty table still clears the rows left from a
                // previous bind. Only the visibility of the empty-grid message differs.
                if (dtProfile.Rows.Count > 0)
                {
                    grdProfile.ItemsSource = dtProfile.DefaultView;
                    lblEmtyGrdMsg.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lblEmtyGrdMsg.Visibility = Visibility.Visible;
                    grdProfile.ItemsSource = dtProfile.DefaultView;
                }

            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Connects to the local Task Scheduler and returns the tasks in the
        /// "\&lt;SchedulerFolder&gt;" folder; with flags 0, hidden tasks are left out. A missing
        /// app setting concatenates as empty and gives the root folder "\". Connect sits outside
        /// the try, so a connection failure reaches the caller's catch instead of returning null.
        /// </summary>
        public TaskScheduler.IRegisteredTaskCollection GetListofTasks()
        {
            var taskService = new TaskScheduler.TaskScheduler();
            taskService.Connect();
            try
            {
                var taskFolder = taskService.GetFolder(@"\" + System.Configuration.ConfigurationManager.AppSettings["SchedulerFolder"]);
                var Registered_Tasks = taskFolder.GetTasks(0);
                return Registered_Tasks;
            }
            catch (Exception)
            {
                // A failed folder lookup, for example a missing folder, returns null, and BindGrid
                // treats that as no tasks.
                return null;
            }
        }

        /// <summary>
        /// Update LDAP Settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's CommandParameter carries the profile name, and the config file is
                // "<name>.txt".
                var editBtn = ((Button)sender).CommandParameter;
                string CPName = Convert.ToString(editBtn);
                string configFile = CPName + ".txt";
                FileHelper fileHelper = new FileHelper();
                // If getConfig returns null, the next line throws. The exception is logged and no
                // edit window opens.
                Rootobject rootdata = fileHelper.getConfig(configFile);

                Settings.AddEditMode = "Edit";
                Settings.LDAPSettingName = rootdata.settingName;
                Settings.LDAPServer = rootdata.server;
                Settings.LDAPDomain = rootdata.baseDn;
                Settings.LDAPUserName = rootdata.userName;
                // The password is stored encrypted and is decrypted before LdapLogin receives it.
                Settings.LDAPPassword = HEATCryptography.DecryptData(rootdata.password);
                Settings.LDAPRootNode = rootdata.startNode;
                LdapLogin ldp = new LdapLogin();
                ldp.Show();
                isLDAPRed = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Delete selected LDAP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is deleted unless the user answers Yes.
                var msgDel = CDBox.Show(HeatResource.GetValue("LDAP_PROFILE_DEL_MSG"), HeatResource.GetValue("HEAT_CONFIRMATION"), CustomDialogue.CDMessageBoxButtons.YesNo, CustomDialogue.CDMessageBoxIcon.Question);
                if (msgDel == CustomDialogue.CDMessageBoxResult.Yes)
                {
                    var delBtn = ((Button)sender).CommandParameter;
                    string CPDelName = Convert.ToString(delBtn);
                    string fileName = string.Format("{0}\\Config\\LDAP\\{1}.txt", HeatApplicationFolder.Value(), CPDelName);
                    if (System.IO.File.Exists(fileName))
                    {
                        System.IO.File.Delete(fileName);
                        // The grid is rebuilt only when a config file was actually removed.
                        BindGrid();
                    }
                    string TaskName = CPDelName;
                    // Task deletion runs even when no config file existed, so a task can be
                    // removed for a profile that is not on disk.
                    HTSch.DeleteTask(TaskName);
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Run LDAP Export Now
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRunNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var runNBtn = ((Button)sender).CommandParameter;
                string CPSName = Convert.ToString(runNBtn);
                // The export runs synchronously on the UI thread, so a wait cursor is shown. The
                // finally block restores the cursor if ExportToCSV throws.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                ExportLDAP ldapData = new ExportLDAP();
                int result = ldapData.ExportToCSV(CPSName);
                System.Windows.Input.Mouse.OverrideCursor = null;
                // 1 means success, 2 means success with no records, and any other value is
                // reported as a failure.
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
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Schedule Now
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnScheduleNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var runNBtn = ((Button)sender).CommandParameter;
                string CPSName = Convert.ToString(runNBtn);
                PopupJob popupJob = new PopupJob(CPSName);
                // The handler is attached before ShowDialog, so the grid refreshes whenever the
                // popup closes, whatever the user did in it.
                popupJob.Closed += new EventHandler(Profile_Refresh);
                popupJob.ShowDialog();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Update Schedule
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdateSchedule_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var runNBtn = ((Button)sender).CommandParameter;
                string CPSName = Convert.ToString(runNBtn);
                // Opens the same popup as Schedule Now, and the grid refreshes the same way when
                // it closes.
                PopupJob popupJob = new PopupJob(CPSName);
                popupJob.Closed += new EventHandler(Profile_Refresh);
                popupJob.ShowDialog();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Refreshing the Grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Profile_Refresh(object sender, EventArgs e)
        {
            // Rebuilds the whole grid from disk and the scheduler rather than updating a single
            // row.
            BindGrid();
        }

        /// <summary>
        /// Navigating to Manage Connection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDirMonitor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ManageConnections manageConnections = new ManageConnections();
                manageConnections.Show();
                // Marks the close as navigation so Window_Closing does not ask to quit.
                isLDAPRed = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // When the close is not navigation, Yes shuts down the whole application and No
                // cancels the close. If the dialog throws, the error is logged, e.Cancel stays
                // false and the window closes.
                if (!isLDAPRed)
                {
                    var msg = CDBox.Show(HeatResource.GetValue("HEAT_EXIT_CONFIRM"), HeatResource.GetValue("HEAT_CONFIRMATION"), CustomDialogue.CDMessageBoxButtons.YesNo, CustomDialogue.CDMessageBoxIcon.Question);
                    if (msg == CustomDialogue.CDMessageBoxResult.Yes)
                    {
                        e.Cancel = false;
                        System.Windows.Application.Current.Shutdown();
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
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        private void grdProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection is cleared as soon as it happens. The row buttons identify their profile
            // through CommandParameter, not through the selected row.
            grdProfile.UnselectAllCells();
        }
    }
}
