using System;
using Microsoft.Office.Interop.PowerPoint;
using PowerPointAddIn1;

namespace Example
{
    /// <summary>
    /// Does PowerPoint's part: runs a presentation of blank slides as a slide show and starts the add-in on it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int slides = args.Length > 0 ? int.Parse(args[0]) : 5;
            var application = new Application();
            var window = application.SlideShowWindows.Add(new Presentation("example.pptx", slides));

            var addIn = new ThisAddIn { Application = application };
            addIn.ThisAddIn_Startup(application, EventArgs.Empty);
            Console.WriteLine("slide show handle {0}, {1} slides; listening on 127.0.0.1:23333", window.HWND, slides);
            Console.ReadLine();
            addIn.ThisAddIn_Shutdown(application, EventArgs.Empty);
        }
    }
}
