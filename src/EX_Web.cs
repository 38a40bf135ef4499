using System;
using System.Net;
using System.Text;

namespace DiagnosticTool
{
    /// <summary>
    /// Web helpers.
    /// </summary>
    internal static class EX_Web
    {
        //Get the body of the URL by HTTP GET
        internal static bool GetResponse(string Url, out string Result)
        {
            try
            {
                using (WebClient Client = new WebClient())
                {
                    Client.Encoding = Encoding.UTF8;
                    // No network, an unknown host and an HTTP error status all throw here.
                    Result = Client.DownloadString(Url);
                }
                return true;
            }
            catch (Exception)
            {
                Result = "";
                return false;
            }
        }
    }
}
