// Stand-in for frame8's Optimized ScrollView Adapter utilities: a list whose items are made on first read.
using System;
using System.Collections.Generic;

namespace frame8.ScrollRectItemsAdapter.Util
{
    /// <summary>A list of a given count whose item at an index is made by the creator the first time it is read.</summary>
    public class LazyList<T>
    {
        readonly Func<int, T> newValueCreator;
        readonly List<T> values = new List<T>();
        readonly List<bool> made = new List<bool>();

        public LazyList(Func<int, T> newValueCreator, int initialCount)
        {
            this.newValueCreator = newValueCreator;
            InitWithNewCount(initialCount);
        }

        public int Count => values.Count;

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= values.Count) throw new ArgumentOutOfRangeException(nameof(index));
                if (!made[index])
                {
                    values[index] = newValueCreator(index);
                    made[index] = true;
                }
                return values[index];
            }
            set
            {
                if (index < 0 || index >= values.Count) throw new ArgumentOutOfRangeException(nameof(index));
                values[index] = value;
                made[index] = true;
            }
        }

        /// <summary>Forgets every item and takes the new count; items are made again when read.</summary>
        public void InitWithNewCount(int newCount)
        {
            values.Clear();
            made.Clear();
            for (int i = 0; i < newCount; i++) { values.Add(default); made.Add(false); }
        }

        /// <summary>Inserts count not-yet-made items at index; the items after it move up.</summary>
        public void Insert(int index, int count)
        {
            if (index < 0 || index > values.Count) throw new ArgumentOutOfRangeException(nameof(index));
            for (int i = 0; i < count; i++) { values.Insert(index, default); made.Insert(index, false); }
        }
    }

    public interface ILazyListSimpleDataManager<T>
    {
        LazyList<T> Data { get; }
    }
}
