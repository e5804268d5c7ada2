/*
 * Registers a Kentico scheduled task, named by CodeName, whose assembly and class are those of the
 * running instance's type, unless a task with that code name already exists.
 * GetExistingScheduledTask looks for a global task first, then for one on the current site, and
 * Install creates and saves a new TaskInfo only when neither is found. Install sets IsInstalled
 * whether it created the task or found one. Any exception is written to the event log instead of
 * thrown, leaving IsInstalled unchanged.
 */
using VelbeTo.Core.Abstractions;

using CMS.Core;
using CMS.EventLog;
using CMS.Scheduler;
using CMS.SiteProvider;

using System;

namespace VelbeTo.Core.Models
{
    public class ToolkitScheduledTask : IExtensionInstallable, IExtenstionLoadable
    {
        private string _codeName;

        private string _displayName;

        /// <summary>
        /// Set when the object is constructed, so a task installed without an explicit start time
        /// gets its first run scheduled at that moment.
        /// </summary>
        private DateTime _defaultStartTime = DateTime.Now;

        private TaskInterval _defaultTaskInterval;

        private bool _installed = false;

        public string CodeName { get => _codeName; set => _codeName = value; }

        public string DisplayName { get => _displayName; set => _displayName = value; }

        public DateTime DefaultStartTime { get => _defaultStartTime; set => _defaultStartTime = value; }

        public TaskInterval DefaultTaskInterval { get => _defaultTaskInterval; set => _defaultTaskInterval = value; }

        public bool IsInstalled { get => _installed; set => _installed = value; }

        public ToolkitScheduledTask()
        {

        }

        /// <summary>
        /// Returns an existing scheduled task if the task is present on the Kentico installation, otherwise returns null.
        /// </summary>
        public TaskInfo GetExistingScheduledTask()
        {
            var existingTask = TaskInfoProvider.GetTaskInfo(this.CodeName, (string)null);
            if (existingTask != null)
            {
                return existingTask;
            }

            // Checked only when no global task matched the code name.
            existingTask = TaskInfoProvider.GetTaskInfo(this.CodeName, SiteContext.CurrentSiteID);

            return existingTask;
        }

        public void Install()
        {
            try
            {
                var existingTask = GetExistingScheduledTask();

                if (existingTask == null)
                {
                    // GetType() takes the runtime type, so a subclass instance registers the
                    // subclass, not this base class, as the task to run.
                    var taskInfo = new TaskInfo
                    {
                        TaskName = this.CodeName,
                        TaskAssemblyName = this.GetType().Assembly.GetName().Name,
                        TaskClass = this.GetType().FullName,
                        TaskEnabled = true,
                        TaskInterval = SchedulingHelper.EncodeInterval(this.DefaultTaskInterval),
                        TaskRunInSeparateThread = true,
                        TaskDisplayName = this.DisplayName,
                        TaskNextRunTime = this.DefaultStartTime,
                        TaskData = String.Empty
                    };

                    TaskInfoProvider.SetTaskInfo(taskInfo);
                }

                // Also reached when an existing task was found and nothing was saved.
                this.IsInstalled = true;
            }
            catch (Exception ex)
            {
                EventLogProvider.LogException(this.GetType().Name, "INSTALL", ex, SiteContext.CurrentSiteID, "Unable to install Kentico scheduler task", (LoggingPolicy)null);
            }
        }
    }
}
