/*
 * Exercises EX_Feature against a throwaway folder and real registry keys. Each test gets a fresh
 * instance whose constructor points DataCenter's temporary and desktop paths into a unique folder
 * under the system temp path and clears the shared StrLog; Dispose removes the registry keys the
 * tests create and the folder. The main test runs the whole collection, then opens the produced
 * zip to check each source's contents. Smaller tests cover program filtering, sources that are
 * missing, and the MTU range.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Xunit;

namespace DiagnosticTool.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so the constructor and Dispose bracket each
    /// test.
    /// </summary>
    public class FeatureTests : IDisposable
    {
        private const string UninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string AppxPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Appx\AppxAllUserStore\Applications\PELRAVEL.Center_2.0.1.0_x64__dt";
        private readonly string Root = Path.GetTempPath() + "DT_" + Guid.NewGuid().ToString("N") + "\\";

        public FeatureTests()
        {
            Directory.CreateDirectory(Root);
            // DataCenter is static, so these assignments redirect every export in the test;
            // Path_Temp ends in a separator because EX_Feature appends names to it directly.
            DataCenter.Path_Temp = Root + "Temp\\";
            DataCenter.Path_Desktop = Root + "Desktop\\";
            Directory.CreateDirectory(DataCenter.Path_Temp);
            Directory.CreateDirectory(DataCenter.Path_Desktop);
            // StrLog is static and would otherwise still hold lines from earlier tests.
            DataCenter.StrLog.Clear();
        }

        public void Dispose()
        {
            // Passing false makes a missing key no error, so the same cleanup works whichever test
            // ran.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\DiagnosticToolTest", false);
            Registry.LocalMachine.DeleteSubKeyTree(AppxPath, false);
            EX_Registry.DeleteSubKeyTree("", "DT_Module");
            foreach (string Entry in new[] { "DT_Kept", "DT_ByPublisher", "DT_ByName", "DT_NoName" })
            {
                Registry.LocalMachine.DeleteSubKeyTree(UninstallPath + Entry, false);
            }
            // Removes the temporary, desktop and source folders together with the zip.
            Directory.Delete(Root, true);
        }

        private string WriteFile(string FilePath, int Size)
        {
            // Parent folders are created first; writing Size 'x' characters gives a file of Size
            // bytes, which the size checks rely on.
            Directory.CreateDirectory(Path.GetDirectoryName(Root + FilePath));
            File.WriteAllText(Root + FilePath, new string('x', Size));
            return Root + FilePath;
        }

        private static string ReadEntry(ZipArchive Zip, string Name)
        {
            ZipArchiveEntry Entry = Zip.GetEntry(Name);
            Assert.True(Entry != null, Name + " is not in the zip");
            using (StreamReader Reader = new StreamReader(Entry.Open()))
            {
                return Reader.ReadToEnd();
            }
        }

        [Fact]
        public void CollectLog_ZipsEverySource_AndRemovesTemp()
        {
            // With a limit of 100, big.log at 200 bytes must be skipped while small.log at 10 and
            // nested.log at 20 are copied.
            DataCenter.MaxFileSize = 100;
            WriteFile(@"Logs\small.log", 10);
            WriteFile(@"Logs\sub\nested.log", 20);
            WriteFile(@"Logs\big.log", 200);
            string str_Snapshot = WriteFile(@"Snap\a.bin", 30);
            WriteFile(@"Ext\ext.txt", 5);
            WriteFile("extra.txt", 7);
            DataCenter.Dict_LogPaths = new Dictionary<string, string> { { "Logs", Root + "Logs\\" } };
            DataCenter.Dict_SnapshotPaths = new Dictionary<string, string> { { "Snap.txt", Root + "Snap\\" } };
            DataCenter.Dict_ExtFolders = new Dictionary<string, string> { { "Ext", Root + "Ext\\" } };
            DataCenter.Dict_ExtFiles = new Dictionary<string, string> { { "extra.txt", Root + "extra.txt" } };
            DataCenter.Dict_RegPaths = new Dictionary<string, string> { { "Reg.txt", @"SOFTWARE\DiagnosticToolTest\Job" } };

            // Job gets a string, a DWORD and a binary value plus a Child key, so the dump covers
            // each value format and the recursion.
            EX_Registry.SetExternKeyValue(@"SOFTWARE\DiagnosticToolTest\Job", "Str", "hello", RegistryValueKind.String);
            EX_Registry.SetExternKeyValue(@"SOFTWARE\DiagnosticToolTest\Job", "Num", 42, RegistryValueKind.DWord);
            EX_Registry.SetExternKeyValue(@"SOFTWARE\DiagnosticToolTest\Job", "Bin", new byte[] { 1, 2, 171 }, RegistryValueKind.Binary);
            EX_Registry.SetExternKeyValue(@"SOFTWARE\DiagnosticToolTest\Job\Child", "Inner", "deep", RegistryValueKind.String);
            // Gives the package step a full name that passes its filter, the module step a Version
            // value and the program step one uninstall entry.
            EX_Registry.SetExternKeyValue(AppxPath, "Path", "dt", RegistryValueKind.String);
            EX_Registry.SetKeyValue("DT_Module", "Version", "3.1", RegistryValueKind.String);
            EX_Registry.SetExternKeyValue(UninstallPath + "DT_Kept", "DisplayName", "DT Kept Tool", RegistryValueKind.String);
            EX_Registry.SetExternKeyValue(UninstallPath + "DT_Kept", "DisplayVersion", "1.2", RegistryValueKind.String);
            EX_Registry.SetExternKeyValue(UninstallPath + "DT_Kept", "Publisher", "Tester", RegistryValueKind.String);

            // Points the event log store at a folder under Root, then writes a warning with event
            // id 1234 and a two-line message.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Root.TrimEnd('\\') + "/Events");
            EventLog.CreateEventSource("DiagnosticToolTest", "Application");
            EventLog.WriteEntry("DiagnosticToolTest", "Tool event\nsecond line", EventLogEntryType.Warning, 1234);

            // The same sequence as MainWindow.T_Run
            EX_Feature.ParseMTU("127.0.0.1", 100, 1000, 65500);
            // Resets the elapsed-time base after the MTU probe.
            EX_Feature.DiffTick = DateTime.Now.Ticks;
            EX_Feature.DetectUserInfo();
            EX_Feature.ParseUWPVer();
            EX_Feature.ParseModuleVer();
            EX_Feature.ParsePlatformInfo();
            EX_Feature.ParsePrograms(new string[] { "microsoft" }, new string[] { "microsoft" });
            EX_Feature.ParseNetworkConnectInfo();
            EX_Feature.ExportEventViewer();
            EX_Feature.ExportRegData();
            EX_Feature.ExportLog();
            EX_Feature.ExportSnapshot();
            EX_Feature.ExportFolders();
            EX_Feature.ExportFiles();
            EX_Feature.WriteToLog(DataCenter.Path_Temp, "ToolLog.txt", DataCenter.StrLog);
            Assert.True(EX_Feature.Generate_ZipFile());
            // Must run after the zip; the temporary folder has to be gone while the zip remains.
            EX_Feature.ClearTemporary();

            Assert.False(Directory.Exists(DataCenter.Path_Temp));
            using (ZipArchive Zip = ZipFile.OpenRead(DataCenter.Path_Desktop + DataCenter.OutputFileName))
            {
                string str_ToolLog = ReadEntry(Zip, "ToolLog.txt");
                Assert.Contains("  User name : " + Environment.UserName, str_ToolLog);
                // Mono's registry keeps key names in lower case.
                Assert.Contains("  PELRAVEL.Center : 2.0.1.0", str_ToolLog, StringComparison.OrdinalIgnoreCase);
                Assert.Contains("  DT_Module : 3.1", str_ToolLog, StringComparison.OrdinalIgnoreCase);
                Assert.Contains("  DT Kept Tool | 1.2 | Tester", str_ToolLog);
                // The platform step is expected to end in its crash line, while the steps after it
                // still write theirs.
                Assert.Contains("  Platform information crash :", str_ToolLog);
                // The loopback adapter appears under the name lo.
                Assert.Contains("  Name : lo", str_ToolLog);
                Assert.Contains("big.log] is skipped : larger than 100 bytes.", str_ToolLog);

                // The first line of Reg.txt is the header of the requested key; TrimEnd drops a
                // trailing "\r".
                Assert.Equal("[HKEY_LOCAL_MACHINE\\SOFTWARE\\DiagnosticToolTest\\Job]", ReadEntry(Zip, "Reg.txt").Split('\n')[0].TrimEnd());
                Assert.Contains("\"Str\" = hello", ReadEntry(Zip, "Reg.txt"));
                Assert.Contains("\"Num\" = 42", ReadEntry(Zip, "Reg.txt"));
                // Bytes 1, 2 and 171 print as "01-02-AB".
                Assert.Contains("\"Bin\" = 01-02-AB", ReadEntry(Zip, "Reg.txt"));
                Assert.Contains("[HKEY_LOCAL_MACHINE\\SOFTWARE\\DiagnosticToolTest\\Job\\Child]", ReadEntry(Zip, "Reg.txt"), StringComparison.OrdinalIgnoreCase);
                Assert.Contains("\"Inner\" = deep", ReadEntry(Zip, "Reg.txt"));

                // Entries keep the folder layout and the written sizes; big.log must be absent
                // because it is over the limit.
                Assert.Equal(10, ReadEntry(Zip, "Logs/small.log").Length);
                Assert.Equal(20, ReadEntry(Zip, "Logs/sub/nested.log").Length);
                Assert.Null(Zip.GetEntry("Logs/big.log"));
                // The snapshot line is a timestamp, two spaces, the size 30, two spaces, then the
                // path ending in a.bin.
                Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d  30  .*a\.bin", ReadEntry(Zip, "Snap.txt"));
                Assert.Equal(5, ReadEntry(Zip, "Ext/ext.txt").Length);
                Assert.Equal(7, ReadEntry(Zip, "extra.txt").Length);
                // The line break in the message became a space, and the event id prints as 1234.
                Assert.Contains("Warning | DiagnosticToolTest | 1234 | Tool event second line", ReadEntry(Zip, "EventViewer_Application.txt"));
            }
        }

        /// <summary>
        /// DT_ByPublisher is dropped by its upper-case publisher, DT_ByName by its display name and
        /// DT_NoName for having no DisplayName; DT_Kept has no version or publisher, so its line
        /// has empty fields.
        /// </summary>
        [Fact]
        public void ParsePrograms_LeavesOutExcludedPublishersAndNames()
        {
            EX_Registry.SetExternKeyValue(UninstallPath + "DT_Kept", "DisplayName", "DT Kept Tool", RegistryValueKind.String);
            EX_Registry.SetExternKeyValue(UninstallPath + "DT_ByPublisher", "DisplayName", "DT Publisher Tool", RegistryValueKind.String);
            EX_Registry.SetExternKeyValue(UninstallPath + "DT_ByPublisher", "Publisher", "MICROSOFT Corporation", RegistryValueKind.String);
            EX_Registry.SetExternKeyValue(UninstallPath + "DT_ByName", "DisplayName", "DT Microsoft Runtime", RegistryValueKind.String);
            EX_Registry.SetExternKeyValue(UninstallPath + "DT_NoName", "Publisher", "DT Nameless", RegistryValueKind.String);

            EX_Feature.ParsePrograms(new string[] { "microsoft" }, new string[] { "microsoft" });

            string str_Log = DataCenter.StrLog.ToString();
            Assert.Contains("  DT Kept Tool |  | ", str_Log);
            Assert.DoesNotContain("DT Publisher Tool", str_Log);
            Assert.DoesNotContain("DT Microsoft Runtime", str_Log);
            Assert.DoesNotContain("DT Nameless", str_Log);
        }

        /// <summary>
        /// Every source is missing except one log folder, which must still be copied.
        /// </summary>
        [Fact]
        public void MissingSources_AreLogged_AndOthersStillExport()
        {
            DataCenter.MaxFileSize = 100;
            WriteFile(@"Logs\small.log", 10);
            DataCenter.Dict_RegPaths = new Dictionary<string, string> { { "None.txt", @"SOFTWARE\DiagnosticToolTest\None" } };
            DataCenter.Dict_LogPaths = new Dictionary<string, string> { { "None", Root + "None\\" }, { "Logs", Root + "Logs\\" } };
            DataCenter.Dict_SnapshotPaths = new Dictionary<string, string> { { "None.txt", Root + "None\\" } };
            DataCenter.Dict_ExtFiles = new Dictionary<string, string> { { "none.txt", Root + "none.txt" } };

            EX_Feature.ExportRegData();
            EX_Feature.ExportLog();
            EX_Feature.ExportSnapshot();
            EX_Feature.ExportFiles();

            string str_Log = DataCenter.StrLog.ToString();
            Assert.Contains(@"Registry [SOFTWARE\DiagnosticToolTest\None] is not found or empty, skipped.", str_Log);
            Assert.Contains("Folder [" + Root + "None\\] is not found.", str_Log);
            Assert.Contains("Snapshot folder [" + Root + "None\\] is not found.", str_Log);
            Assert.Contains("File [" + Root + "none.txt] is not found.", str_Log);
            Assert.True(File.Exists(DataCenter.Path_Temp + "Logs\\small.log"));
            // A missing registry key must produce no file at all.
            Assert.False(File.Exists(DataCenter.Path_Temp + "None.txt"));
        }

        /// <summary>
        /// With payload bounds 100 and 1400 the logged value must lie between 128 and 1428 after
        /// adding 28; a "not found" line has no number, so parsing it fails and the test with it.
        /// </summary>
        [Fact]
        public void ParseMTU_LogsAnMtuInsideItsBounds()
        {
            EX_Feature.ParseMTU("127.0.0.1", 100, 1000, 1400);

            int MTU = int.Parse(Regex.Match(DataCenter.StrLog.ToString(), @"MTU of 127\.0\.0\.1 : (\d+)").Groups[1].Value);
            Assert.InRange(MTU, 100 + 28, 1400 + 28);
        }
    }
}
