using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json.Linq;
using PowerPointAddIn1;
using pptHelperPlugin;
using System.Collections.Generic;
using System;
namespace PowerPointAddIn1
{
    /// <summary>
    /// Reports the current pen type and colour when they differ from last and rgb. It never updates
    /// those itself, so whoever handles SlidePenColorChangedEvent must store the new values, or
    /// every run reports again.
    /// </summary>
    public class MonitorPenTypeColorTask : TaskExtention
    {
        public SlideShowWindow msgSlide { get; set; }

        public List<int> penType = new List<int>() {
            (int)PpSlideShowPointerType.ppSlideShowPointerArrow,
            (int) PpSlideShowPointerType.ppSlideShowPointerPen,
            (int) PpSlideShowPointerType.ppSlideShowPointerEraser
        };

        public delegate void OnSlidePenColorChanged(string fullname, PpSlideShowPointerType pen, int rgb);
        public event OnSlidePenColorChanged SlidePenColorChangedEvent;
        public PpSlideShowPointerType last
        {
            get;
            set;
        }
        public int rgb {
            get;
            set;
        }
        protected override void PerformTask(object param)
        {
            try
            {
                if (msgSlide.View.PointerType != last || msgSlide.View.PointerColor.RGB != rgb)
                {

                    JObject info = new JObject();
                    info["from"] = "ID_APP_ASSISTANT_PLUGIN";
                    info["to"] = "ID_APP_ASSISTANT";
                    info["handle"] = msgSlide.HWND;
                    info["eventid"] = "ID_INNER_PEN_CHANGED";
                    JObject property = new JObject();
                    property["penType"] = (int)msgSlide.View.PointerType;
                    try
                    {
                        // Office RGB keeps red in the low byte: 0x00FF0000 gives colorB 255.
                        var colorB = (msgSlide.View.PointerColor.RGB & 0xFF0000) >> 16;
                        var colorG = (msgSlide.View.PointerColor.RGB & 0xff00) >> 8;
                        var colorR = (msgSlide.View.PointerColor.RGB & 0xff);
                        property["colorR"] = colorR;
                        property["colorG"] = colorG;
                        property["colorB"] = colorB;
                    }
                    catch (Exception)
                    {
                    }
                    info["property"] = property;
                    sender.slotPPTStateChange(info.GetJsonString());

                    // It stays 0 if the colour cannot be read, while the pen type is still passed
                    // on.
                    int currentRgb = 0;
                    try
                    {
                        currentRgb = msgSlide.View.PointerColor.RGB;
                    }
                    catch (Exception)
                    {
                    }

                    // Raised after the report is sent, with the presentation's full path.
                    SlidePenColorChangedEvent?.Invoke(msgSlide.Presentation.FullName, msgSlide.View.PointerType, currentRgb);
                }

            }
            catch (Exception)
            {
            }
            base.PerformTask(param);
        }

        protected override void OnFinished()
        {
            base.OnFinished();
        }
    }
}
