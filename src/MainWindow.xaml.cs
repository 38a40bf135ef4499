/*
 * Drives the log collection window. On load, a worker thread fills the DataCenter path tables with
 * built-in defaults, replaces them with tables read from a downloaded or local JSON description
 * when one is available, resolves their braced tokens and drops duplicate targets, then recreates
 * the temporary folder and enables the collect button. Clicking the button runs T_Run on another
 * thread, which writes system checks into DataCenter.StrLog, runs the EX_Feature export steps in a
 * fixed order, writes the log, zips, and clears the temporary folder. The button stays disabled
 * while either thread runs, and UI changes go through the Dispatcher. Closing the window deletes
 * the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace DiagnosticTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        //Depends on Base folder to transfer path.
        private string TransferPath(string In_Str)
        {
            // The lazy pattern matches the shortest braced run, and Value keeps the braces, so it
            // is looked up as a key like {pf}; only the first match is tried, so for {pf}\App\Log\
            // with {pf} set to C:\Program Files (x86) the result is C:\Program Files
            // (x86)\App\Log\, while a path whose first token is unknown, or that has none, comes
            // back unchanged.
            System.Text.RegularExpressions.MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(In_Str, @"\{(.+?)\}");

            if (mc.Count > 0)
            {
                if (DataCenter.Dict_BasePath.ContainsKey(mc[0].Value))
                {
                    // Replace swaps every occurrence of that first token; when the stored value is
                    // null, as GetEnvironmentVariable gives for an unset variable, the token is
                    // removed instead.
                    return In_Str.Replace(mc[0].Value, DataCenter.Dict_BasePath[mc[0].Value]);
                }
            }

            return In_Str;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = "PELRAVEL collect log tool ["
                + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString() + "]";

            // The button stays disabled and the wait cursor shown until the worker below finishes,
            // so a collection cannot start on half-built path tables.
            Btn_Collect_Log.IsEnabled = false;
            Mouse.OverrideCursor = Cursors.Wait;
            // Setup runs off the UI thread so the network request and folder work do not block the
            // window; this thread touches UI only through Dispatcher.Invoke at its end.
            Thread T_Task = new Thread(() =>
            {
                //Depends on Base folder to transfer path.
                DataCenter.Dict_BasePath["{sd}"] = Environment.GetEnvironmentVariable("SystemDrive");
                // Keys keep their braces so they match the regex values in TransferPath; these
                // four are the only tokens resolved, and an entry using any other token stays as
                // written.
                DataCenter.Dict_BasePath["{pf}"] = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                DataCenter.Dict_BasePath["{ProgramData}"] = Environment.GetEnvironmentVariable("ProgramData");
                DataCenter.Dict_BasePath["{CurUser}"] = Environment.GetEnvironmentVariable("UserProfile");

                //Assign default value first, avoid the value not be merged.
                DataCenter.Dict_RegPaths["OneSDK.txt"] = @"SOFTWARE\Wow6432Node\PELRAVEL\One Dragon Center";
                DataCenter.Dict_RegPaths["PELRAVELCenterSDK.txt"] = @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center";
                DataCenter.Dict_RegPaths["LED_Sync.txt"] = @"SOFTWARE\Wow6432Node\PELRAVEL\LED_Sync";

                // Log, snapshot, folder and file paths are stored with tokens unresolved; the
                // loops further down resolve them after any downloaded tables have replaced these.
                DataCenter.Dict_LogPaths["PF_One DC"] = "{pf}" + @"\MSI\One Dragon Center\Log\";
                DataCenter.Dict_LogPaths["PF_PELRAVEL Center"] = "{pf}" + @"\MSI\PELRAVEL Center\Log\";
                DataCenter.Dict_LogPaths["PData_One DC"] = "{ProgramData}" + @"\MSI\One Dragon Center\";
                DataCenter.Dict_LogPaths["PData_PELRAVEL Center"] = "{ProgramData}" + @"\MSI\PELRAVEL Center\";

                DataCenter.Dict_LogPaths["PData_PELRAVEL Center_C"] = @"C:\ProgramData" + @"\MSI\PELRAVEL Center\";

                DataCenter.Dict_LogPaths["PData_NoteBook"] = "{ProgramData}" + @"\MSI\NoteBook\";
                DataCenter.Dict_LogPaths["PData_OmApSvcBroker"] = "{ProgramData}" + @"\OmApSvcBroker\";
                DataCenter.Dict_LogPaths["MC_ActiphyBackup"] = "{pf}" + @"\MSI\PELRAVEL Center\System Diagnosis\ActiphyBackup\logs\";

                DataCenter.Dict_SnapshotPaths["C_PELRAVEL.txt"] = "{sd}" + @"\MSI\";
                DataCenter.Dict_SnapshotPaths["PF_OneDC.txt"] = "{pf}" + @"\MSI\One Dragon Center\";
                DataCenter.Dict_SnapshotPaths["PF_PELRAVELCenter.txt"] = "{pf}" + @"\MSI\PELRAVEL Center\";

                DataCenter.Dict_SnapshotPaths["PData_OneDC.txt"] = "{ProgramData}" + @"\MSI\One Dragon Center\";
                DataCenter.Dict_SnapshotPaths["PData_PELRAVELCenter.txt"] = "{ProgramData}" + @"\MSI\PELRAVEL Center\";

                DataCenter.Dict_ExtFolders["MetroLogs"] = "{CurUser}" + @"\AppData\Local\Packages\9426SYVANOINTERNATION.PELRAVELGameBar_kzh8wxbdkxb8p\LocalState\MetroLogs\";

                DataCenter.Dict_ExtFiles["cFosSpeed_Setup_Log.txt"] = "{sd}" + @"\Windows\cFosSpeed_Setup_Log.txt";
                DataCenter.Dict_ExtFiles["cFosSpeed_trace.txt"] = "{ProgramData}" + @"\cFos\cFosSpeed\trace.txt";
                DataCenter.Dict_ExtFiles["SystemDiagnosis_Log.txt"] = "{ProgramData}" + @"\MSI\NoteBook\SystemDiagnosis\SystemDiagnosis_Log.txt";

                DataCenter.Dict_ExtFiles["DefineBaseV1.dat"] = "{pf}" + @"\MSI\PELRAVEL Center\Data\DefineBaseV1.dat";
                DataCenter.Dict_ExtFiles["SupportDataV2.dat"] = "{pf}" + @"\MSI\PELRAVEL Center\Data\SupportDataV2.dat";

                //Resource get
                string str_Result = "";
                // GetResponse reports success through its bool result and fills str_Result; on
                // failure the local copy under DataCenter.WorkPath is read instead, and when both
                // give blank text the defaults above stay in force.
                if (!EX_Web.GetResponse(@"https://liveupdate.example/autobios/center/Tool/DiagnosticTool_V2.txt", out str_Result))
                {
                    str_Result = C_File.GetFileContent(DataCenter.WorkPath + "DiagnosticTool_V2.txt");
                }

                if (!String.IsNullOrWhiteSpace(str_Result))
                {
                    DataCenter._DiagnosticTool = EX_JSON.JSONDeSerializer<Struct_DiagnosticTool_V2>(str_Result);
                    DataCenter.MaxFileSize = DataCenter._DiagnosticTool.MaxFileSize;

                    //Merge registry path
                    DataCenter.Dict_RegPaths.Clear();
                    // Each table is cleared first, so once the JSON is used the built-in defaults
                    // are replaced rather than merged, and a key the JSON leaves out is gone for
                    // that run.
                    foreach (List<string> L_RegPath in DataCenter._DiagnosticTool.RegPaths)
                    {
                        // Each inner list is read as a pair, element 0 as the key and element 1 as
                        // the path, and a later pair with the same key overwrites an earlier one.
                        DataCenter.Dict_RegPaths[L_RegPath[0]] = L_RegPath[1];
                    }

                    //Merge log path
                    DataCenter.Dict_LogPaths.Clear();
                    foreach (List<string> L_LogPath in DataCenter._DiagnosticTool.LogPaths)
                    {
                        DataCenter.Dict_LogPaths[L_LogPath[0]] = L_LogPath[1];
                    }

                    //Merge snapshot path
                    DataCenter.Dict_SnapshotPaths.Clear();
                    foreach (List<string> L_SnapshotPath in DataCenter._DiagnosticTool.SnapshotPaths)
                    {
                        DataCenter.Dict_SnapshotPaths[L_SnapshotPath[0]] = L_SnapshotPath[1];
                    }

                    //Merge extend folder
                    DataCenter.Dict_ExtFolders.Clear();
                    foreach (List<string> L_ExtFolder in DataCenter._DiagnosticTool.ExtFolders)
                    {
                        DataCenter.Dict_ExtFolders[L_ExtFolder[0]] = L_ExtFolder[1];
                    }

                    //Merge extend file
                    DataCenter.Dict_ExtFiles.Clear();
                    foreach (List<string> L_ExtFile in DataCenter._DiagnosticTool.ExtFiles)
                    {
                        DataCenter.Dict_ExtFiles[L_ExtFile[0]] = L_ExtFile[1];
                    }
                }

                string str_Path = "";

                //Filter the same path
                Dictionary<string, string> Dict_Paths_New = new Dictionary<string, string>();
                // Resolves tokens and keeps the first key for each resolved path, so two keys that
                // resolve to the same folder, such as {ProgramData}\MSI\PELRAVEL Center\ and the
                // fixed C:\ProgramData one on a C: system drive, are collected once.
                for (int i = 0; i < DataCenter.Dict_LogPaths.Count; i++)
                {
                    // ContainsValue compares the resolved text exactly and case-sensitively, so
                    // two paths that differ only in letter case or a trailing backslash are both
                    // kept.
                    str_Path = TransferPath(DataCenter.Dict_LogPaths.ElementAt(i).Value);
                    if (!Dict_Paths_New.ContainsValue(str_Path))
                    {
                        Dict_Paths_New[DataCenter.Dict_LogPaths.ElementAt(i).Key] = str_Path;
                    }
                }
                // Copied into a fresh dictionary because Dict_Paths_New is cleared and reused for
                // the next table right after; from here on the values are resolved paths, not
                // token templates.
                DataCenter.Dict_LogPaths = new Dictionary<string, string>(Dict_Paths_New);
                Dict_Paths_New.Clear();

                //Filter the same path
                for (int i = 0; i < DataCenter.Dict_SnapshotPaths.Count; i++)
                {
                    str_Path = TransferPath(DataCenter.Dict_SnapshotPaths.ElementAt(i).Value);
                    if (!Dict_Paths_New.ContainsValue(str_Path))
                    {
                        Dict_Paths_New[DataCenter.Dict_SnapshotPaths.ElementAt(i).Key] = str_Path;
                    }
                }
                DataCenter.Dict_SnapshotPaths = new Dictionary<string, string>(Dict_Paths_New);
                Dict_Paths_New.Clear();

                //Filter the same path
                for (int i = 0; i < DataCenter.Dict_ExtFolders.Count; i++)
                {
                    str_Path = TransferPath(DataCenter.Dict_ExtFolders.ElementAt(i).Value);
                    if (!Dict_Paths_New.ContainsValue(str_Path))
                    {
                        Dict_Paths_New[DataCenter.Dict_ExtFolders.ElementAt(i).Key] = str_Path;
                    }
                }
                DataCenter.Dict_ExtFolders = new Dictionary<string, string>(Dict_Paths_New);
                Dict_Paths_New.Clear();

                //Filter the same path
                for (int i = 0; i < DataCenter.Dict_ExtFiles.Count; i++)
                {
                    str_Path = TransferPath(DataCenter.Dict_ExtFiles.ElementAt(i).Value);
                    if (!Dict_Paths_New.ContainsValue(str_Path))
                    {
                        Dict_Paths_New[DataCenter.Dict_ExtFiles.ElementAt(i).Key] = str_Path;
                    }
                }
                // Last of the four tables; Dict_RegPaths goes through neither resolution nor
                // filtering, so its values stay as set above or by the JSON.
                DataCenter.Dict_ExtFiles = new Dictionary<string, string>(Dict_Paths_New);

                //Clear the temporary folder first
                try
                {
                    // Deleting recursively removes files left from an earlier run, so each session
                    // starts with an empty temporary folder.
                    if (System.IO.Directory.Exists(DataCenter.Path_Temp))
                    {
                        System.IO.Directory.Delete(DataCenter.Path_Temp, true);
                    }

                    // SpinUntil with a condition that never turns true just waits the full 500 ms
                    // timeout, adding a pause after the delete and again after the create.
                    SpinWait.SpinUntil(() => false, 500);
                    System.IO.Directory.CreateDirectory(DataCenter.Path_Temp);
                    SpinWait.SpinUntil(() => false, 500);
                }
                catch (Exception ex)
                {
                    // A failure here is reported but does not stop setup; the dispatcher call
                    // below still re-enables the button.
                    MessageBox.Show("Clear temporary folder [" + DataCenter.Path_Temp + "] " + Environment.NewLine + ex.Message, "Error");
                }

                // Invoke runs the block on the UI thread and blocks this worker until it returns,
                // since the cursor and button can only be changed from the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    Mouse.OverrideCursor = null;
                    Btn_Collect_Log.IsEnabled = true;
                });
            });
            T_Task.Start();
        }

        /// <summary>
        /// Runs on the thread started by Btn_Collect_Log_Click, after Window_Loaded has resolved
        /// the path tables; lines this method appends to DataCenter.StrLog reach ToolLog.txt only
        /// through WriteToLog near the end.
        /// </summary>
        internal void T_Run()
        {
            //Change to step count UI
            this.Dispatcher.Invoke(() =>
            {
                Btn_Collect_Log.IsEnabled = false;
                Btn_Collect_Log.Content = "Collecting";
            });

            //Log detail
            DataCenter.StrLog.Clear();
            // The builder was just cleared, so text from an earlier run in the same session is not
            // carried into this one.
            DataCenter.StrLog.AppendLine("");
            DataCenter.StrLog.AppendLine("  Diagnostic Tool version : " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());

            //Add version info
            if (DataCenter._DiagnosticTool != null)
            {
                // _DiagnosticTool stays null when neither the download nor the local file gave
                // usable text, so this line appears only for a loaded JSON description.
                DataCenter.StrLog.AppendLine("  Diagnostic Tool update date : " + DataCenter._DiagnosticTool.UpdateDate);
            }
            DataCenter.StrLog.AppendLine("");

            try
            {
                //Detect WMI service state
                var WMI_Service = System.ServiceProcess.ServiceController.GetServices().ToList().Find(x => x.ServiceName.Equals("Winmgmt"));
                // Find gives null when no service named Winmgmt is installed; StartType is read
                // only once the service is found.
                if (WMI_Service == null)
                {
                    //WMI service is not exist, can not continue
                    DataCenter.StrLog.AppendLine("  WMI service is not ready.");
                }
                else
                {
                    //WMI service is exist, continue test
                    if (WMI_Service.StartType == System.ServiceProcess.ServiceStartMode.Automatic)
                    {
                        //Work fine.
                        DataCenter.StrLog.AppendLine("  WMI service is ready.");
                    }
                    else if (WMI_Service.StartType == System.ServiceProcess.ServiceStartMode.Disabled ||
                        WMI_Service.StartType == System.ServiceProcess.ServiceStartMode.Manual)
                    {
                        //Change WMI auto run setting.
                        System.Diagnostics.Process Process_C_WMI = new System.Diagnostics.Process();
                        // sc.exe is run with config Winmgmt start=auto, and WaitForExit holds this
                        // thread until it ends; a start mode other than Automatic, Disabled or
                        // Manual adds no line to the log.
                        Process_C_WMI.StartInfo.FileName = "sc.exe";
                        Process_C_WMI.StartInfo.Arguments = "config Winmgmt start=auto";
                        Process_C_WMI.Start();
                        Process_C_WMI.WaitForExit();
                        Process_C_WMI.Dispose();
                        DataCenter.StrLog.AppendFormat("  WMI service status is {0}.\r\n", WMI_Service.StartType.ToString());
                        DataCenter.StrLog.AppendLine("  WMI service is started by the tool.");
                    }
                    WMI_Service.Close();
                    WMI_Service.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any exception in the check, such as failing to enumerate services or to launch
                // sc.exe, is logged and collection carries on.
                DataCenter.StrLog.AppendLine("  Detect WMI service flow crash :");
                DataCenter.StrLog.AppendLine("  " + ex.Message);
            }

            //Get maximum MTU value of default route
            EX_Feature.ParseMTU("127.0.0.1", 100, 1000, 65500);

            DataCenter.StrLog.AppendLine("");
            // The install mode is judged only by whether that folder exists under windir.
            DataCenter.StrLog.AppendLine("  System installation mode : " + (System.IO.Directory.Exists(
                Environment.GetEnvironmentVariable("windir") + @"\RE_DRIVE\RECOVERYCD_ISO") ? "From image" : "Pure OS"));
            // Read through the Extern getter, so the path gets no root prefix and an absent value
            // logs an empty string; the registry view is whatever EX_Registry's base currently
            // uses.
            DataCenter.StrLog.AppendLine("  Image State : " + EX_Registry.GetExternKeyValue(
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\State", "ImageState"));

            // The tick count is stored before the feature steps, and GetDiffTick is printed in the
            // export header below.
            EX_Feature.DiffTick = DateTime.Now.Ticks;

            //Feature relation
            EX_Feature.DetectUserInfo(); //Get user information
            EX_Feature.ParseUWPVer(); //Parse UWP version info
            EX_Feature.ParseModuleVer(); //Parse some module version info
            EX_Feature.ParsePlatformInfo(); //Parse platform type info
            EX_Feature.ParsePrograms(new string[] { "microsoft" }, new string[] { "microsoft"}); //Get program information
            EX_Feature.ParseNetworkConnectInfo(); //Get network connect info
            
            DataCenter.StrLog.AppendLine("");
            DataCenter.StrLog.AppendLine(@"-----------------------------------------------------");
            DataCenter.StrLog.AppendLine("  [ " + EX_Feature.GetLogTime() + " ] [" + EX_Feature.GetDiffTick() + "]");
            DataCenter.StrLog.AppendLine("  Export");
            DataCenter.StrLog.AppendLine(@"-----------------------------------------------------");

            //Export feature relation
            EX_Feature.ExportEventViewer();

            //Export registry data
            EX_Feature.ExportRegData();

            //Export log text
            EX_Feature.ExportLog();

            //Export snapshot
            EX_Feature.ExportSnapshot();

            //Export folders
            EX_Feature.ExportFolders();

            //Export files
            EX_Feature.ExportFiles();

            // Written after the six export calls return, since they run one after another on this
            // thread.
            DataCenter.StrLog.AppendLine($"  {EX_Feature.GetLogTime()}     Export of logs is complete.");

            //Write round log
            EX_Feature.WriteToLog(DataCenter.Path_Temp, "ToolLog.txt", DataCenter.StrLog);

            //Output file and clean up
            bool IsZipped = EX_Feature.Generate_ZipFile();
            // The temporary folder is cleared only when zipping succeeded; otherwise it is left in
            // place and the message below points the user to it.
            if (IsZipped)
            {
                EX_Feature.ClearTemporary();
            }

            // The cursor and button are reset on the UI thread before the result message, which
            // then holds this worker until the user dismisses it.
            this.Dispatcher.Invoke(() =>
            {
                Mouse.OverrideCursor = null;
                Btn_Collect_Log.Content = "Collect Log";
                Btn_Collect_Log.IsEnabled = true;
            });
            // The output location shown is DataCenter.Path_Desktop joined directly with
            // OutputFileName.
            MessageBox.Show(IsZipped
                ? "Analysis done." + Environment.NewLine +
                    "The file is generated and placed in " + DataCenter.Path_Desktop + DataCenter.OutputFileName
                : "Generating the zip file failed." + Environment.NewLine +
                    "The collected files are kept in " + DataCenter.Path_Temp,
                "PELRAVEL Diagnostic Tool");
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Runs on close whatever state a collection is in, so files kept after a failed
                // zip are removed too; any exception is swallowed so the delete never blocks
                // closing.
                if (System.IO.Directory.Exists(DataCenter.Path_Temp))
                {
                    System.IO.Directory.Delete(DataCenter.Path_Temp, true);
                }
            }
            catch
            {

            }
        }

        private void Btn_Collect_Log_Click(object sender, RoutedEventArgs e)
        {
            // The cursor is reset by T_Run when it finishes. The button is disabled here, before
            // the thread starts, so a fast second click cannot start another run.
            Btn_Collect_Log.IsEnabled = false;
            Mouse.OverrideCursor = Cursors.Wait;
            // A new Thread is a foreground thread by default, so a collection still running keeps
            // the process alive after the window closes.
            Thread T = new Thread(T_Run);
            T.Start();
        }
    }
}
