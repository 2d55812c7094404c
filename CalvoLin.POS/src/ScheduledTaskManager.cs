/*
 * Registers a Windows Task Scheduler task that starts the running executable every ten minutes
 * around the clock under the current user; a task with the same name is deleted first, so calling
 * this again replaces it rather than adding a second.
 */
namespace CalvoLin.POS
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Security.Principal;
    using Microsoft.Win32.TaskScheduler;

    public class ScheduledTaskManager
    {
        public static void CreateScheduledTask()
        {
            using (var taskService = new TaskService())
            {
                string taskName = "Online Ordering POS Integration";

                if (taskService.RootFolder.Tasks.Any(t => t.Name == taskName))
                {
                    taskService.RootFolder.DeleteTask(taskName);
                }

                string userId = WindowsIdentity.GetCurrent().Name;

                TaskDefinition td = taskService.NewTask();
                td.Principal.UserId = userId;
                // InteractiveToken runs the action only while this user is logged on, inside their
                // session, and no password is stored.
                td.Principal.LogonType = TaskLogonType.InteractiveToken;

                td.RegistrationInfo.Description = "Ensures that the POS integration app is running.";

                var trigger = new DailyTrigger { DaysInterval = 1 };
                // A 24-hour repetition at 10-minute steps on a daily trigger covers the whole day:
                // 24 × 60 / 10 = 144 launches per day.
                trigger.Repetition.Duration = TimeSpan.FromHours(24);
                trigger.Repetition.Interval = TimeSpan.FromMinutes(10);
                td.Triggers.Add(trigger);

                // Uses the path of the process that calls this method, so the task starts
                // whichever executable registered it.
                td.Actions.Add(new ExecAction(Process.GetCurrentProcess().MainModule.FileName));

                taskService.RootFolder.RegisterTaskDefinition(taskName, td);
            }
        }
    }
}
