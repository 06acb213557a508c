using System;
using System.Threading;

namespace TaskQueueDemo
{
    /// <summary>
    /// Base for queued work. An override of PerformTask must end by calling base.PerformTask, which
    /// raises Finished; without that call the owning TaskQueue never moves on.
    /// </summary>
    public abstract class Task
    {
        public delegate void ProgressEventHandler(int percentFinished);
        public delegate void AddLogEventHandler(string text);

        protected Thread thread;
        private bool aborting;
        protected string taskName;
        public bool IsAborting
        {
            get { return aborting; }
            private set { aborting = value; }
        }

        public event ProgressEventHandler Progress;
        public event AddLogEventHandler AddLog;
        public event EventHandler Started;
        public event EventHandler Finished;

        protected Task()
        { }

        protected Task(string name)
        {
            taskName = name;
        }

        public void Start(object param)
        {
            // Started fires on the caller's thread before the worker starts.
            OnStart();
            thread = new Thread(new ParameterizedThreadStart(PerformTask));
            // A background thread, so an unfinished task does not keep the process alive.
            thread.IsBackground = true;
            thread.Start(param);
        }

        public string TaskName
        {
            get
            {
                return taskName;
            }
        }

        protected virtual void PerformTask(object param)
        {
            try
            {
                OnFinished();
            }
            catch (ThreadAbortException)
            { }
        }

        protected virtual void OnStart()
        {
            if (Started != null)
                Started(this, new EventArgs());
        }

        protected virtual void OnFinished()
        {
            if (Finished != null)
                Finished(this, new EventArgs());
        }

        protected virtual void OnProgress(int percent)
        {
            if (Progress != null)
                Progress(percent);
        }

        protected virtual void OnAddLog(string text)
        {
            if (AddLog != null)
                AddLog(text);
        }

        public virtual void Abort()
        {
            OnAddLog("User aborted " + TaskName);
            IsAborting = true;
            // Gives the worker up to 1000 ms to end on its own before Thread.Abort.
            if (thread != null && !thread.Join(1000))
            {
                thread.Abort();
            }
        }
    }
}
