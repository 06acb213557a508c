using Microsoft.Office.Interop.PowerPoint;
using PowerPointAddIn1;
using System;

namespace PowerPointAddIn1
{
    public class setupPenColorTask : pptHelperPlugin.TaskExtention
    {
        public SlideShowWindow slide { get; set; }
        public int rgb { get; set; }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void PerformTask(object param)
        {
            try
            {
                // rgb is in Office order with red in the low byte, so 0x0000FF is red. A failed
                // set is ignored.
                slide.View.PointerColor.RGB = rgb;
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
