/*
 * Creates or replaces a component of type T on a single GameObject named MONO_PROXY, which is
 * hidden and not saved, and hands the new component back through the ref parameter.
 */
using UnityEngine;

namespace EltaDex.Utils
{
    public class MonoProxy
    {
        private static string MONO_PROXY_ID = "MONO_PROXY";

        public static void Create<T> (ref T proxy) where T : MonoBehaviour
        {
            GameObject proxyContainer = GameObject.Find(MONO_PROXY_ID);
            if (proxyContainer != null)
            {
                proxy = proxyContainer.GetComponent<T>();
                // Destroy is deferred until the end of the frame, so the old and new components
                // exist together briefly.
                if (proxy != null) GameObject.Destroy(proxy);
                proxy = proxyContainer.AddComponent<T>();
                return;
            } else
            {
                proxyContainer = new GameObject();
                proxyContainer.name = MONO_PROXY_ID;
                proxyContainer.hideFlags = HideFlags.HideAndDontSave;
                proxy = proxyContainer.AddComponent<T>();
            }
        }
    }
}
