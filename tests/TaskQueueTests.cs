/*
 * Checks that a TaskQueue runs its tasks one after another, raises Starting and Finished as
 * expected and drops work on Abort, and that TaskQueueTable names queues without regard to case
 * and replaces an aborted queue. SleepTask logs its start and end around a sleep so that the order
 * shows in a list.
 */
using System.Collections.Generic;
using System.Threading;
using TaskQueueDemo;
using Xunit;

namespace Tests
{
    public class TaskQueueTests
    {
        /// <summary>
        /// The log is locked because the queue runs tasks on its own thread while the test reads
        /// the list from another.
        /// </summary>
        private class SleepTask : Task
        {
            private readonly List<string> log;
            private readonly int milliseconds;

            public SleepTask(string name, List<string> log, int milliseconds) : base(name)
            {
                this.log = log;
                this.milliseconds = milliseconds;
            }

            protected override void PerformTask(object param)
            {
                lock (log) log.Add("start " + TaskName);
                Thread.Sleep(milliseconds);
                lock (log) log.Add("end " + TaskName);
                base.PerformTask(param);
            }
        }

        [Fact]
        public void RunsTasksOneAtATimeInOrderAndFinishesOnceAfterTheLast()
        {
            var log = new List<string>();
            var finished = new ManualResetEvent(false);
            var queue = new TaskQueue();
            queue.Finished += (s, e) => { lock (log) log.Add("finished"); finished.Set(); };

            // The first task sleeps longest, so tasks that overlapped would log "start 2" before
            // "end 1".
            queue.AddTask(new SleepTask("1", log, 100));
            queue.AddTask(new SleepTask("2", log, 10));
            queue.AddTask(new SleepTask("3", log, 10));

            Assert.True(finished.WaitOne(5000));
            // The extra pause lets any second Finished event or stray task show up in the log
            // before it is compared.
            Thread.Sleep(200);
            lock (log)
                Assert.Equal(new[] { "start 1", "end 1", "start 2", "end 2", "start 3", "end 3", "finished" }, log);
            Assert.False(queue.IsRunning);
        }

        [Fact]
        public void AStartCancelledOnceRunsTheQueuedTasksOnTheNextAdd()
        {
            var log = new List<string>();
            var finished = new ManualResetEvent(false);
            var queue = new TaskQueue();
            bool cancel = true;
            // Only the first start is cancelled: task 1 stays queued, and adding task 2 starts the
            // queue, which then runs both in order.
            queue.Starting += (s, e) => { e.Cancel = cancel; cancel = false; };
            queue.Finished += (s, e) => finished.Set();

            queue.AddTask(new SleepTask("1", log, 10));
            queue.AddTask(new SleepTask("2", log, 10));

            Assert.True(finished.WaitOne(5000));
            lock (log) Assert.Equal(new[] { "start 1", "end 1", "start 2", "end 2" }, log);
        }

        [Fact]
        public void AbortWhileTheTaskEndsWithinTheJoinDropsTheRestAndFinishesOnce()
        {
            var log = new List<string>();
            int finished = 0;
            var queue = new TaskQueue();
            queue.Finished += (s, e) => Interlocked.Increment(ref finished);
            // Abort comes while task 1 is still asleep; task 1 is expected to finish within the
            // abort, task 2 never to start, and Finished to fire exactly once.
            queue.AddTask(new SleepTask("1", log, 200));
            queue.AddTask(new SleepTask("2", log, 200));

            queue.Abort();
            // 800 ms is long enough for both 200 ms tasks, so an undropped task 2 would appear in
            // the log.
            Thread.Sleep(800);

            Assert.False(queue.IsRunning);
            Assert.Equal(1, finished);
            lock (log) Assert.Equal(new[] { "start 1", "end 1" }, log);
        }

        [Fact]
        public void QueueNamesAreCaseInsensitive()
        {
            // TaskQueueTable.Instance is one table for the whole test run, shared with ThisAddIn.
            Assert.Same(TaskQueueTable.Instance.GetTaskQueue("Names"), TaskQueueTable.Instance.GetTaskQueue("NAMES"));
        }

        [Fact]
        public void AbortTaskQueueStopsALongTaskAndTheNextRequestGetsAFreshQueue()
        {
            var log = new List<string>();
            var queue = TaskQueueTable.Instance.GetTaskQueue("long");
            // The 30 second sleep must not finish: the abort is expected to end it at once, so
            // "end long" never appears, and to drop the queue so that the next request builds a
            // new one.
            queue.AddTask(new SleepTask("long", log, 30000));
            Assert.True(queue.IsRunning);

            TaskQueueTable.Instance.AbortTaskQueue("long");

            Assert.False(queue.IsRunning);
            lock (log) Assert.Equal(new[] { "start long" }, log);
            Assert.NotSame(queue, TaskQueueTable.Instance.GetTaskQueue("long"));
        }
    }
}
