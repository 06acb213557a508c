using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using pptHelperPlugin;

namespace PowerPointAddIn1
{
    public static class GlobalSetting
    {
        /// <summary>
        /// Read once from the registry when the class is first used. It is empty if no install path
        /// is registered.
        /// </summary>
        public static string exePath = UtilExtention.GetHelperPath();

        [DllImport("kernel32.dll")]
        public static extern
          int GetPrivateProfileString(string section, string key, string def, StringBuilder returnvalue, int buffersize, string filepath);


        public static string  GetFromRuntime(this string exe) {
            return Path.Combine(exePath, exe);
        }

        public static string GetRuntimePath() {
            return exePath;
        }

        /// <summary>
        /// "1.0.0" is returned only when the file is missing or reading fails. A file that exists
        /// but lacks the key yields "".
        /// </summary>
        public static string GetVersion() {
            string version = "1.0.0";
            try
            {
                string fileString = GetFromRuntime("version.ini");
                if (File.Exists(fileString))
                {
                    Ini ini = new Ini(fileString);
                    version = ini.GetValue("version", "versionInformation");
                }
            }
            catch (Exception)
            {
            }
            return version;
        }
    }
}
