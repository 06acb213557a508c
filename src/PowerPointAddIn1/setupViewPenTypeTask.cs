using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json.Linq;
using PowerPointAddIn1;
using pptHelperPlugin;
using System;

namespace PowerPointAddIn1
{
    public class setupViewPenTypeTask : TaskExtention
    {
        public SlideShowWindow slide { get; set; }
        public PpSlideShowPointerType penType { get; set; }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void PerformTask(object param)
        {
            try
            {
                // A failed set is ignored; the read-back below decides what is reported.
                slide.View.PointerType = penType;
            }
            catch (Exception)
            {
            }
            try
            {
                // A report is sent only when the show did not take the requested type, so the
                // assistant learns the real state.
                if (slide.View.PointerType != penType)
                {
                    JObject info = new JObject();
                    info["from"] = "ID_APP_ASSISTANT_PLUGIN";
                    info["to"] = "ID_APP_ASSISTANT";
                    info["handle"] = slide.HWND;
                    info["eventid"] = "ID_INNER_PEN_CHANGED";
                    JObject property = new JObject();
                    property["penType"] = (int)slide.View.PointerType;
                    // This block has its own try, so the pen type is still reported when the
                    // colour cannot be read.
                    try
                    {
                        // Office RGB keeps red in the low byte: 0x0000FF gives colorR 255 and
                        // colorB 0.
                        var colorB = (slide.View.PointerColor.RGB & 0xFF0000) >> 16;
                        var colorG = (slide.View.PointerColor.RGB & 0xff00) >> 8;
                        var colorR = (slide.View.PointerColor.RGB & 0xff);
                        property["colorR"] = colorR;
                        property["colorG"] = colorG;
                        property["colorB"] = colorB;
                    }
                    catch (Exception)
                    {
                    }
                    info["property"] = property;
                    sender.slotPPTStateChange(info.GetJsonString());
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

    public class setupViewPenTypeTaskEx : setupViewPenTypeTask {
       
        protected override void PerformTask(object param)
        {
            try
            {
                // Clears the ink and reloads the current slide with reset before the base sets the
                // pen type.
                slide.View.EraseDrawing();
                slide.View.GotoSlide(slide.View.CurrentShowPosition, MsoTriState.msoTrue);
            }
            catch (Exception)
            {
            }
            base.PerformTask(param);
        }
    }
}
