using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Web;
using System.Security.Cryptography;
using System.Reflection;

namespace PowerPointAddIn1
{
    public static class UtilExtention
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetDesktopWindow();

        public enum GetWindowCmd : uint
        {
            /// <summary>
            /// 返回的窗口，在Z序中位于指定的窗口顶部
            /// </summary>
            GW_HWNDFIRST = 0,
            /// <summary>
            /// 返回的窗口，在Z序中位于指定的窗口底部
            /// </summary>
            GW_HWNDLAST = 1,
            /// <summary>
            /// 返回的窗口，在Z序中位于指定的窗口之下
            /// </summary>
            GW_HWNDNEXT = 2,
            /// <summary>
            /// 返回的窗口，在Z序中位于指定的窗口之上
            /// </summary>
            GW_HWNDPREV = 3,
            /// <summary>
            /// 返回的窗口，是指定窗口的所有者
            /// </summary>
            GW_OWNER = 4,
            /// <summary>
            /// 返回的窗口，是指定窗口的第一个子窗口
            /// </summary>
            GW_CHILD = 5,
            /// <summary>
            /// 返回指定窗口所属的弹出窗口钟处于激活状态的窗口，如果窗口属于指定窗口的弹出窗口并且处于激活状态，则返回句柄指定窗口，否则，返回的句柄属于窗口的弹出窗口
            /// </summary>
            GW_ENABLEDPOPUP = 6

        }

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr GetWindow(IntPtr hWnd, GetWindowCmd uCmd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);


        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();      //用于判断窗体是否活跃，ppt是否显示


        [DllImport("user32.dll")]
        public static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int nMaxCount);

        /// <summary>
        /// 判断正在运行的dll文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetDllPath()
        {
            // CodeBase gives the assembly's load location as a URI; unescaping turns "%20" back
            // into spaces.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }

        /// <summary>
        /// 获取SlideShowWindow中对PPT窗口的句柄
        /// </summary>
        /// <param name="windows"></param>
        /// <returns></returns>
        public static List<int> GetAllHandle(this Microsoft.Office.Interop.PowerPoint.SlideShowWindows windows)
        {
            // One entry per running slide show, as the HWND values that the JSON reports carry.
            List<int> handles = new List<int>();
            foreach (Microsoft.Office.Interop.PowerPoint.SlideShowWindow slideShow in windows)
            {
                handles.Add(slideShow.HWND);
            }
            return handles;
        }

        /// <summary>
        /// 获取所有桌面顶层窗口句柄，没有句柄层级关系
        /// </summary>
        /// <returns></returns>
        public static List<int> GetAllWindowHandles()
        {

            List<int> handles = new List<int>();//存储桌面顶层窗口句柄
            List<string> titles = new List<string>();//存储桌面顶层窗口Title
            // The desktop's first child is the top of the top-level Z order. GW_HWNDNEXT then
            // walks downward until it returns IntPtr.Zero.
            IntPtr window = GetWindow(GetDesktopWindow(), GetWindowCmd.GW_CHILD);   //获取桌面窗口句柄
            while (window != IntPtr.Zero)
            {
                //遍历桌面顶层窗口句柄
                handles.Add(window.ToInt32());    //添加该窗口的句柄
                titles.Add(window.GetWindowTitle());     //添加窗口标题
                window = GetWindow(window, GetWindowCmd.GW_HWNDNEXT);//获取下一个窗口句柄
            }
            return handles;
        }

        /// <summary>
        /// 根据窗口句柄获取挂载窗口的标题
        /// </summary>
        /// <param name="windowHandle"></param>
        /// <returns></returns>
        public static string GetWindowTitle(this IntPtr windowHandle)
        {
            // One extra character for the terminating null that GetWindowText writes, since the
            // text length counts without it.
            StringBuilder title = new StringBuilder(GetWindowTextLength(windowHandle) + 1);
            GetWindowText(windowHandle, title, title.Capacity);
            return title.ToString();
        }

        /// <summary>
        /// 根据句柄获取进程标示
        /// </summary>
        /// <param name="windowHwnd"></param>
        /// <returns></returns>
        public static uint GetWindowProcessIdentity(this IntPtr windowHwnd)
        {
            uint tempPid = 0;
            GetWindowThreadProcessId(windowHwnd, out tempPid);
            return tempPid;
        }

        /// <summary>
        /// 获取助手安装位置
        /// </summary>
        /// <returns></returns>
        public static string GetHelperPath()
        {
            string path = string.Empty;
            object obj = null;
            try
            {
                // A missing key makes OpenSubKey return null. The resulting exception is caught,
                // so the 32-bit view below is tried.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\HiClass\BravevioPPTHelper"))
                    obj = key.GetValue("InstallPath");
            }
            catch (Exception)
            {
            }
            if (obj != null) {
                path = obj.ToString();
            }
            if (string.IsNullOrWhiteSpace(path))
            {
                try
                {
                    // This is the registry view of 32-bit software on 64-bit Windows. If neither
                    // key exists the result is "".
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\HiClass\BravevioPPTHelper"))
                        path = key.GetValue("InstallPath").ToString();
                }
                catch (Exception)
                {
                }
            }
            return path;
        }
        /// <summary>
        /// append to the list
        /// </summary>
        /// <param name="beforeLst"></param>
        /// <param name="add"></param>
        /// <returns></returns>

        public static List<string> AppendOrIgnorecase(this List<string> beforeLst, string add) {
            if (beforeLst != null) {
                // List.Contains compares strings case-sensitively. A null list is returned as
                // null.
                if (!beforeLst.Contains(add)) {
                    beforeLst.Add(add);
                }
            }
            return beforeLst;
        }

        public static JObject GetJson(this string value)
        {
            JObject param = null;
            try
            {
                // Returns null on malformed JSON instead of throwing.
                param = JsonConvert.DeserializeObject<JObject>(value);
            }
            catch (Exception)
            {
            }
            return param;
        }

        public static string GetJsonString(this JObject value)
        {
            string param = string.Empty;
            try
            {
                // Returns "" if serialization fails.
                param = JsonConvert.SerializeObject(value);
            }
            catch (Exception)
            {
            }
            return param;
        }

        /// <summary>
        /// 获取json对象中值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="message"></param>
        /// <param name="property"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        public static T TryGetValue<T>(this JObject message, string property, T DefaultValue = default(T))
        {
            T result = DefaultValue;
            // A null message gives DefaultValue because Contains swallows the error. A value that
            // cannot convert to T still throws.
            if (message.Contains(property))
            {
                result = message[property].ToObject<T>();
            }
            return result;
        }







        /// <summary>
        /// http的 get 方法 带超时时间
        /// </summary>
        /// <param name="parms"></param>
        /// <param name="url"></param>
        /// <returns>返回json对象</returns>
        public static JObject On(this string parms, string url)
        {
            var param = new JObject();
            try
            {
                using (var wb = new WebClientEx())
                {
                    // parms is appended to url as given, so it must carry its own "?" or "&" and
                    // be URL-encoded. Any failure returns an empty JObject, not null.
                    var raw = wb.DownloadData(url + parms);
                    param = JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(raw));
                }
            }
            catch (Exception)
            {
            }
            return param;
        }

        public static string GetStringValue(this JObject v, string property, String defaultValue)
        {
            string ans = defaultValue;
            if (v.Contains(property))
            {
                // Follows the same null and conversion rules as TryGetValue.
                ans = v.GetValue(property).ToObject<string>();
            }
            return ans;
        }

        /// <summary>
        /// 扩展JObject的写法，自带异常处理
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool Contains(this JObject obj, string key)
        {
            bool exist = false;
            try
            {
                JToken value;
                // Property names match exactly. A null obj returns false.
                exist = obj.TryGetValue(key, out value);
            }
            catch (Exception)
            {
            }
            return exist;
        }





        /// <summary>
        ///  颜色值转换成＃*******的形式
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string toColorHex(this int value)
        {
            // The input is in Office order with red in the low byte, and the output is #rrggbb:
            // 0x0080FF gives "#ff8000".
            var B = (value & 0xFF0000) >> 16;
            var G = (value & 0xff00) >> 8;
            var R = (value & 0xff);
            return "#" + string.Format("{0:x2}", R) + string.Format("{0:x2}", G) + string.Format("{0:x2}", B);
        }

        /// <summary>
        /// 转字符串转成16进制字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string toHex(this string str)
        {
            var ans = string.Empty;
            if (!String.IsNullOrWhiteSpace(str))
            {
                // ANSI bytes, each written as two lowercase hex digits: "AB" gives "4142". Null or
                // whitespace-only input gives "".
                var arr = Encoding.Default.GetBytes(str);
                StringBuilder result = new StringBuilder();
                foreach (byte b in arr)
                {
                    result.AppendFormat("{0:x2}", b);
                }
                ans = result.ToString();
            }
            return ans;
        }

        public static string GetBase64(this string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);
            return System.Convert.ToBase64String(bytes);
        }

        public static string fromBase64(this string str)
        {
            // Throws FormatException when str is not valid Base64.
            byte[] outputb = Convert.FromBase64String(str);
            return Encoding.UTF8.GetString(outputb);
        }

        public static string addTime(this string str)
        {
            // Ticks change on every call, so the result differs each time.
            return str + Convert.ToString(DateTime.Now.Ticks);
        }

        /// <summary>
        /// 獲取文件的md5  (沒有時用檔名 + 當前時間)
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string GetMd5(this string filename)
        {
            string md5Result = string.Empty;
            try
            {
                // A missing file, or any read error, makes the name plus the current ticks get
                // hashed instead, so those results differ on every call.
                if (File.Exists(filename))
                {
                    byte[] fileBytes = File.ReadAllBytes(filename);
                    // The 16 hash bytes are written as hex.
                    md5Result = fileBytes.GetMd5().ToHexString();
                }
                else {
                    var bytes = Encoding.Default.GetBytes(filename.addTime());
                    md5Result = bytes.GetMd5().ToHexString();
                }
            }
            catch (Exception)
            {
                var bytes = Encoding.Default.GetBytes(filename.addTime());
                md5Result = bytes.GetMd5().ToHexString();
            }
            return md5Result;
        }

        public static byte[] GetMd5(this byte[] value)
        {
            byte[] data = null;
            // Null in gives null out.
            if (value != null)
            {
                using (MD5 md5 = MD5.Create())
                    data = md5.ComputeHash(value);
            }
            return data;
        }


        public static string ToHexString(this byte[] bytes)
        {
            string hexString = string.Empty;
            if (bytes != null && bytes.Length != 0)
            {
                foreach (byte b in bytes)
                {
                    // Uppercase with no separators: {0x0A, 0xFF} gives "0AFF". Null or empty input
                    // gives "".
                    hexString += string.Format("{0:X2}", b);
                }
            }
            return hexString;
        }


        /// <summary>
        /// URL转码 自带判断
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Encode(this String value)
        {
            string ans = value;
            if (!string.IsNullOrWhiteSpace(ans))
            {
                // HttpUtility.UrlEncode writes spaces as "+". Null or whitespace-only input is
                // returned unchanged.
                ans = HttpUtility.UrlEncode(ans, Encoding.UTF8);
            }
            return ans;
        }

        /// <summary>
        ///  字符串到utf8字节数组（自带判断）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] GetUtf8(this String value)
        {
            byte[] ans = null;
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Null or whitespace input gives null, not an empty array.
                ans = Encoding.UTF8.GetBytes(value);
            }
            return ans;
        }

        /// <summary>
        /// urlencode 替换
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static String UtilsReplace(this String value)
        {
            string ans = value;
            if (!string.IsNullOrWhiteSpace(ans))
            {
                // "a%20b~" becomes "a+b%7E".
                ans = ans.Replace("%20", "+").Replace("~", "%7E");
            }
            return ans;
        }
    }
}
