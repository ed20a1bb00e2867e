using System;
using System.Collections.Generic;

namespace com.quaretra.project.client.storage
{
    /// <summary>
    /// The values of one kind, each with its key, in the order they were opened; walked from First.
    /// Opening again replaces them. DisposeMap.DisposeAllByTag closes it by the tag it was opened under.
    /// </summary>
    public static class Storage<TKey, TValue>
    {
        private static LinkedList<KeyValuePair<TKey, TValue>> list = new LinkedList<KeyValuePair<TKey, TValue>>();

        public static int Count { get { return list.Count; } }

        public static LinkedListNode<KeyValuePair<TKey, TValue>> First { get { return list.First; } }

        public static void Open(IEnumerable<TValue> values, Func<TValue, TKey> keyOf, string tag)
        {
            var opened = new LinkedList<KeyValuePair<TKey, TValue>>();
            if (values != null)
            {
                foreach (var value in values)
                {
                    opened.AddLast(new KeyValuePair<TKey, TValue>(keyOf(value), value));
                }
            }
            list = opened;
            DisposeMap.Add(tag, Close);
        }

        private static void Close()
        {
            list = new LinkedList<KeyValuePair<TKey, TValue>>();
        }
    }
}
