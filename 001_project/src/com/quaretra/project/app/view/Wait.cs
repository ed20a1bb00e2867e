using System;
using System.Collections;
using UnityEngine;
using com.quaretra.project.app.control.based;

namespace com.quaretra.project.app.view
{
    /// <summary>
    /// A wait that calls its handler once a frame, from the next frame, until the handler stops it or its timeout
    /// passes.
    /// </summary>
    public static class Wait
    {
        /// <summary>
        /// What the handler gets: the seconds waited so far and the timeout.
        /// </summary>
        public class Data
        {
            public float time;
            public float timeout;
            internal bool isStopped;
        }

        ////////////////////////////////////////////////////////////
        #region Interface
        /// <summary>
        /// isRealtime counts the seconds on the real clock instead of the game's.
        /// </summary>
        public static Data ActiveWithProgress(float timeout, bool isRealtime, Action<Data> progress)
        {
            Data data = new Data { timeout = timeout };

            CoroutineTaskManager.AddTask(Run(data, isRealtime, progress));

            return data;
        }

        public static void Stop(Data data)
        {
            data.isStopped = true;
        }
        #endregion
        ////////////////////////////////////////////////////////////

        private static IEnumerator Run(Data data, bool isRealtime, Action<Data> progress)
        {
            float start = Now(isRealtime);

            while (!data.isStopped && data.time < data.timeout)
            {
                data.time = Now(isRealtime) - start;

                progress(data);

                yield return null;
            }
        }

        private static float Now(bool isRealtime)
        {
            return isRealtime ? Time.realtimeSinceStartup : Time.time;
        }
    }
}
