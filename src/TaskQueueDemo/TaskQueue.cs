using System;
using System.Collections.Generic;

namespace TaskQueueDemo
{
    /// <summary>
    /// Runs its tasks one at a time in the order they were added. Each task's Finished event starts
    /// the next one.
    /// </summary>
    public class TaskQueue
    {
        Queue<Task> queue = new Queue<Task>();
        private Task currentTask;

        public class CancelEventArgs : EventArgs
        {
            private bool cancel;

            public CancelEventArgs()
            {
                cancel = false;
            }

            public CancelEventArgs(bool cancel)
            {
                this.cancel = cancel;
            }

            public bool Cancel
            {
                get { return cancel; }
                set { cancel = value; }
            }
        }

        public delegate void TaskStartingEeventHandler(Task task, ref object param);
        public event TaskStartingEeventHandler TaskStarting;
        public event EventHandler Finished;
        public event EventHandler<CancelEventArgs> Starting;

        public void AddTask(Task task)
        {
            if (task == null)
                return;

            lock (queue)
            {
                queue.Enqueue(task);

                // Work starts here only when the queue is idle; otherwise the running task's Finished
                // handler picks up the new task. If a Starting handler cancels, the task stays queued
                // and the next AddTask starts it.
                if (currentTask == null)
                {
                    var e = new CancelEventArgs();
                    if (Starting != null)
                    {
                        Starting(this, e);
                    }

                    if (!e.Cancel)
                        ProcessNext();
                }
            }
        }

        /// <summary>
        /// Runs on the finished task's worker thread. Finished is raised only once the queue is
        /// empty.
        /// </summary>
        private void task_Finished(object sender, EventArgs e)
        {
            ProcessNext();
            if (currentTask == null)
                if (Finished != null)
                    Finished(this, new EventArgs());
        }

        protected void ProcessNext()
        {
            
            lock (queue)
            {
                if (queue.Count <= 0)
                {
                    currentTask = null;
                    return;
                }
                currentTask = queue.Dequeue();
                // A TaskStarting handler may set param, which is then passed to the task's Start.
                object param = null;
                if (TaskStarting != null)
                    TaskStarting(currentTask, ref param);
                // Subscribed before Start, so a task that finishes at once still advances the
                // queue.
                currentTask.Finished += new EventHandler(task_Finished);
                currentTask.Start(param);
            }
        }

        public bool IsRunning
        {
            get
            {
                return currentTask != null;
            }
        }

        public void Abort()
        {
            // Cleared first, so a task that finishes on its own within Abort starts no other.
            lock (queue)
            {
                queue.Clear();
            }
            Task task = currentTask;

            // task is null when the queue is idle; the resulting exception is swallowed
            // here.
            try
            {
                task.Abort();
            }
            catch (Exception)
            {
            }

            // With the queue cleared, this sets currentTask to null and raises Finished, unless the
            // task finished on its own and so has done both already.
            if (currentTask == task)
                task_Finished(task, new EventArgs());
        }
    }
}
