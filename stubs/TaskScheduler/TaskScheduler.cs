// Stand-in for the Task Scheduler COM interop types (the Windows Task Scheduler service): the
// members the program calls, with the type library's enum values. Folders and tasks are kept in
// this process's memory; nothing is ever run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace TaskScheduler
{
    public enum _TASK_RUNLEVEL { TASK_RUNLEVEL_HIGHEST = 1 }
    public enum _TASK_LOGON_TYPE { TASK_LOGON_S4U = 2, TASK_LOGON_SERVICE_ACCOUNT = 5 }
    public enum _TASK_CREATION { TASK_CREATE_OR_UPDATE = 6 }
    public enum _TASK_INSTANCES_POLICY { TASK_INSTANCES_PARALLEL = 0 }
    public enum _TASK_TRIGGER_TYPE2 { TASK_TRIGGER_DAILY = 2 }
    public enum _TASK_ACTION_TYPE { TASK_ACTION_EXEC = 0 }

    public interface IRegistrationInfo { string Author { get; set; } string Description { get; set; } string Date { get; set; } }

    public interface ITaskSettings
    {
        int Priority { get; set; }
        bool Enabled { get; set; }
        bool Hidden { get; set; }
        string ExecutionTimeLimit { get; set; }
        bool RunOnlyIfNetworkAvailable { get; set; }
        _TASK_INSTANCES_POLICY MultipleInstances { get; set; }
    }

    public interface IPrincipal { _TASK_RUNLEVEL RunLevel { get; set; } _TASK_LOGON_TYPE LogonType { get; set; } string UserId { get; set; } }

    public interface ITrigger { string Id { get; set; } string StartBoundary { get; set; } }
    public interface IDailyTrigger : ITrigger { }
    public interface ITriggerCollection { ITrigger Create(_TASK_TRIGGER_TYPE2 Type); }

    public interface IAction { string Id { get; set; } }
    public interface IExecAction : IAction { string Path { get; set; } string Arguments { get; set; } }
    public interface IActionCollection { IAction Create(_TASK_ACTION_TYPE Type); }

    public interface ITaskDefinition
    {
        IRegistrationInfo RegistrationInfo { get; }
        ITaskSettings Settings { get; }
        IPrincipal Principal { get; }
        ITriggerCollection Triggers { get; }
        IActionCollection Actions { get; }
    }

    public interface IRegisteredTask { string Name { get; } DateTime NextRunTime { get; } }
    public interface IRegisteredTaskCollection : IEnumerable { }

    public interface ITaskFolder
    {
        ITaskFolder CreateFolder(string subFolderName, object sddl);
        IRegisteredTask RegisterTaskDefinition(string Path, ITaskDefinition pDefinition, int flags, object UserId, object password, _TASK_LOGON_TYPE LogonType, object sddl);
        IRegisteredTaskCollection GetTasks(int flags);
        void DeleteTask(string Name, int flags);
    }

    public class TaskScheduler
    {
        /// <summary>
        /// Folders and their tasks live in this static dictionary, so every TaskScheduler in the
        /// process shares them and they vanish at exit, unlike the real service, which stores them.
        /// </summary>
        static readonly Dictionary<string, Folder> folders = new Dictionary<string, Folder>(StringComparer.OrdinalIgnoreCase) { { @"\", new Folder(@"\") } };

        /// <summary>
        /// Does nothing here, so GetFolder works without a prior Connect, which the real service
        /// requires.
        /// </summary>
        public void Connect([Optional] object serverName, [Optional] object user, [Optional] object domain, [Optional] object password)
        {
        }

        public ITaskFolder GetFolder(string Path)
        {
            lock (folders)
            {
                Folder folder;
                if (!folders.TryGetValue(Path.TrimEnd('\\').Length == 0 ? @"\" : Path.TrimEnd('\\'), out folder))
                    throw new FileNotFoundException("The system cannot find the file specified.", Path);
                return folder;
            }
        }

        public ITaskDefinition NewTask(uint flags)
        {
            return new Definition();
        }

        class Folder : ITaskFolder
        {
            readonly string path;
            readonly Dictionary<string, RegisteredTask> tasks = new Dictionary<string, RegisteredTask>(StringComparer.OrdinalIgnoreCase);

            public Folder(string path) { this.path = path; }

            /// <summary>
            /// An existing folder is returned here, whereas the real service refuses to create a
            /// folder that already exists.
            /// </summary>
            public ITaskFolder CreateFolder(string subFolderName, object sddl)
            {
                lock (folders)
                {
                    string child = path.TrimEnd('\\') + @"\" + subFolderName;
                    if (!folders.ContainsKey(child))
                        folders.Add(child, new Folder(child));
                    return folders[child];
                }
            }

            /// <summary>
            /// Every registration replaces any task of that name whatever the flags, and the
            /// account and security arguments are ignored; the stored definition is the caller's
            /// own object, so later changes to it show through.
            /// </summary>
            public IRegisteredTask RegisterTaskDefinition(string Path, ITaskDefinition pDefinition, int flags, object UserId, object password, _TASK_LOGON_TYPE LogonType, object sddl)
            {
                lock (tasks)
                {
                    tasks[Path] = new RegisteredTask(Path, (Definition)pDefinition);
                    return tasks[Path];
                }
            }

            public IRegisteredTaskCollection GetTasks(int flags)
            {
                // Flags are ignored, so hidden tasks are listed too, whereas the real call leaves
                // them out unless asked.
                lock (tasks)
                    return new TaskCollection(new List<IRegisteredTask>(tasks.Values));
            }

            public void DeleteTask(string Name, int flags)
            {
                lock (tasks)
                {
                    if (!tasks.Remove(Name))
                        throw new FileNotFoundException("The system cannot find the file specified.", Name);
                }
            }
        }

        class TaskCollection : IRegisteredTaskCollection
        {
            readonly List<IRegisteredTask> items;
            public TaskCollection(List<IRegisteredTask> items) { this.items = items; }
            public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        }

        class RegisteredTask : IRegisteredTask
        {
            readonly Definition definition;

            public RegisteredTask(string name, Definition definition)
            {
                Name = name;
                this.definition = definition;
            }

            public string Name { get; private set; }

            /// <summary>
            /// The first daily start after now; the OLE Automation zero date when the task has no
            /// trigger.
            /// </summary>
            public DateTime NextRunTime
            {
                get
                {
                    if (definition.TriggerList.Count == 0)
                        return new DateTime(1899, 12, 30);
                    DateTime next = DateTime.Parse(definition.TriggerList[0].StartBoundary);
                    while (next <= DateTime.Now)
                        next = next.AddDays(1);
                    return next;
                }
            }
        }

        class Definition : ITaskDefinition, ITriggerCollection, IActionCollection
        {
            public readonly List<ITrigger> TriggerList = new List<ITrigger>();
            readonly List<IAction> actionList = new List<IAction>();

            public IRegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
            public ITaskSettings Settings { get; } = new TaskSettings();
            public IPrincipal Principal { get; } = new Principal();
            public ITriggerCollection Triggers { get { return this; } }
            public IActionCollection Actions { get { return this; } }

            /// <summary>
            /// Type is ignored: every trigger made here is daily, just as every action below is an
            /// exec action.
            /// </summary>
            public ITrigger Create(_TASK_TRIGGER_TYPE2 Type)
            {
                var trigger = new DailyTrigger();
                TriggerList.Add(trigger);
                return trigger;
            }

            public IAction Create(_TASK_ACTION_TYPE Type)
            {
                var action = new ExecAction();
                actionList.Add(action);
                return action;
            }
        }

        class RegistrationInfo : IRegistrationInfo { public string Author { get; set; } public string Description { get; set; } public string Date { get; set; } }

        class TaskSettings : ITaskSettings
        {
            public int Priority { get; set; }
            public bool Enabled { get; set; }
            public bool Hidden { get; set; }
            public string ExecutionTimeLimit { get; set; }
            public bool RunOnlyIfNetworkAvailable { get; set; }
            public _TASK_INSTANCES_POLICY MultipleInstances { get; set; }
        }

        class Principal : IPrincipal { public _TASK_RUNLEVEL RunLevel { get; set; } public _TASK_LOGON_TYPE LogonType { get; set; } public string UserId { get; set; } }

        class DailyTrigger : IDailyTrigger { public string Id { get; set; } public string StartBoundary { get; set; } }

        class ExecAction : IExecAction { public string Id { get; set; } public string Path { get; set; } public string Arguments { get; set; } }
    }
}
