/*
 * Gathers a machine's diagnostic state into one zip file. The information steps write user,
 * package, module, platform, program and network details into the shared DataCenter.StrLog. The
 * export steps copy registry dumps, event logs, folders, snapshots and single files into
 * DataCenter.Path_Temp and note each result in StrLog. Every information step except ParseMTU goes
 * through RunStep, which prints a timed title block and turns an exception into a crash line; each
 * export step catches per source, so one bad entry does not stop the rest. StrLog can then be
 * written into the temporary folder with WriteToLog, zipped to DataCenter.Path_Desktop by
 * Generate_ZipFile, and removed by ClearTemporary, so zipping must come before clearing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text;

namespace DiagnosticTool
{
    /// <summary>
    /// The steps of one Collect Log run (MainWindow.T_Run). Every step appends its lines to
    /// DataCenter.StrLog and catches its own exceptions, so one failing step never stops the
    /// collection.
    /// </summary>
    internal static class EX_Feature
    {
        /// <summary>
        /// The tick that GetDiffTick measures from; T_Run sets it before the timed steps.
        /// </summary>
        internal static long DiffTick = DateTime.Now.Ticks;

        /// <summary>
        /// Uses DataCenter.AssignCulture for the format, as every timestamp in the log does, so all
        /// stamps share one layout.
        /// </summary>
        internal static string GetLogTime()
        {
            return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", DataCenter.AssignCulture);
        }

        /// <summary>
        /// Seconds since DiffTick with three decimals; for example 15,000,000 ticks later gives
        /// 15,000,000 / 10,000,000 = 1.5, printed as "1.500 s". Until DiffTick is reset it measures
        /// from when the class was initialized.
        /// </summary>
        internal static string GetDiffTick()
        {
            return ((DateTime.Now.Ticks - DiffTick) / (double)TimeSpan.TicksPerSecond).ToString("0.000", DataCenter.AssignCulture) + " s";
        }

        //Run one timed step under the same title block as T_Run's Export
        private static void RunStep(string Title, Action Step)
        {
            // Each step opens with a blank line, a rule, the time stamp with elapsed seconds, the
            // title and another rule; the header goes in before the step runs so partial output
            // and crash lines fall under the right title.
            DataCenter.StrLog.AppendLine("");
            DataCenter.StrLog.AppendLine(@"-----------------------------------------------------");
            DataCenter.StrLog.AppendLine("  [ " + GetLogTime() + " ] [" + GetDiffTick() + "]");
            DataCenter.StrLog.AppendLine("  " + Title);
            DataCenter.StrLog.AppendLine(@"-----------------------------------------------------");

            // An exception ends only this step: lines the step already appended stay in StrLog,
            // followed by the crash line with the exception message, and the caller moves on to
            // the next step.
            try
            {
                Step();
            }
            catch (Exception ex)
            {
                DataCenter.StrLog.AppendLine("  " + Title + " crash :");
                DataCenter.StrLog.AppendLine("  " + ex.Message);
            }
        }

        //Append one line of an export step
        private static void LogExport(string Text)
        {
            // Export lines are indented and stamped but carry no elapsed time and no title block
            // of their own, so in the text they sit under whichever header was written last.
            DataCenter.StrLog.AppendLine($"  {GetLogTime()}     " + Text);
        }

        //Get maximum MTU value of the host
        internal static void ParseMTU(string Host, int MinSize, int Timeout, int MaxSize)
        {
            // Binary search for the largest payload in [MinSize, MaxSize] that still gets a reply;
            // Timeout is the wait per ping in milliseconds. It writes no title block, and any
            // exception, such as a host that cannot be resolved, becomes the crash lines below.
            try
            {
                int Low = MinSize;
                int High = MaxSize;
                // Stays -1 until some ping succeeds, which marks "nothing found" after the loop.
                int Found = -1;
                using (Ping Ping_MTU = new Ping())
                {
                    // Don't Fragment makes a payload larger than the path allows fail instead of
                    // being split.
                    PingOptions Options = new PingOptions(64, true);
                    while (Low <= High)
                    {
                        // Computed this way rather than (Low + High) / 2 so the sum cannot
                        // overflow int.
                        int Mid = Low + (High - Low) / 2;
                        // Relies on sizes up to the path limit passing and sizes above it failing;
                        // with MinSize 100 and MaxSize 1400 the first probe is 750, a success
                        // raises Low to 751, a failure lowers High to 749, and at most eleven
                        // probes settle the answer.
                        if (Ping_MTU.Send(Host, Timeout, new byte[Mid], Options).Status == IPStatus.Success)
                        {
                            Found = Mid;
                            Low = Mid + 1;
                        }
                        else
                        {
                            High = Mid - 1;
                        }
                    }
                }

                // Also reached when every probe times out, since Found then never leaves -1;
                // otherwise a largest passing payload of 1472 is logged as 1500.
                if (Found < 0)
                {
                    DataCenter.StrLog.AppendLine("  MTU of " + Host + " : not found, no reply from " + MinSize + " bytes.");
                }
                else
                {
                    // 20 bytes of IP header and 8 bytes of ICMP header come on top of the payload.
                    DataCenter.StrLog.AppendLine("  MTU of " + Host + " : " + (Found + 28));
                }
            }
            catch (Exception ex)
            {
                DataCenter.StrLog.AppendLine("  Parse MTU crash :");
                DataCenter.StrLog.AppendLine("  " + ex.Message);
            }
        }

        //Get user information
        internal static void DetectUserInfo()
        {
            // Each value is read from the running process and the OS at call time, so the block
            // describes the account that launched this process.
            RunStep("User information", () =>
            {
                DataCenter.StrLog.AppendLine("  User name : " + Environment.UserName);
                DataCenter.StrLog.AppendLine("  User domain : " + Environment.UserDomainName);
                DataCenter.StrLog.AppendLine("  Machine name : " + Environment.MachineName);
                DataCenter.StrLog.AppendLine("  User path : " + DataCenter.Path_Users);
                // True only when the current token holds the Administrators role; a non-elevated
                // session of an administrator reports False.
                DataCenter.StrLog.AppendLine("  Administrator : " + new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator));
                DataCenter.StrLog.AppendLine("  OS version : " + Environment.OSVersion.VersionString);
                DataCenter.StrLog.AppendLine("  64-bit OS : " + Environment.Is64BitOperatingSystem);
            });
        }

        //Parse UWP version info
        internal static void ParseUWPVer()
        {
            RunStep("UWP version", () =>
            {
                // Keeps only subkey names that contain the filter text, ignoring case; each subkey
                // name is a package full name.
                string[] Packages = EX_Registry.GetExternKeyNames(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Appx\AppxAllUserStore\Applications")
                    .Where(x => x.IndexOf("PELRAVEL", StringComparison.OrdinalIgnoreCase) > -1).ToArray();
                // The foreach below then has nothing to print, so this line is the step's whole
                // output.
                if (Packages.Length == 0)
                {
                    DataCenter.StrLog.AppendLine("  No PELRAVEL UWP package is installed.");
                }

                foreach (string Package in Packages)
                {
                    // A package full name is Name_Version_Architecture_ResourceId_PublisherId.
                    string[] Fields = Package.Split('_');
                    DataCenter.StrLog.AppendLine("  " + Fields[0] + " : " + (Fields.Length > 1 ? Fields[1] : ""));
                }
            });
        }

        //Parse some module version info
        internal static void ParseModuleVer()
        {
            RunStep("Module version", () =>
            {
                // One line per subkey name returned for the empty path, each paired with that
                // subkey's "Version" value, in the order EX_Registry returns them.
                foreach (string Module in EX_Registry.GetSubKeyNames(""))
                {
                    DataCenter.StrLog.AppendLine("  " + Module + " : " + EX_Registry.GetKeyValue(Module, "Version"));
                }
            });
        }

        //Parse platform type info
        internal static void ParsePlatformInfo()
        {
            RunStep("Platform information", () =>
            {
                // If any query or any property lookup throws, RunStep ends the whole step, so the
                // later queries and the platform type line are not logged.
                foreach (Struct_WMIData Data in EX_WMI.QueryCIMV2("Select Manufacturer, Model From Win32_ComputerSystem"))
                {
                    DataCenter.StrLog.AppendLine("  Manufacturer : " + Data.DictData["Manufacturer"]);
                    DataCenter.StrLog.AppendLine("  Model : " + Data.DictData["Model"]);
                }
                foreach (Struct_WMIData Data in EX_WMI.QueryCIMV2("Select Product From Win32_BaseBoard"))
                {
                    DataCenter.StrLog.AppendLine("  Product : " + Data.DictData["Product"]);
                }
                foreach (Struct_WMIData Data in EX_WMI.QueryCIMV2("Select SMBIOSBIOSVersion From Win32_BIOS"))
                {
                    DataCenter.StrLog.AppendLine("  BIOS version : " + Data.DictData["SMBIOSBIOSVersion"]);
                }

                // Chassis types 8, 9, 10 and 14 are Portable, Laptop, Notebook and Sub Notebook.
                bool IsNoteBook = EX_WMI.QueryCIMV2("Select ChassisTypes From Win32_SystemEnclosure")
                    .Any(x => x.DictData["ChassisTypes"] is ushort[] Types && Types.Any(t => t == 8 || t == 9 || t == 10 || t == 14));
                // Desktop is also the answer when the enclosure query returns nothing or
                // ChassisTypes is not a ushort array.
                DataCenter.StrLog.AppendLine("  Platform type : " + (IsNoteBook ? "NoteBook" : "Desktop"));
            });
        }

        //Get program information
        internal static void ParsePrograms(string[] ExcludePublishers, string[] ExcludeNames)
        {
            // Exclusion is a case-insensitive substring test, so an exclude entry "microsoft"
            // drops a publisher "MICROSOFT Corporation"; an empty string in either list matches
            // every entry and drops all of them.
            RunStep("Program information", () =>
            {
                // Both the native list and the Wow6432Node list are read, so a program registered
                // in both can print once per list.
                foreach (string UninstallPath in new string[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                    @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall" })
                {
                    foreach (string Entry in EX_Registry.GetExternKeyNames(UninstallPath))
                    {
                        string str_DisplayName = EX_Registry.GetExternKeyValue(UninstallPath + "\\" + Entry, "DisplayName");
                        string str_Publisher = EX_Registry.GetExternKeyValue(UninstallPath + "\\" + Entry, "Publisher");
                        // Entries with no DisplayName are skipped before either exclusion list is
                        // checked.
                        if (str_DisplayName == "" ||
                            ExcludePublishers.Any(x => str_Publisher.IndexOf(x, StringComparison.OrdinalIgnoreCase) > -1) ||
                            ExcludeNames.Any(x => str_DisplayName.IndexOf(x, StringComparison.OrdinalIgnoreCase) > -1))
                        {
                            continue;
                        }

                        // Output is "name | version | publisher"; the version is read only for
                        // entries that survive the filters.
                        DataCenter.StrLog.AppendLine("  " + str_DisplayName + " | " +
                            EX_Registry.GetExternKeyValue(UninstallPath + "\\" + Entry, "DisplayVersion") + " | " + str_Publisher);
                    }
                }
            });
        }

        //Get network connect info
        internal static void ParseNetworkConnectInfo()
        {
            RunStep("Network connection", () =>
            {
                // Availability is reported once, then the loop prints one block per adapter, each
                // preceded by a blank line.
                DataCenter.StrLog.AppendLine("  Network available : " + NetworkInterface.GetIsNetworkAvailable());
                foreach (NetworkInterface Adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    IPInterfaceProperties Properties = Adapter.GetIPProperties();
                    DataCenter.StrLog.AppendLine("");
                    DataCenter.StrLog.AppendLine("  Name : " + Adapter.Name);
                    DataCenter.StrLog.AppendLine("  Description : " + Adapter.Description);
                    DataCenter.StrLog.AppendLine("  Type : " + Adapter.NetworkInterfaceType);
                    DataCenter.StrLog.AppendLine("  Status : " + Adapter.OperationalStatus);
                    // Speed is the adapter's rate in bits per second, printed as a raw number.
                    DataCenter.StrLog.AppendLine("  Speed : " + Adapter.Speed);
                    // The physical address prints as hex digits without separators.
                    DataCenter.StrLog.AppendLine("  MAC : " + Adapter.GetPhysicalAddress());
                    // Each address list is joined with ", " and may be empty, leaving the label
                    // with nothing after it.
                    DataCenter.StrLog.AppendLine("  IP : " + String.Join(", ", Properties.UnicastAddresses.Select(x => x.Address)));
                    DataCenter.StrLog.AppendLine("  Gateway : " + String.Join(", ", Properties.GatewayAddresses.Select(x => x.Address)));
                    DataCenter.StrLog.AppendLine("  DNS : " + String.Join(", ", Properties.DnsAddresses));
                }
            });
        }

        //Export the Application and System event logs
        internal static void ExportEventViewer()
        {
            // Each log has its own try, so a log that cannot be opened or read is noted as skipped
            // and the other is still exported.
            foreach (string LogName in new string[] { "Application", "System" })
            {
                try
                {
                    // The whole log is built in memory before any write, so a failure while
                    // reading leaves no file for that log.
                    StringBuilder Str_Event = new StringBuilder();
                    using (EventLog Event_Log = new EventLog(LogName))
                    {
                        // Each line is time | type | source | id | message, with line breaks in
                        // the message turned into spaces so every entry stays on one line; an
                        // InstanceId of 0x400004D2 keeps 0x04D2 and prints as 1234.
                        foreach (EventLogEntry Entry in Event_Log.Entries)
                        {
                            // The low 16 bits of InstanceId are the event id that Event Viewer shows.
                            Str_Event.AppendLine(Entry.TimeGenerated.ToString("yyyy/MM/dd HH:mm:ss", DataCenter.AssignCulture) + " | " +
                                Entry.EntryType + " | " + Entry.Source + " | " + (Entry.InstanceId & 0xFFFF) + " | " +
                                Entry.Message.Replace("\r", " ").Replace("\n", " "));
                        }
                    }

                    // Lands as EventViewer_Application.txt or EventViewer_System.txt in the
                    // temporary folder.
                    WriteToLog(DataCenter.Path_Temp, "EventViewer_" + LogName + ".txt", Str_Event);
                    LogExport("Event log [" + LogName + "] is exported.");
                }
                catch (Exception ex)
                {
                    LogExport("Event log [" + LogName + "] is skipped : " + ex.Message);
                }
            }
        }

        //Write the key, its values and all its subkeys as text
        private static void DumpRegKey(string KeyPath, StringBuilder Str_Reg)
        {
            // Writes the key header, one "name" = data line per value and a blank line, then
            // recurses into every subkey depth first, so children follow their parent's values.
            Str_Reg.AppendLine("[HKEY_LOCAL_MACHINE\\" + KeyPath + "]");
            foreach (KeyValuePair<string, object> Value in EX_Registry.GetExternSubKeyValues(KeyPath))
            {
                // Binary data prints as dashed hex, e.g. bytes 1, 2, 171 as "01-02-AB";
                // multi-string values are joined with ", "; anything else, such as a DWORD 42,
                // goes through Convert.ToString as "42".
                string str_Data = Value.Value is byte[] ? BitConverter.ToString((byte[])Value.Value)
                    : Value.Value is string[] ? String.Join(", ", (string[])Value.Value)
                    : Convert.ToString(Value.Value, DataCenter.AssignCulture);
                Str_Reg.AppendLine("\"" + Value.Key + "\" = " + str_Data);
            }
            Str_Reg.AppendLine("");

            foreach (string SubKey in EX_Registry.GetExternKeyNames(KeyPath))
            {
                // The recursion goes as deep as the key tree, each level adding its own header.
                DumpRegKey(KeyPath + "\\" + SubKey, Str_Reg);
            }
        }

        //Export registry data
        internal static void ExportRegData()
        {
            // Each entry's Key is the output file name in the temporary folder and its Value is
            // the key path under HKEY_LOCAL_MACHINE.
            foreach (KeyValuePair<string, string> RegPath in DataCenter.Dict_RegPaths)
            {
                try
                {
                    // EX_Registry answers a missing key with no values and no subkeys.
                    if (EX_Registry.GetExternSubKeyValues(RegPath.Value).Count == 0 &&
                        EX_Registry.GetExternKeyNames(RegPath.Value).Length == 0)
                    {
                        // An existing key with neither values nor subkeys is skipped the same way
                        // as a missing one, and no file is written for it.
                        LogExport("Registry [" + RegPath.Value + "] is not found or empty, skipped.");
                        continue;
                    }

                    // A fresh builder per entry keeps each registry file limited to its own key
                    // tree.
                    StringBuilder Str_Reg = new StringBuilder();
                    DumpRegKey(RegPath.Value, Str_Reg);
                    WriteToLog(DataCenter.Path_Temp, RegPath.Key, Str_Reg);
                    LogExport("Registry [" + RegPath.Value + "] is exported to " + RegPath.Key + ".");
                }
                catch (Exception ex)
                {
                    LogExport("Registry [" + RegPath.Value + "] is skipped : " + ex.Message);
                }
            }
        }

        //Copy each folder with its files and subfolders into the temporary folder
        private static void CopyFolders(Dictionary<string, string> Dict_Folders)
        {
            // Each entry's Key is the folder name to create under Path_Temp and its Value is the
            // source folder; Path_Temp must end with a separator, since names are appended to it
            // directly.
            foreach (KeyValuePair<string, string> Folder in Dict_Folders)
            {
                try
                {
                    // A missing folder is noted and skipped without creating its target folder.
                    if (!Directory.Exists(Folder.Value))
                    {
                        LogExport("Folder [" + Folder.Value + "] is not found.");
                        continue;
                    }

                    // Folders are created before any file is copied, so empty subfolders are kept
                    // and every file's target folder already exists.
                    string str_Target = DataCenter.Path_Temp + Folder.Key + "\\";
                    Directory.CreateDirectory(str_Target);
                    // Paths found under the folder start with the folder's own path, so the rest
                    // is the relative path.
                    foreach (string SubFolder in Directory.GetDirectories(Folder.Value, "*", SearchOption.AllDirectories))
                    {
                        // With source "C:\Logs" or "C:\Logs\" and subfolder "C:\Logs\sub", the
                        // substring is "\sub" or "sub", and trimming leading separators makes both
                        // "sub".
                        Directory.CreateDirectory(str_Target + SubFolder.Substring(Folder.Value.Length).TrimStart('\\', '/'));
                    }
                    foreach (string FilePath in Directory.GetFiles(Folder.Value, "*", SearchOption.AllDirectories))
                    {
                        // The size test runs per file, so one large file is skipped with a note
                        // while its neighbours are still copied.
                        if (new FileInfo(FilePath).Length > DataCenter.MaxFileSize)
                        {
                            LogExport("File [" + FilePath + "] is skipped : larger than " + DataCenter.MaxFileSize + " bytes.");
                            continue;
                        }
                        // Overwrite is on, so a file already at the target is replaced; an
                        // exception here ends this folder with the files copied so far left in
                        // place and a skipped note.
                        File.Copy(FilePath, str_Target + FilePath.Substring(Folder.Value.Length).TrimStart('\\', '/'), true);
                    }
                    LogExport("Folder [" + Folder.Value + "] is exported to " + Folder.Key + ".");
                }
                catch (Exception ex)
                {
                    LogExport("Folder [" + Folder.Value + "] is skipped : " + ex.Message);
                }
            }
        }

        //Export log text
        internal static void ExportLog()
        {
            // Same copy rules as ExportFolders, driven by DataCenter.Dict_LogPaths.
            CopyFolders(DataCenter.Dict_LogPaths);
        }

        //Export folders
        internal static void ExportFolders()
        {
            // Same routine as ExportLog, driven by DataCenter.Dict_ExtFolders.
            CopyFolders(DataCenter.Dict_ExtFolders);
        }

        //Export snapshot
        internal static void ExportSnapshot()
        {
            // Records a listing rather than the files themselves: one line per file, written to a
            // text file named by the entry's Key.
            foreach (KeyValuePair<string, string> Snapshot in DataCenter.Dict_SnapshotPaths)
            {
                try
                {
                    if (!Directory.Exists(Snapshot.Value))
                    {
                        LogExport("Snapshot folder [" + Snapshot.Value + "] is not found.");
                        continue;
                    }

                    // StrSnapshot is shared, so it is cleared for each folder; otherwise each
                    // snapshot file would also hold the listings of earlier folders.
                    DataCenter.StrSnapshot.Clear();
                    foreach (string FilePath in Directory.GetFiles(Snapshot.Value, "*", SearchOption.AllDirectories))
                    {
                        FileInfo Info = new FileInfo(FilePath);
                        // Two spaces separate last-write time, size in bytes and full path, e.g.
                        // "<time>  30  <path>" for a 30-byte file.
                        DataCenter.StrSnapshot.AppendLine(Info.LastWriteTime.ToString("yyyy/MM/dd HH:mm:ss", DataCenter.AssignCulture) +
                            "  " + Info.Length + "  " + Info.FullName);
                    }
                    WriteToLog(DataCenter.Path_Temp, Snapshot.Key, DataCenter.StrSnapshot);
                    LogExport("Snapshot of [" + Snapshot.Value + "] is exported to " + Snapshot.Key + ".");
                }
                catch (Exception ex)
                {
                    LogExport("Snapshot of [" + Snapshot.Value + "] is skipped : " + ex.Message);
                }
            }
        }

        //Export files
        internal static void ExportFiles()
        {
            // Key is the file name to write in the temporary folder and Value is the source path;
            // missing and oversized files are noted and skipped, the others copied with overwrite.
            foreach (KeyValuePair<string, string> ExtFile in DataCenter.Dict_ExtFiles)
            {
                try
                {
                    if (!File.Exists(ExtFile.Value))
                    {
                        LogExport("File [" + ExtFile.Value + "] is not found.");
                    }
                    else if (new FileInfo(ExtFile.Value).Length > DataCenter.MaxFileSize)
                    {
                        LogExport("File [" + ExtFile.Value + "] is skipped : larger than " + DataCenter.MaxFileSize + " bytes.");
                    }
                    else
                    {
                        File.Copy(ExtFile.Value, DataCenter.Path_Temp + ExtFile.Key, true);
                        LogExport("File [" + ExtFile.Value + "] is exported to " + ExtFile.Key + ".");
                    }
                }
                catch (Exception ex)
                {
                    LogExport("File [" + ExtFile.Value + "] is skipped : " + ex.Message);
                }
            }
        }

        //Write the content to the file, replacing an older one
        internal static void WriteToLog(string Path, string FileName, StringBuilder Content)
        {
            // Path and FileName are joined as plain strings, so Path must end with a separator; an
            // existing file of that name is replaced, and a failure is logged to StrLog instead of
            // thrown.
            try
            {
                // Creates the folder when absent and does nothing when it exists, so callers need
                // not prepare it.
                Directory.CreateDirectory(Path);
                File.WriteAllText(Path + FileName, Content.ToString());
            }
            catch (Exception ex)
            {
                LogExport("Write [" + Path + FileName + "] crash : " + ex.Message);
            }
        }

        //Zip the temporary folder to the desktop
        internal static bool Generate_ZipFile()
        {
            try
            {
                // Stored before zipping so that a crash message and anyone reading OutputFileName
                // afterwards use the same name; the stamp goes down to seconds.
                DataCenter.OutputFileName = "PELRAVEL_Log_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", DataCenter.AssignCulture) + ".zip";
                // The entries are paths relative to Path_Temp without the folder itself, so a file
                // at Logs\a.log inside it becomes an entry under Logs; an existing zip of the same
                // name throws and lands in the catch.
                ZipFile.CreateFromDirectory(DataCenter.Path_Temp, DataCenter.Path_Desktop + DataCenter.OutputFileName);
                return true;
            }
            catch (Exception ex)
            {
                LogExport("Zip [" + DataCenter.Path_Desktop + DataCenter.OutputFileName + "] crash : " + ex.Message);
                return false;
            }
        }

        //Delete the temporary folder
        internal static void ClearTemporary()
        {
            // Errors are ignored, so a file in use can leave part of the folder behind with no log
            // line.
            try
            {
                if (Directory.Exists(DataCenter.Path_Temp))
                {
                    Directory.Delete(DataCenter.Path_Temp, true);
                }
            }
            catch
            {

            }
        }
    }
}
