/*
 * Holds process-wide static state shared across the tool: fixed registry paths, folder paths
 * computed when the type is first used, a culture, a size limit, a slot for the tool's
 * configuration object, six path dictionaries and two text buffers. Nothing here fills the
 * dictionaries or buffers. Other code writes and reads these fields directly, so what they contain
 * depends on the order of calls elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DiagnosticTool
{
    internal static class DataCenter
    {
        /// <summary>
        /// Fixed key under the 32-bit registry view; the root key below extends this path by one
        /// subkey.
        /// </summary>
        internal static string PELRAVEL_Reg_Base
        {
            get
            {
                return "SOFTWARE\\Wow6432Node\\PELRAVEL\\";
            }
        }

        internal static string PELRAVEL_Reg_Root
        {
            get
            {
                return "SOFTWARE\\Wow6432Node\\PELRAVEL\\One Dragon Center\\";
            }
        }

        internal static string WorkPath = AppDomain.CurrentDomain.BaseDirectory;
        internal static string Path_Desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\";
        internal static string Path_Users = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        /// <summary>
        /// Static initializers run in textual order, so WorkPath is set before this line reads it;
        /// no separator is added, as BaseDirectory ends with one.
        /// </summary>
        internal static string Path_Temp = WorkPath + "PELRAVEL_Log_Temp\\";

        internal static string OutputFileName = "";

        internal static CultureInfo AssignCulture = new CultureInfo("en-us");
        /// <summary>
        /// 20 * 1024 * 1024 = 20,971,520 bytes.
        /// </summary>
        internal static int MaxFileSize = 20 * 1024 * 1024;

        /// <summary>
        /// Stays null until other code assigns it.
        /// </summary>
        internal static Struct_DiagnosticTool_V2 _DiagnosticTool = null;

        internal static Dictionary<string, string> Dict_BasePath = new Dictionary<string, string>();
        internal static Dictionary<string, string> Dict_RegPaths = new Dictionary<string, string>();
        internal static Dictionary<string, string> Dict_LogPaths = new Dictionary<string, string>();
        internal static Dictionary<string, string> Dict_SnapshotPaths = new Dictionary<string, string>();
        internal static Dictionary<string, string> Dict_ExtFolders = new Dictionary<string, string>();
        internal static Dictionary<string, string> Dict_ExtFiles = new Dictionary<string, string>();

        internal static StringBuilder StrLog = new StringBuilder();
        internal static StringBuilder StrSnapshot = new StringBuilder();
    }
}
