// Plays Unity's part for the stand-in: each Step is one frame. It advances Time, then, over every active object,
// calls Start once for each enabled script that has not started, then Update, LateUpdate and one OnGUI pass.
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            foreach (var behaviour in Enabled())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Invoke("Start");
                }
            }
            foreach (var behaviour in Enabled())
            {
                behaviour.Invoke("Update");
            }
            foreach (var behaviour in Enabled())
            {
                behaviour.Invoke("LateUpdate");
            }
            GUIPass.Begin();
            foreach (var behaviour in Enabled())
            {
                behaviour.Invoke("OnGUI");
            }
            GUIPass.End();
        }

        private static MonoBehaviour[] Enabled()
        {
            return GameObject.all.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.Behaviours)
                .Where(behaviour => behaviour.enabled && !behaviour.destroyed)
                .ToArray();
        }
    }
}
