using System;
using System.Collections;
using System.Collections.Generic;

namespace SysaLix.EVSLib.ConcurrentCollection
{
    /// <summary>
    /// A thread-safe stack of fixed capacity. A push onto a full stack drops the oldest item (and
    /// disposes it when it is IDisposable). Index 0 and enumeration start at the newest item.
    /// </summary>
    public class FixedSizeCircleStack<T> : IEnumerable<T>
    {
        private readonly T[] _items;
        private readonly object _lock = new object();
        private int _top = -1;
        private int _count;

        public FixedSizeCircleStack(int capacity)
        {
            if (capacity <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(capacity));
            }
            _items = new T[capacity];
        }

        public int Capacity => _items.Length;

        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return _count;
                }
            }
        }

        public void Push(T item)
        {
            T dropped = default(T);
            lock (_lock)
            {
                _top = (_top + 1) % _items.Length;
                if (_count == _items.Length)
                {
                    dropped = _items[_top];
                }
                else
                {
                    _count++;
                }
                _items[_top] = item;
            }
            (dropped as IDisposable)?.Dispose();
        }

        /// <summary>
        /// The newest item, or default(T) when the stack is empty.
        /// </summary>
        public T Pop()
        {
            lock (_lock)
            {
                if (_count == 0)
                {
                    return default(T);
                }
                T item = _items[_top];
                _items[_top] = default(T);
                _top = (_top - 1 + _items.Length) % _items.Length;
                _count--;
                return item;
            }
        }

        /// <summary>
        /// The item at the given depth (0 = newest), or default(T) beyond the items held.
        /// </summary>
        public T this[int index]
        {
            get
            {
                lock (_lock)
                {
                    if (index < 0 || index >= _count)
                    {
                        return default(T);
                    }
                    return _items[(_top - index + _items.Length) % _items.Length];
                }
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            T[] snapshot;
            lock (_lock)
            {
                snapshot = new T[_count];
                for (int i = 0; i < _count; i++)
                {
                    snapshot[i] = _items[(_top - i + _items.Length) % _items.Length];
                }
            }
            return ((IEnumerable<T>)snapshot).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
