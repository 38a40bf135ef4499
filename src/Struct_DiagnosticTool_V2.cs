using System.Collections.Generic;

namespace DiagnosticTool
{
    /// <summary>
    /// The JSON config DiagnosticTool_V2.txt. Each list entry is a [name, path] pair.
    /// </summary>
    public class Struct_DiagnosticTool_V2
    {
        public string UpdateDate { get; set; }
        public int MaxFileSize { get; set; }
        public List<List<string>> RegPaths { get; set; }
        public List<List<string>> LogPaths { get; set; }
        public List<List<string>> SnapshotPaths { get; set; }
        public List<List<string>> ExtFolders { get; set; }
        public List<List<string>> ExtFiles { get; set; }
    }
}
