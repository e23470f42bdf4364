using System;
using System.Collections;
using System.Collections.Generic;

namespace SharpAccessory.Collections
{
    /// <summary>
    /// Represents an ordered collection whose elements cannot be added or removed.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    [Serializable]
    public class ReadOnlyCollection<T> : IEnumerable<T>
    {
        #region Fields

        /// <summary>
        /// Stores the elements.
        /// </summary>
        private T[] items;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of elements.
        /// </summary>
        public int Count
        {
            get
            {
                return items.Length;
            }
        }

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element.</param>
        public T this[int index]
        {
            get
            {
                return items[index];
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyCollection{T}"/> class.
        /// </summary>
        /// <param name="items">The elements of the collection.</param>
        /// <param name="useBuffer">
        /// <c>true</c> to use <paramref name="items"/> itself as the internal buffer, which the caller
        /// must not change anymore; <c>false</c> to copy it.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="items"/> is null.</exception>
        public ReadOnlyCollection(T[] items, bool useBuffer)
        {
            Accessory.EnsureNotNull("items", items);
            this.items = useBuffer ? items : (T[]) items.Clone();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets whether an element is in the collection.
        /// </summary>
        /// <param name="item">The element to search.</param>
        /// <returns><c>true</c> if the element is in the collection; otherwise <c>false</c>.</returns>
        public virtual bool Contains(T item)
        {
            return Array.IndexOf(items, item) >= 0;
        }

        /// <summary>
        /// Sorts the elements in place.
        /// </summary>
        /// <param name="comparer">The comparer to use.</param>
        public virtual void Sort(IComparer<T> comparer)
        {
            Array.Sort(items, comparer);
        }

        /// <summary>
        /// Sorts a range of elements in place.
        /// </summary>
        /// <param name="index">The zero-based index of the range.</param>
        /// <param name="count">The length of the range.</param>
        /// <param name="comparer">The comparer to use.</param>
        public virtual void Sort(int index, int count, IComparer<T> comparer)
        {
            Array.Sort(items, index, count, comparer);
        }

        /// <summary>
        /// Sorts the elements in place.
        /// </summary>
        /// <param name="comparison">The comparison to use.</param>
        public virtual void Sort(Comparison<T> comparison)
        {
            Array.Sort(items, comparison);
        }

        /// <summary>
        /// Copies the elements to a new array.
        /// </summary>
        /// <returns>An array that contains the elements.</returns>
        public T[] ToArray()
        {
            return (T[]) items.Clone();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>) items).GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>The enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
