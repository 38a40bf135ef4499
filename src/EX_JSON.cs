using Newtonsoft.Json;

namespace DiagnosticTool
{
    /// <summary>
    /// JSON helpers over Newtonsoft.Json.
    /// </summary>
    internal static class EX_JSON
    {
        //Parse the JSON text into T
        internal static T JSONDeSerializer<T>(string JSONString)
        {
            return JsonConvert.DeserializeObject<T>(JSONString);
        }
    }
}
