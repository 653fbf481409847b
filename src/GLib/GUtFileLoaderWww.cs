using System.Collections;

namespace GLib
{
    /// <summary>
    /// A file loaded through WWW; WWWAssistLoader runs its wait as a coroutine.
    /// </summary>
    public class GUtFileLoaderWww
    {
        public IEnumerator WaitFinish()
        {
            throw new System.NotImplementedException();
        }
    }
}
