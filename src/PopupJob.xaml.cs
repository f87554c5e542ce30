/*
 * Dialog for scheduling one profile. When it opens, it looks up the profile's task and picks
 * create or update mode, and its buttons create or replace the daily task at the chosen time or
 * delete it. Access denied shows a message and keeps the window open; any other exception that
 * reaches a handler is logged and also keeps the window open.
 */
using System;
using System.Windows;
using WelneLia.Helpers;
using TaskScheduler;

namespace WelneLia
{
    /// <summary>
    /// Interaction logic for PopupJob.xaml
    /// </summary>
    public partial class PopupJob : Window
    {
        public string ProfileName;
        HEATTaskScheduler HTSch = new HEATTaskScheduler();
        CustomDialogue CDBox = new CustomDialogue();
        public PopupJob(string _profileName)
        {
            InitializeComponent();
            tpJob.Value = DateTime.Now;
            ProfileName = _profileName;
            btnJob.Content = "Create Schedule";
            btnDelete.Visibility = Visibility.Hidden;
            // Null means the folder could not be read, so the dialog stays in create mode.
            var Tasks = HTSch.GetListofTasks();
            if (Tasks != null)
            {
                foreach (IRegisteredTask item in Tasks)
                {
                    // The name must match the suffix that CreateTask adds, or an existing schedule
                    // is not recognised.
                    if (item.Name == ProfileName + "_Task")
                    {
                        btnJob.Content = "Update Schedule";
                        btnDelete.Visibility = Visibility.Visible;
                        // The picker shows the task's next run time, not the start boundary it was
                        // created with.
                        tpJob.Value = item.NextRunTime;
                    }
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HTSch.DeleteTask(ProfileName);
                this.Close();
            }
            catch (System.UnauthorizedAccessException)
            {
                CDBox.Show(HeatResource.GetValue("LDAP_MAPPING_ACCESS_INFO"), HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        private void btnJob_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // tpJob.Value is nullable, so an empty picker throws here, and that error is
                // logged without closing the window. Because CreateTask creates or updates, this
                // one call serves both button labels.
                HTSch.CreateTask(ProfileName, tpJob.Value.Value);
                this.Close();
            }
            catch (System.UnauthorizedAccessException)
            {
                CDBox.Show(HeatResource.GetValue("LDAP_MAPPING_ACCESS_INFO"), HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }
    }
}
