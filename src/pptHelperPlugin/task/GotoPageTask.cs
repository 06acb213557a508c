using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using System;

namespace pptHelperPlugin.task
{
    public class GotoPageTask : TaskExtention
    {
        public SlideShowWindow slide { get; set; }
        public int at { get; set; }
        protected override void PerformTask(object param)
        {
            try
            {
                // msoFalse keeps the slide's animation state. A page out of range is silently
                // ignored.
                slide.View.GotoSlide(at, MsoTriState.msoFalse);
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
