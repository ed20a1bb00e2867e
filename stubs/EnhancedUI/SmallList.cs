// Stand-in for EnhancedUI's SmallList: the list a scroller's delegate keeps its data in.
using System.Collections.Generic;

namespace EnhancedUI
{
    public class SmallList<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public void Add(T item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }
    }
}
