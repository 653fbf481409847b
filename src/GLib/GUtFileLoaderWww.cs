using System;
using System.Collections;
using UnityEngine;

namespace GLib
{
    /// <summary>
    /// A file loaded through WWW; WWWAssistLoader runs its wait as a coroutine, and the file's
    /// bytes, or its error, are handed on when the download ends.
    /// </summary>
    public class GUtFileLoaderWww
    {
        private readonly WWW m_www;
        private readonly Action<byte[]> m_onLoaded;
        private readonly Action<string> m_onError;

        public GUtFileLoaderWww(string url, Action<byte[]> onLoaded, Action<string> onError)
        {
            m_www = new WWW(url);
            m_onLoaded = onLoaded;
            m_onError = onError;
        }

        public IEnumerator WaitFinish()
        {
            yield return m_www;
            if (string.IsNullOrEmpty(m_www.error))
            {
                m_onLoaded(m_www.bytes);
            }
            else
            {
                m_onError(m_www.error);
            }
        }
    }
}
