/*
 * Checks the two ways the config text is obtained and read. One test writes a JSON file, reads it
 * with C_File.GetFileContent, parses it with EX_JSON.JSONDeSerializer into
 * Struct_DiagnosticTool_V2 and checks the empty result for a missing file. The other serves one
 * request from an HTTP listener on the loopback address and checks EX_Web.GetResponse both while
 * it listens and after it is gone.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace DiagnosticTool.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void ConfigFile_IsReadAndParsed_AndMissingFileReadsEmpty()
        {
            // A GUID in the name keeps parallel runs from sharing the file.
            string str_Path = Path.GetTempPath() + Guid.NewGuid().ToString("N") + "_DiagnosticTool_V2.txt";
            // Backslashes are escaped twice, once for C# and once for JSON, so "\\\\" in source
            // reaches the parser as "\\" and comes out as one backslash, which the asserts below
            // expect.
            File.WriteAllText(str_Path, "{ \"UpdateDate\": \"2026/12/01\", \"MaxFileSize\": 1024," +
                " \"RegPaths\": [[\"A.txt\", \"SOFTWARE\\\\A\"]], \"LogPaths\": [[\"Log\", \"{pf}\\\\Log\\\\\"]]," +
                " \"SnapshotPaths\": [], \"ExtFolders\": [], \"ExtFiles\": [[\"f.txt\", \"{sd}\\\\f.txt\"]] }");
            try
            {
                Struct_DiagnosticTool_V2 Config = EX_JSON.JSONDeSerializer<Struct_DiagnosticTool_V2>(C_File.GetFileContent(str_Path));

                Assert.Equal(1024, Config.MaxFileSize);
                Assert.Equal(new[] { "A.txt", @"SOFTWARE\A" }, Config.RegPaths[0]);
                Assert.Equal(new[] { "Log", @"{pf}\Log\" }, Config.LogPaths[0]);
                Assert.Equal(@"{sd}\f.txt", Config.ExtFiles[0][1]);
                Assert.Empty(Config.SnapshotPaths);
            }
            finally
            {
                // Runs even when an assert fails, so the file never outlives the test.
                File.Delete(str_Path);
            }

            // Once deleted, the missing file must read as "" rather than throw.
            Assert.Equal("", C_File.GetFileContent(str_Path));
        }

        [Fact]
        public void GetResponse_ReturnsBody_OrFalseWhenNothingListens()
        {
            // Binding port 0 lets the OS pick a free port; the listener is stopped at once so
            // HttpListener can take that port, and the URL ends with "/" because HttpListener
            // prefixes require it.
            TcpListener Port_Finder = new TcpListener(IPAddress.Loopback, 0);
            Port_Finder.Start();
            string str_Url = "http://127.0.0.1:" + ((IPEndPoint)Port_Finder.LocalEndpoint).Port + "/";
            Port_Finder.Stop();

            using (HttpListener Listener = new HttpListener())
            {
                Listener.Prefixes.Add(str_Url);
                Listener.Start();
                // The callback answers exactly one request with a fixed JSON body and then closes
                // the response.
                Listener.BeginGetContext(Result =>
                {
                    HttpListenerContext Context = Listener.EndGetContext(Result);
                    byte[] Body = Encoding.UTF8.GetBytes("{\"MaxFileSize\": 5}");
                    Context.Response.OutputStream.Write(Body, 0, Body.Length);
                    Context.Response.Close();
                }, null);

                Assert.True(EX_Web.GetResponse(str_Url + "DiagnosticTool_V2.txt", out string str_Result));
                Assert.Equal("{\"MaxFileSize\": 5}", str_Result);
            }

            // After the listener is disposed nothing listens on the port, so the request fails and
            // GetResponse returns false with an empty result.
            Assert.False(EX_Web.GetResponse(str_Url, out string str_None));
            Assert.Equal("", str_None);
        }
    }
}
