// Stand-in for the Ext framework's garbage-free lists: one array that grows only when it is full.
using System;
using System.Collections.Generic;

namespace Ext.Collection.AntiGC
{
    public class FastArray<T>
    {
        private T[] items;

        public FastArray(int capacity) : this(capacity, 0)
        {
        }

        /// <summary>A list of <paramref name="count"/> default entries, ready to be set by index.</summary>
        public FastArray(int capacity, int count)
        {
            items = new T[Math.Max(capacity, count)];
            Count = count;
        }

        public int Count { get; private set; }

        public T this[int index]
        {
            get
            {
                Check(index);
                return items[index];
            }
            set
            {
                Check(index);
                items[index] = value;
            }
        }

        public void Add(T item)
        {
            if (Count == items.Length)
            {
                Array.Resize(ref items, Math.Max(4, Count * 2));
            }
            items[Count++] = item;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            Array.Copy(items, index + 1, items, index, Count - index - 1);
            items[--Count] = default(T);
            return true;
        }

        public int IndexOf(T item)
        {
            for (int i = 0; i < Count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(items[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        private void Check(int index)
        {
            if (index < 0 || index >= Count)
            {
                throw new IndexOutOfRangeException();
            }
        }
    }

    public class FastValueArray<T> : FastArray<T> where T : struct
    {
        public FastValueArray(int capacity) : base(capacity)
        {
        }
    }
}
