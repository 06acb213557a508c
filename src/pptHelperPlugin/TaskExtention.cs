using Newtonsoft.Json.Linq;
using PowerPointAddIn1;
using TaskQueueDemo;
using BravevioPPTHelper_X86Lib;

namespace pptHelperPlugin
{
    public abstract class TaskExtention : TaskQueueDemo.Task
    {
        /// <summary>
        /// Subclasses report state through this, so it must be set before the task runs.
        /// </summary>
        public HHUIControllerClass sender { get; set; }
    }
}
