/*
 * Registers, lists and removes daily Windows Task Scheduler jobs that rerun the current executable
 * with a setting name as their argument, all kept in the folder named by the SchedulerFolder app
 * setting. CreateTask connects, then fills the shared objTaskDef through SetTaskDefinition,
 * SetTriggerInfo and SetActionInfo in that order, because the latter two add to the definition the
 * first creates. The helpers log their own errors and return, so a failure in one surfaces later
 * at registration, if at all. Task, trigger and action names are the setting name plus a fixed
 * suffix, and the lookups in DeleteTask and elsewhere depend on that naming.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Security.Principal;
using TaskScheduler;

namespace WelneLia.Helpers
{
    class HEATTaskScheduler
    {
        /// <summary>
        /// Shared by CreateTask and its helpers; each public method reconnects and replaces
        /// objScheduler before using it.
        /// </summary>
        TaskScheduler.TaskScheduler objScheduler;
        ITaskDefinition objTaskDef;
        IExecAction objAction;

        /// <summary>
        /// Kept as a field and overwritten by each CreateTask call before being returned.
        /// </summary>
        bool TaskResult;

        public bool CreateTask(string SettingName, DateTime TPJob)
        {
            try
            {
                objScheduler = new TaskScheduler.TaskScheduler();
                // Passing Missing.Value for every argument connects to the local machine as the
                // current user.
                objScheduler.Connect(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                SetTaskDefinition(SettingName);
                SetTriggerInfo(SettingName, TPJob);
                SetActionInfo(SettingName);

                // The root folder is fetched first so that the configured subfolder can be created
                // under it if it does not exist yet.
                ITaskFolder objTaskFolder = objScheduler.GetFolder(@"\");

                try
                {
                    objTaskFolder = objScheduler.GetFolder(@"\" + ConfigurationManager.AppSettings["SchedulerFolder"]);
                }
                catch (System.IO.FileNotFoundException)
                {
                    // A missing folder is created once here and then fetched again.
                    objTaskFolder.CreateFolder(ConfigurationManager.AppSettings["SchedulerFolder"], Missing.Value);
                    objTaskFolder = objScheduler.GetFolder(@"\" + ConfigurationManager.AppSettings["SchedulerFolder"]);
                }

                // These settings override the UserId set in SetTaskDefinition, so the task runs as
                // SYSTEM with the highest privileges.
                objTaskDef.Principal.RunLevel = _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;
                objTaskDef.Principal.LogonType = _TASK_LOGON_TYPE.TASK_LOGON_SERVICE_ACCOUNT;
                objTaskDef.Principal.UserId = @"SYSTEM";
                // The logon type given at registration must match the principal's, or SYSTEM is
                // registered as an S4U account.
                _TASK_LOGON_TYPE Type = _TASK_LOGON_TYPE.TASK_LOGON_SERVICE_ACCOUNT;
                // TASK_CREATE_OR_UPDATE replaces any existing task of the same name, so scheduling
                // a setting again moves its time instead of failing.
                objTaskFolder.RegisterTaskDefinition(SettingName + "_Task", objTaskDef, (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, null, null, Type, "");
                TaskResult = true;
            }
            catch (System.UnauthorizedAccessException)
            {
                // Access-denied errors are passed to the caller, which shows a message; any other
                // error is logged and reported as false.
                throw;
            }
            catch (Exception Ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), Ex);
                TaskResult = false;
            }
            return TaskResult;

        }

        private void SetTaskDefinition(string SettingName)
        {
            try
            {
                // NewTask(0) starts an empty definition that the trigger and action helpers add
                // to, so this step must run before them.
                objTaskDef = objScheduler.NewTask(0);
                objTaskDef.RegistrationInfo.Author = ConfigurationManager.AppSettings["SchedulerAuthor"];
                objTaskDef.RegistrationInfo.Description = SettingName + "_Task";
                // DateTime.Today has a midnight time, so this always ends in T00:00:00. The
                // separators are quoted, as in SetTriggerInfo, so the culture cannot change them.
                objTaskDef.RegistrationInfo.Date = DateTime.Today.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss");
                objTaskDef.Settings.Priority = 7;
                objTaskDef.Settings.Enabled = true;
                objTaskDef.Settings.Hidden = false;
                // This is an ISO 8601 duration, so each run is limited to ten minutes.
                objTaskDef.Settings.ExecutionTimeLimit = "PT10M";
                objTaskDef.Settings.RunOnlyIfNetworkAvailable = false;
                // If a run is still going when the next one starts, the two run side by side.
                objTaskDef.Settings.MultipleInstances = _TASK_INSTANCES_POLICY.TASK_INSTANCES_PARALLEL;
                objTaskDef.Principal.UserId = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            }
            catch (Exception Ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), Ex);
            }
        }

        private void SetTriggerInfo(string SettingName, DateTime TPJob)
        {
            try
            {
                // A daily trigger repeats every day at TPJob's time of day, starting from TPJob.
                IDailyTrigger objTrigger = (IDailyTrigger)objTaskDef.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY);
                objTrigger.Id = SettingName + "_Trigger";
                // No offset is appended, so the boundary is local time: a TPJob at 9:05:30 PM
                // gives a value ending in T21:05:30.
                objTrigger.StartBoundary = TPJob.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss");
            }
            catch (Exception Ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), Ex);
            }
        }

        private void SetActionInfo(string SettingName)
        {
            try
            {
                // The task starts this same program again with the setting name as its only
                // argument.
                objAction = (IExecAction)objTaskDef.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC);
                objAction.Id = SettingName + "_Action";
                objAction.Arguments = SettingName;

                var ArgumentsArray = Environment.GetCommandLineArgs();
                // Element 0 is the running executable; removing .vshost turns App.vshost.exe into
                // App.exe.
                string trimedPath = ArgumentsArray[0].Replace(".vshost", "");

                objAction.Path = trimedPath;
            }
            catch (Exception Ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), Ex);
            }
        }

        public void DeleteTask(string SettingName)
        {
            objScheduler = new TaskScheduler.TaskScheduler();
            objScheduler.Connect(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            // With a null name the lookup is skipped, so nothing is deleted.
            if (SettingName != null)
            {
                // If the scheduler folder is missing, there is nothing to delete and the error is
                // ignored; other errors reach the caller.
                try
                {
                    ITaskFolder objTaskFolder = objScheduler.GetFolder(@"\" + ConfigurationManager.AppSettings["SchedulerFolder"]);
                    var TaskColl = objTaskFolder.GetTasks(0);
                    foreach (IRegisteredTask item in TaskColl)
                    {
                        // Only the first task with a matching name is deleted; if no task matches,
                        // nothing changes.
                        if (item.Name == SettingName + "_Task")
                        {
                            objTaskFolder.DeleteTask(SettingName + "_Task", 0);
                            break;
                        }
                    }
                }
                catch (System.IO.FileNotFoundException)
                {
                }
            }
        }

        public IRegisteredTaskCollection GetListofTasks()
        {
            objScheduler = new TaskScheduler.TaskScheduler();
            objScheduler.Connect(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            // Only the folder lookup and enumeration are guarded. A failure there, such as a
            // missing folder, returns null, while a failed Connect above still throws.
            try
            {
                ITaskFolder objTaskFolder = objScheduler.GetFolder(@"\" + ConfigurationManager.AppSettings["SchedulerFolder"]);
                var TaskColl = objTaskFolder.GetTasks(0);
                return TaskColl;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
