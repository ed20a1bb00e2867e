// Stand-in for the Ext framework's BroadcastTunnel: listeners registered under a key, each called when that key is notified.
using System;
using System.Collections.Generic;

namespace Ext.Event
{
    public static class BroadcastTunnel<TKey, TArgs>
    {
        private static readonly Dictionary<TKey, List<Action<TArgs>>> listeners = new Dictionary<TKey, List<Action<TArgs>>>();

        public static void Add(TKey key, Action<TArgs> listener)
        {
            List<Action<TArgs>> list;
            if (!listeners.TryGetValue(key, out list))
            {
                list = new List<Action<TArgs>>();
                listeners.Add(key, list);
            }
            list.Add(listener);
        }

        /// <summary>Calls the listeners of the key, in the order they were added, with the arguments.</summary>
        public static void Notify(TKey key, TArgs args)
        {
            List<Action<TArgs>> list;
            if (listeners.TryGetValue(key, out list))
            {
                foreach (var listener in list.ToArray())
                {
                    listener(args);
                }
            }
        }
    }
}
