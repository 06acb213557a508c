/*
 * Checks the extension methods for colour, hex, Base64, MD5 and URL text; JSON reading with
 * defaults; the HTTP helper On, against both a closed port and a one-shot server; and
 * GetAllHandle.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json.Linq;
using PowerPointAddIn1;
using Xunit;

namespace Tests
{
    public class UtilExtentionTests
    {
        [Fact]
        public void ConvertsColoursHexBase64Md5AndUrls()
        {
            // Office keeps red in the low byte, so 0x0080FF reads as red ff, green 80, blue 00.
            Assert.Equal("#ff8000", 0x0080FF.toColorHex());
            Assert.Equal("4142", "AB".toHex());
            // Text that is only white space is expected to give an empty string.
            Assert.Equal("", " ".toHex());
            Assert.Equal("héllo", "héllo".GetBase64().fromBase64());
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Encoding.UTF8.GetBytes("abc").GetMd5().ToHexString());
            Assert.Null(((byte[])null).GetMd5());
            Assert.Equal("a+b%26c", "a b&c".Encode());
            // UtilsReplace is expected to turn %20 into '+' and '~' into %7E.
            Assert.Equal("a+b%7E", "a%20b~".UtilsReplace());
        }

        [Fact]
        public void ReadsJsonWithDefaults()
        {
            Assert.Null("not json".GetJson());
            var json = "{\"x\":3}".GetJson();
            Assert.Equal(3, json.TryGetValue<int>("x"));
            Assert.Equal(7, json.TryGetValue("y", 7));
            // A null JObject gives the default rather than throwing.
            Assert.Equal(7, ((JObject)null).TryGetValue("x", 7));
        }

        [Fact]
        public void OnGetsJsonAndGivesAnEmptyObjectWhereNothingAnswers()
        {
            // Binding to port 0 gets a free port from the system; stopping at once leaves nothing
            // listening there, and On is expected to give an empty object.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.Empty("".On("http://127.0.0.1:" + port + "/"));

            // The same port then serves a single request that echoes q back; "a b" goes out as
            // "a+b" and QueryString decodes it again.
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            var serving = new Thread(() =>
            {
                var context = server.GetContext();
                var body = Encoding.UTF8.GetBytes("{\"q\":\"" + context.Request.QueryString["q"] + "\"}");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            serving.Start();
            try
            {
                Assert.Equal("a b", ("?q=" + "a b".Encode()).On("http://127.0.0.1:" + port + "/")["q"]);
            }
            finally
            {
                // The join is bounded so that a request that never arrives cannot hang the test.
                serving.Join(5000);
                server.Stop();
            }
        }

        [Fact]
        public void GetAllHandleListsEachRunningShow()
        {
            var application = new Application();
            var first = application.SlideShowWindows.Add(new Presentation("a.pptx", 1));
            var second = application.SlideShowWindows.Add(new Presentation("b.pptx", 2));

            // Handles are expected in the order the shows were added.
            Assert.Equal(new[] { first.HWND, second.HWND }, application.SlideShowWindows.GetAllHandle());
        }
    }
}
