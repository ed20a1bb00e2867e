using UnityEngine;

namespace com.quaretra.project.app.view
{
    /// <summary>
    /// The indicator shown over the screen while the game waits for a request or a download.
    /// </summary>
    public class LoadingIndicator : MonoBehaviour
    {
        private static LoadingIndicator instance;

        public static void Active()
        {
            if (instance == null)
            {
                instance = Prefab.Instantiate<LoadingIndicator>();
            }
            instance.gameObject.SetActive(true);
        }

        public static void Complete()
        {
            if (instance != null)
            {
                instance.gameObject.SetActive(false);
            }
        }
    }
}
