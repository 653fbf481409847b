using System.Globalization;

namespace JaldeLio.Table
{
    /// <summary>
    /// One row of a table, read from its cells by Serialize.
    /// </summary>
    public abstract class GUtTableEntry
    {
        public abstract void Serialize(string[] row);

        protected static T Convert<T>(string s)
        {
            return (T)System.Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
