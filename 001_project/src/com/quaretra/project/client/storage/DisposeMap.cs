/*
 * Keeps a set of close actions for each tag, which Storage adds when it opens. DisposeAllByTag
 * runs every action under a tag once, then forgets the tag.
 */
using System;
using System.Collections.Generic;

namespace com.quaretra.project.client.storage
{
    /// <summary>
    /// The storages opened under each tag, so that one call closes them all.
    /// </summary>
    public static class DisposeMap
    {
        private static readonly Dictionary<string, HashSet<Action>> map = new Dictionary<string, HashSet<Action>>();

        internal static void Add(string tag, Action close)
        {
            HashSet<Action> closes;
            if (!map.TryGetValue(tag, out closes))
            {
                closes = new HashSet<Action>();
                map.Add(tag, closes);
            }
            // The set is a HashSet, and equal delegates count once. So reopening the same Storage
            // type under one tag still closes it a single time.
            closes.Add(close);
        }

        public static void DisposeAllByTag(string tag)
        {
            HashSet<Action> closes;
            if (map.TryGetValue(tag, out closes))
            {
                // The tag is removed before any action runs. A close that calls Add for that tag
                // then starts a new set instead of changing the one being walked.
                map.Remove(tag);
                foreach (var close in closes)
                {
                    close();
                }
            }
        }
    }
}
