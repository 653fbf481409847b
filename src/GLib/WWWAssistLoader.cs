/*
 * A MonoBehaviour host that runs a GUtFileLoaderWww's WaitFinish enumerator as a Unity coroutine.
 */
using UnityEngine;

namespace GLib
{
    public class WWWAssistLoader : MonoBehaviour
    { 
        public WWWAssistLoader()
        {
        }

        public void LoadWWW(GUtFileLoaderWww loader)
        {
            StartCoroutine(loader.WaitFinish());
        }
    }
}
