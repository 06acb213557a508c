// Stand-in for PowerPoint's interop types, since PowerPoint can't run here: only the members that
// the add-in and its example call, over presentations of blank slides that a slide show displays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        /// <summary>
        /// Only two of the Office values are here; the library also has msoCTrue, msoTriStateMixed
        /// and msoTriStateToggle.
        /// </summary>
        msoTrue = -1,
        msoFalse = 0
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideShowPointerType
    {
        ppSlideShowPointerNone = 0,
        ppSlideShowPointerArrow = 1,
        ppSlideShowPointerPen = 2,
        ppSlideShowPointerAlwaysHidden = 3,
        ppSlideShowPointerAutoArrow = 4,
        ppSlideShowPointerEraser = 5
    }

    public class Application
    {
        public SlideShowWindows SlideShowWindows { get; } = new SlideShowWindows();
    }

    public class SlideShowWindows : IEnumerable
    {
        /// <summary>
        /// Handles come from a counter starting at 1 that every Application in the process shares,
        /// not from real windows.
        /// </summary>
        private static int lastHwnd;
        private readonly List<SlideShowWindow> windows = new List<SlideShowWindow>();

        public SlideShowWindow this[int index] { get { return windows[index - 1]; } }

        /// <summary>
        /// Runs the presentation as a slide show in a new window, from its first slide.
        /// </summary>
        public SlideShowWindow Add(Presentation presentation)
        {
            var window = new SlideShowWindow(++lastHwnd, presentation);
            windows.Add(window);
            return window;
        }

        public IEnumerator GetEnumerator()
        {
            return windows.GetEnumerator();
        }
    }

    public class SlideShowWindow
    {
        public SlideShowWindow(int hwnd, Presentation presentation)
        {
            HWND = hwnd;
            Presentation = presentation;
            View = new SlideShowView(presentation);
        }

        public int HWND { get; }
        public SlideShowView View { get; }
        public Presentation Presentation { get; }
    }

    public class SlideShowView
    {
        private readonly Presentation presentation;
        private PpSlideShowPointerType pointerType = PpSlideShowPointerType.ppSlideShowPointerAutoArrow;

        public SlideShowView(Presentation presentation)
        {
            this.presentation = presentation;
        }

        public PpSlideShowPointerType PointerType
        {
            get { return pointerType; }
            set
            {
                if (!Enum.IsDefined(typeof(PpSlideShowPointerType), value))
                    throw new ArgumentException("no pointer type: " + (int)value);
                pointerType = value;
            }
        }

        public ColorFormat PointerColor { get; } = new ColorFormat();

        public int CurrentShowPosition { get; private set; } = 1;

        public void GotoSlide(int Index, MsoTriState ResetSlide)
        {
            if (Index < 1 || Index > presentation.Slides.Count)
                throw new ArgumentOutOfRangeException("Index", Index, "no such slide");
            CurrentShowPosition = Index;
            // Prints a line to standard output, which PowerPoint does not do; the tests read these
            // lines.
            Console.WriteLine("{0}: slide {1} of {2}{3}", presentation.FullName, Index, presentation.Slides.Count,
                ResetSlide == MsoTriState.msoTrue ? ", reset" : "");
        }

        public void EraseDrawing()
        {
            // Only prints a line; unlike PowerPoint, it has no ink to erase.
            Console.WriteLine("{0}: slide {1} of {2}, ink erased", presentation.FullName, CurrentShowPosition, presentation.Slides.Count);
        }
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
    }

    public class Presentation
    {
        public Presentation(string fullName, int slideCount)
        {
            FullName = fullName;
            Slides = new Slides(slideCount);
        }

        public string FullName { get; }
        public Slides Slides { get; }
    }

    public class Slides
    {
        private readonly Slide[] slides;

        public Slides(int count)
        {
            slides = new Slide[count];
            for (int i = 0; i < count; i++)
                slides[i] = new Slide();
        }

        public int Count { get { return slides.Length; } }

        public Slide this[int index] { get { return slides[index - 1]; } }
    }

    public class Slide
    {
        /// <summary>
        /// Writes the blank slide as an image of the given size, in the format that FilterName names.
        /// </summary>
        public void Export(string FileName, string FilterName, int ScaleWidth, int ScaleHeight)
        {
            ImageFormat format;
            switch (FilterName.ToLowerInvariant())
            {
                case "png": format = ImageFormat.Png; break;
                case "jpg": case "jpeg": format = ImageFormat.Jpeg; break;
                case "bmp": format = ImageFormat.Bmp; break;
                case "gif": format = ImageFormat.Gif; break;
                case "tif": case "tiff": format = ImageFormat.Tiff; break;
                default: throw new ArgumentException("unknown format: " + FilterName);
            }
            // Writes a plain white image, not the slide's content as PowerPoint does.
            using (var image = new Bitmap(ScaleWidth, ScaleHeight))
            {
                using (var graphics = Graphics.FromImage(image))
                    graphics.Clear(Color.White);
                image.Save(FileName, format);
            }
        }
    }
}
