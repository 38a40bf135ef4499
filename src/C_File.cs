using System;
using System.IO;

namespace DiagnosticTool
{
    /// <summary>
    /// File helpers.
    /// </summary>
    internal static class C_File
    {
        //Get the text of the file, "" when it is missing or cannot be read
        internal static string GetFileContent(string FilePath)
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    return File.ReadAllText(FilePath);
                }
            }
            catch (Exception)
            {

            }

            return "";
        }
    }
}
