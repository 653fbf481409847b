using System;

namespace JaldeLio
{
    /// <summary>
    /// Base of the tables that hand each row, as its cells, to m_ParseEntry.
    /// </summary>
    public class GUtTableLoader
    {
        protected string m_sFileName;
        public Func<string[], bool> m_ParseEntry;

        public GUtTableLoader(string fn)
        {
            m_sFileName = fn;
        }

        /// <summary>
        /// The cell as an int, or df when it holds none.
        /// </summary>
        public static int ReadInt32(string s, int df)
        {
            int value;
            return int.TryParse(s, out value) ? value : df;
        }
    }
}
