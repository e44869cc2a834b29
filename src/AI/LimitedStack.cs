using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AI
{
    /// <summary>
    /// Stack holding at most limit items; a push onto a full stack drops the oldest item.
    /// Enumeration runs from the newest item to the oldest, so ElementAt(0) is the top.
    /// </summary>
    public class LimitedStack<T> : IEnumerable<T>, ISaveLoad
    {
        private int limit;
        private List<T> items;

        public LimitedStack(int limit)
        {
            this.limit = limit;
            items = new List<T>();
        }

        public void Push(T item)
        {
            items.Insert(0, item);
            if (items.Count > limit)
                items.RemoveAt(items.Count - 1);
        }

        public T Pop()
        {
            T item = items[0];
            items.RemoveAt(0);
            return item;
        }

        public void Clear()
        {
            items.Clear();
        }

        public int Count { get { return items.Count; } }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region SAVE/LOAD
        public object Load(SerializationInfo info)
        {
            LimitedStack<T> ls = new LimitedStack<T>((int)info.GetValue("limit", typeof(int)));
            ls.items = (List<T>)info.GetValue("items", typeof(List<T>));
            return ls;
        }

        public void Save(SerializationInfo info)
        {
            info.AddValue("limit", limit);
            info.AddValue("items", items);
        }
        #endregion
    }
}
