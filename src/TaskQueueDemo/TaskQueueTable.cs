using System;
using System.Collections.Generic;

namespace TaskQueueDemo
{
    public class TaskQueueTable
    {
        private static TaskQueueTable instance;
        private IDictionary<string, TaskQueue> schedulars;

        public static TaskQueueTable Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TaskQueueTable();
                }

                return instance;
            }
        }

        /// <summary>
        /// Same as GetTaskQueue, so reading an unknown name creates its queue.
        /// </summary>
        public object this[string index]
        {
            get
            {
                return Instance.GetTaskQueue(index);
            }
        }

        protected TaskQueueTable()
        {
            schedulars = new Dictionary<string, TaskQueue>(StringComparer.InvariantCultureIgnoreCase);
        }


        /// <summary>
        /// Queues are created on first request and looked up case-insensitively. The lock keeps two
        /// callers from adding the same name twice.
        /// </summary>
        public TaskQueue GetTaskQueue(string name)
        {
            TaskQueue value = null;
            lock (schedulars)
            {
                if (schedulars.ContainsKey(name))
                {
                    value = schedulars[name];
                }
                else
                {
                    value = new TaskQueue();
                    schedulars.Add(name, value);
                }
            }

            return value;
        }

        ~TaskQueueTable()
        {
            Abort();
        }

        /// <summary>
        /// Stops every running queue and empties the table. Later requests get new, empty queues.
        /// </summary>
        public void Abort()
        {
            lock (schedulars)
            {
                foreach (var task in schedulars.Values)
                {
                    if (task.IsRunning)
                    {
                        task.Abort();
                    }
                }
                schedulars.Clear();
            }
        }

        /// <summary>
        /// The entry is removed, so the next GetTaskQueue with this name makes a fresh queue.
        /// </summary>
        public void AbortTaskQueue(string name)
        {
            lock (schedulars)
            {
                TaskQueue queue;
                if (schedulars.TryGetValue(name, out queue))
                {
                    queue.Abort();
                    schedulars.Remove(name);
                }
            }
        }

        /// <summary>
        /// 是否任务队列在执行
        /// </summary>
        /// <returns>
        /// true 只要有一个任务队列还在执行
        /// else 没有任务队列还在执行
        /// </returns>
        public bool IsRunning
        {
            // True while any queue has a current task.
            get
            {
                bool ans = false;
                lock (schedulars)
                {
                    foreach (var task in schedulars.Values)
                    {
                        if (task.IsRunning)
                        {
                            ans = true;
                            break;
                        }
                    }
                }
                return ans;
            }
        }
    }
}
