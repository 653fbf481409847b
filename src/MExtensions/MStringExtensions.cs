using System.Collections.Generic;

namespace MExtensions
{
    /// <summary>
    /// MString's helpers called on plain strings.
    /// </summary>
    public static class MStringExtensions
    {
        public static List<string> ParseJsonToList(this string json)
        {
            return MString.ParseJsonToList(json);
        }
    }
}
