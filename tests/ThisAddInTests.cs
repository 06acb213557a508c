/*
 * Drives ThisAddIn end to end: a shared fixture starts the add-in over one four-slide show with
 * the console captured, and each test sends commands through the add-in's own listener. Because
 * tasks run on queue threads, the tests poll the captured output and the show's state rather than
 * checking at once. Replies are the captured lines that parse as JSON, and each test looks only at
 * the lines written after its constructor took a mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json.Linq;
using PowerPointAddIn1;
using pptHelperPlugin;
using Xunit;

// ThisAddIn's shutdown aborts every task queue, and the console is captured, so no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Collects what the stand-ins write to standard output, line by line.
    /// </summary>
    public class Capture : TextWriter
    {
        private readonly StringBuilder text = new StringBuilder();

        public override Encoding Encoding { get { return Encoding.UTF8; } }

        /// <summary>
        /// Base TextWriter writes strings one char at a time through this override; locking matters
        /// because the queue threads and the timer write at the same time.
        /// </summary>
        public override void Write(char value) { lock (text) text.Append(value); }

        /// <summary>
        /// Appends '\n' directly, so lines end the same way whatever NewLine is set to.
        /// </summary>
        public override void WriteLine(string value) { lock (text) text.Append(value).Append('\n'); }

        /// <summary>
        /// Split leaves a trailing empty entry after the last newline: "a\nb\n" gives ["a", "b",
        /// ""].
        /// </summary>
        public List<string> Lines { get { lock (text) return text.ToString().Split('\n').ToList(); } }
    }

    public class AddInFixture : IDisposable
    {
        public readonly Capture Output = new Capture();
        private readonly TextWriter console = Console.Out;
        public readonly ThisAddIn AddIn;
        public readonly SlideShowWindow Show;

        public AddInFixture()
        {
            // Set before ThisAddIn_Startup, which creates the listener.
            Environment.SetEnvironmentVariable("UDP_SEND_ADDRESS", "127.0.0.1");
            // Redirected before startup so that everything the add-in writes, from the first timer
            // tick on, is captured.
            Console.SetOut(Output);
            var application = new Application();
            // The handle comes from the static counter, so the tests read it from Show rather than
            // assuming a number.
            Show = application.SlideShowWindows.Add(new Presentation("test.pptx", 4));
            AddIn = new ThisAddIn { Application = application };
            AddIn.ThisAddIn_Startup(application, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Shutdown aborts every queue in the shared TaskQueueTable, which is why the tests do
            // not run in parallel.
            AddIn.ThisAddIn_Shutdown(AddIn.Application, EventArgs.Empty);
            Console.SetOut(console);
        }
    }

    public class ThisAddInTests : IClassFixture<AddInFixture>
    {
        private readonly AddInFixture fixture;
        private readonly int mark;

        public ThisAddInTests(AddInFixture fixture)
        {
            this.fixture = fixture;
            // With "a\nb\n" captured, Lines has 3 entries and mark is 2, the index of the next
            // line to be written.
            mark = fixture.Output.Lines.Count - 1;
        }

        /// <summary>
        /// The listener receives what it sends, so the command goes out and comes back into
        /// ThisAddIn's handler like one from outside.
        /// </summary>
        private void Send(string eventid, JObject command, int? handle = null)
        {
            command["from"] = "ID_APP_ASSISTANT";
            command["to"] = "ID_APP_ASSISTANT_PLUGIN";
            command["handle"] = handle ?? fixture.Show.HWND;
            command["eventid"] = eventid;
            fixture.AddIn.listen.sendCommand(command);
        }

        private List<string> NewLines()
        {
            return fixture.Output.Lines.Skip(mark).ToList();
        }

        private List<JObject> Reports(string eventid)
        {
            // GetJson gives null for text that is not JSON, so lines printed by the show drop out
            // here.
            return NewLines().Select(line => line.GetJson()).Where(report => report != null && report.TryGetValue<string>("eventid") == eventid).ToList();
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls for up to 500 × 20 ms, about 10 seconds; the final assert fails the test if
            // the condition never came true.
            for (int i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(20);
            Assert.True(condition());
        }

        [Fact]
        public void GoesToAPageAndIgnoresOnePastTheEnd()
        {
            // The command queue runs in order, so once slide 3 shows, the request for slide 9 has
            // already been handled; the single show line proves it printed nothing.
            Send("ID_INNER_GOTO_PAGE", new JObject { ["at"] = 9 });
            Send("ID_INNER_GOTO_PAGE", new JObject { ["at"] = 3 });

            WaitFor(() => NewLines().Contains("test.pptx: slide 3 of 4"));
            Assert.Equal(new[] { "test.pptx: slide 3 of 4" }, NewLines().Where(line => line.StartsWith("test.pptx")));
            Assert.Equal(3, fixture.Show.View.CurrentShowPosition);
        }

        [Fact]
        public void ACommandForAnUnknownHandleChangesNothing()
        {
            // A handle 1000 past the real one matches no window; the second command gives a point
            // to wait for.
            Send("ID_INNER_GOTO_PAGE", new JObject { ["at"] = 2 }, fixture.Show.HWND + 1000);
            Send("ID_INNER_GOTO_PAGE", new JObject { ["at"] = 4 });

            WaitFor(() => NewLines().Contains("test.pptx: slide 4 of 4"));
            Assert.DoesNotContain("test.pptx: slide 2 of 4", NewLines());
        }

        [Fact]
        public void SetsPenTypeAndColourAndReportsThemOrARefusal()
        {
            // R 255, G 128, B 0 packs to 0x0080FF, and the reply is expected to echo the values as
            // they were sent.
            Send("ID_INNER_PEN_CHANGED", new JObject { ["property"] = new JObject { ["penType"] = 2, ["colorR"] = 255, ["colorG"] = 128, ["colorB"] = 0 } });

            WaitFor(() => Reports("ID_INNER_PEN_CHANGED").Any(report => JToken.DeepEquals(report["property"],
                new JObject { ["penType"] = 2, ["colorR"] = 255, ["colorG"] = 128, ["colorB"] = 0 })));
            Assert.Equal(PpSlideShowPointerType.ppSlideShowPointerPen, fixture.Show.View.PointerType);
            Assert.Equal(0x0080FF, fixture.Show.View.PointerColor.RGB);

            int before = Reports("ID_INNER_PEN_CHANGED").Count;
            // 99 is not a defined pointer type, so the view refuses it; the new reply is expected
            // to give the type still in place, 2.
            Send("ID_INNER_PEN_CHANGED", new JObject { ["property"] = new JObject { ["penType"] = 99 } });

            WaitFor(() => Reports("ID_INNER_PEN_CHANGED").Count > before);
            Assert.Equal(2, (int)Reports("ID_INNER_PEN_CHANGED").Last()["property"]["penType"]);
            Assert.Equal(PpSlideShowPointerType.ppSlideShowPointerPen, fixture.Show.View.PointerType);
        }

        [Fact]
        public void ClearErasesTheDrawingResetsTheSlideAndSetsThePen()
        {
            // Clearing is expected to print two show lines, the ink erased and then the slide
            // reset, and to set the pen to arrow (1).
            Send("ID_INNER_PEN_CLEAR", new JObject { ["property"] = new JObject { ["penType"] = 1 } });

            WaitFor(() => NewLines().Any(line => line.EndsWith(", reset")));
            var show = NewLines().Where(line => line.StartsWith("test.pptx")).ToList();
            Assert.Equal(2, show.Count);
            Assert.EndsWith(", ink erased", show[0]);
            // The pen type may be set after the lines are printed, so it is waited for too.
            WaitFor(() => fixture.Show.View.PointerType == PpSlideShowPointerType.ppSlideShowPointerArrow);
        }

        [Fact]
        public void ExportsOneImagePerSlideAndReportsFailures()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Send("IDR_HH_FILE_EXPORT", new JObject { ["path"] = folder, ["ext"] = "png", ["width"] = 64, ["height"] = 48 });
            // The folder "missing" is never created, so each of these four exports fails with
            // status 0, and folder ends up holding only the first command's four files.
            Send("IDR_HH_FILE_EXPORT", new JObject { ["path"] = Path.Combine(folder, "missing"), ["ext"] = "png", ["width"] = 64, ["height"] = 48 });

            WaitFor(() => Reports("IDR_HH_FILE_EXPORT").Count == 8);
            var reports = Reports("IDR_HH_FILE_EXPORT");
            for (int i = 1; i <= 4; i++)
            {
                var file = Path.Combine(folder, i + ".png");
                Assert.Contains(reports, report => (string)report["filepath"] == file && (int)report["index"] == i && (int)report["status"] == 1);
                Assert.True(File.Exists(file));
            }
            Assert.Equal(4, reports.Count(report => (int)report["status"] == 0));
            Assert.Equal(4, Directory.GetFiles(folder).Length);
        }

        [Fact]
        public void UdpListenHandsJsonToBothHandlersAndOtherTextToTheStringHandlerAlone()
        {
            var json = new List<JObject>();
            var text = new List<string>();
            // Extra handlers sit beside ThisAddIn's own; they are removed in finally because the
            // fixture outlives this test.
            UdpListen.recvdJsonCommand onJson = command => { lock (json) json.Add(command); };
            UdpListen.recvdStringCommand onText = command => { lock (text) text.Add(command); };
            fixture.AddIn.listen.onRecvedJsonCommand += onJson;
            fixture.AddIn.listen.onRecvedStringCommand += onText;
            try
            {
                fixture.AddIn.listen.sendCommand(new JObject { ["probe"] = 1 });
                WaitFor(() => { lock (text) return text.Count == 1; });
                lock (json) Assert.Equal(1, (int)json.Single()["probe"]);
                // The string handler receives the compact JSON text.
                lock (text) Assert.Equal("{\"probe\":1}", text[0]);

                // Text that is not JSON reaches only the string handler, so the JSON list keeps
                // its single entry.
                fixture.AddIn.listen.sendCommand("not json");
                WaitFor(() => { lock (text) return text.Count == 2; });
                lock (text) Assert.Equal("not json", text[1]);
                lock (json) Assert.Single(json);
            }
            finally
            {
                fixture.AddIn.listen.onRecvedJsonCommand -= onJson;
                fixture.AddIn.listen.onRecvedStringCommand -= onText;
            }
        }
    }
}
