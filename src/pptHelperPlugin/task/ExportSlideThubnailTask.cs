using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json.Linq;
using PowerPointAddIn1;
using System;
using System.IO;

namespace pptHelperPlugin.task
{
    public class ExportSlideThubnailTask : TaskExtention
    {
        public String path { get; set;} = string.Empty;
        public int hwnd { get; set; }
        public string ext { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public Slide slide { get; set; }
        public int index { get; set; }

        protected override void PerformTask(object param)
        {
            // The file name is "{index}.{ext}" inside path: index 3 and ext "png" give "3.png".
            var target = Path.Combine(path, string.Format("{1}.{0}", ext,index));
            bool status = true;
            try
            {
                slide.Export(target, ext, width, height);
            }
            catch (Exception)
            {
                // An export failure is reported with status 0 rather than thrown.
                status = false;
            }
            JObject info = new JObject();
            info["from"] = "ID_APP_ASSISTANT_PLUGIN";
            info["to"] = "ID_APP_ASSISTANT";
            info["handle"] = hwnd;
            info["eventid"] = "IDR_HH_FILE_EXPORT";
            info["filepath"] = target;
            info["index"] = index;
            info["status"] = status ? 1 : 0;
            // The report is sent on success and on failure alike.
            try
            {
                sender.slotPPTStateChange(info.GetJsonString());
            }
            catch (Exception)
            {
            }
            base.PerformTask(param);
        }
    }
}
