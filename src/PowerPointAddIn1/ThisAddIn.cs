/*
 * Receives JSON commands through a UdpListen, finds the running slide show whose window handle a
 * command names, and turns its event id into tasks on the "command" queue of the shared
 * TaskQueueTable, each carrying the controller as sender. A timer also queues one pen-watching
 * task per show on the "monitor" queue, seeded with the pen last stored for that presentation, and
 * that task's event writes changes back through storePen. Application must be set before
 * ThisAddIn_Startup, which creates everything the rest uses.
 */
using BravevioPPTHelper_X86Lib;
using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json.Linq;
using pptHelperPlugin;
using pptHelperPlugin.task;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using TaskQueueDemo;

[assembly: InternalsVisibleTo("Tests")]

namespace PowerPointAddIn1
{
    public partial class ThisAddIn
    {
        /// <summary>
        /// Set by the host before startup.
        /// </summary>
        public Application Application { get; set; }

        /// <summary>
        /// Internal so that the Tests assembly, named in InternalsVisibleTo above, can send
        /// commands through this same listener.
        /// </summary>
        internal UdpListen listen;
        private HHUIControllerClass controller;
        /// <summary>
        /// A System.Threading.Timer runs each tick on a pool thread, so ticks can overlap each
        /// other and the handling of commands.
        /// </summary>
        private Timer monitor;
        // The last pen type and colour seen, by the presentation's FullName.
        private readonly Dictionary<string, KeyValuePair<PpSlideShowPointerType, int>> pens =
            new Dictionary<string, KeyValuePair<PpSlideShowPointerType, int>>();

        public void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // Created before the handler is attached, because every queued task takes it as
            // sender.
            controller = new HHUIControllerClass();
            listen = new UdpListen();
            listen.onRecvedJsonCommand += onCommand;
            monitor = new Timer(monitorPens, null, 500, 500);
        }

        public void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            monitor.Dispose();
            TaskQueueTable.Instance.Abort();
        }

        private void addTask(string queue, TaskExtention task)
        {
            // Tasks in one queue run one at a time in the order added, as TaskQueueTests checks.
            task.sender = controller;
            TaskQueueTable.Instance.GetTaskQueue(queue).AddTask(task);
        }

        private void onCommand(JObject command)
        {
            int handle = command.TryGetValue<int>("handle");
            // GetAllHandle lists handles in window order from 0, while the window indexer counts
            // from 1: with handles [5, 6] and handle 6, at is 1 and the window is
            // SlideShowWindows[2].
            int at = Application.SlideShowWindows.GetAllHandle().IndexOf(handle);
            // A handle that belongs to no running show drops the command without any answer.
            if (at < 0)
                return;
            SlideShowWindow window = Application.SlideShowWindows[at + 1];
            JObject property = command.TryGetValue<JObject>("property");
            switch (command.TryGetValue<string>("eventid"))
            {
                case "ID_INNER_GOTO_PAGE":
                    addTask("command", new GotoPageTask { slide = window, at = command.TryGetValue<int>("at") });
                    break;
                case "ID_INNER_PEN_CHANGED":
                    // Pen type and colour are queued separately, so a command that carries only
                    // one of them leaves the other as it is.
                    if (property.Contains("penType"))
                        addTask("command", new setupViewPenTypeTask { slide = window, penType = property.TryGetValue<PpSlideShowPointerType>("penType") });
                    // The shifts bind tighter than the ORs: R 255, G 128, B 0 gives 0xFF | 0x8000
                    // | 0 = 0x0080FF.
                    if (property.Contains("colorR") || property.Contains("colorG") || property.Contains("colorB"))
                    {
                        // Office order: red in the low byte.
                        int rgb = property.TryGetValue<int>("colorR") | property.TryGetValue<int>("colorG") << 8 | property.TryGetValue<int>("colorB") << 16;
                        addTask("command", new setupPenColorTask { slide = window, rgb = rgb });
                    }
                    break;
                case "ID_INNER_PEN_CLEAR":
                    addTask("command", new setupViewPenTypeTaskEx { slide = window, penType = property.TryGetValue<PpSlideShowPointerType>("penType") });
                    break;
                case "IDR_HH_FILE_EXPORT":
                    // One export task per slide, counted from 1 like Slides; the tests expect each
                    // one to write index.ext under path and to report its own result.
                    for (int i = 1; i <= window.Presentation.Slides.Count; i++)
                    {
                        addTask("command", new ExportSlideThubnailTask
                        {
                            path = command.TryGetValue<string>("path"),
                            ext = command.TryGetValue<string>("ext"),
                            width = command.TryGetValue<int>("width"),
                            height = command.TryGetValue<int>("height"),
                            slide = window.Presentation.Slides[i],
                            index = i,
                            hwnd = handle
                        });
                    }
                    break;
            }
        }

        private void monitorPens(object state)
        {
            // The lock keeps two ticks from feeding the monitor queue at once.
            lock (pens)
            {
                foreach (SlideShowWindow window in Application.SlideShowWindows)
                {
                    KeyValuePair<PpSlideShowPointerType, int> pen;
                    // A presentation with nothing stored gets the default pair,
                    // ppSlideShowPointerNone and colour 0; windows that show the same FullName
                    // share one entry.
                    pens.TryGetValue(window.Presentation.FullName, out pen);
                    var task = new MonitorPenTypeColorTask { msgSlide = window, last = pen.Key, rgb = pen.Value };
                    // Subscribed before the task is queued, so the handler is in place before the
                    // task can run.
                    task.SlidePenColorChangedEvent += storePen;
                    addTask("monitor", task);
                }
            }
        }

        private void storePen(string fullname, PpSlideShowPointerType pen, int rgb)
        {
            // Shares the lock with monitorPens, so a store waits while a tick is still queuing
            // tasks.
            lock (pens)
            {
                pens[fullname] = new KeyValuePair<PpSlideShowPointerType, int>(pen, rgb);
            }
        }
    }
}
