/*
 * Checks that HEATTaskScheduler creates, replaces and deletes a Task Scheduler task named after a
 * profile plus "_Task". The task is looked up again after each step.
 */
using System;
using System.Linq;
using TaskScheduler;
using WelneLia.Helpers;
using Xunit;

namespace WelneLia.Tests
{
    public class SchedulerTests
    {
        static IRegisteredTask[] Tasks(string profile)
        {
            // Only tasks named for this profile count, so other tasks on the machine do not affect
            // the result.
            return new HEATTaskScheduler().GetListofTasks().Cast<IRegisteredTask>().Where(t => t.Name == profile + "_Task").ToArray();
        }

        [Fact]
        public void AScheduleIsCreatedReplacedAndDeleted()
        {
            string profile = "Daily" + Guid.NewGuid().ToString("N");
            // If the start time is three days ago at 21:30, the next run is expected at 21:30
            // within the coming day: at 10:00 now, that is today at 21:30.
            DateTime past = DateTime.Today.AddDays(-3).AddHours(21).AddMinutes(30);
            DateTime future = DateTime.Today.AddDays(2).AddHours(9);

            Assert.True(new HEATTaskScheduler().CreateTask(profile, past));
            DateTime next = Assert.Single(Tasks(profile)).NextRunTime;
            Assert.Equal(new TimeSpan(21, 30, 0), next.TimeOfDay);
            Assert.InRange(next, DateTime.Now, DateTime.Now.AddDays(1));

            // Creating the task again for the same profile replaces it, so Single still finds one
            // task and its next run is the new start time.
            Assert.True(new HEATTaskScheduler().CreateTask(profile, future));
            Assert.Equal(future, Assert.Single(Tasks(profile)).NextRunTime);

            new HEATTaskScheduler().DeleteTask(profile);
            Assert.Empty(Tasks(profile));
        }
    }
}
