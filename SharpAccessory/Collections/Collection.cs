using System;
using System.Collections;
using System.Collections.Generic;

namespace SharpAccessory.Collections
{
    /// <summary>
    /// Represents a changeable, ordered collection whose changing members can be overridden.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    [Serializable]
    public class Collection<T> : IEnumerable<T>
    {
        #region Fields

        /// <summary>
        /// Stores the elements.
        /// </summary>
        private List<T> items;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of elements.
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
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
        /// Initializes a new, empty instance of the <see cref="Collection{T}"/> class.
        /// </summary>
        public Collection()
        {
            items = new List<T>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds an element to the end of the collection.
        /// </summary>
        /// <param name="item">The element to add.</param>
        public virtual void Add(T item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Adds elements to the end of the collection.
        /// </summary>
        /// <param name="items">The elements to add.</param>
        public virtual void AddRange(T[] items)
        {
            Accessory.EnsureNotNull("items", items);
            this.items.AddRange(items);
        }

        /// <summary>
        /// Removes all elements.
        /// </summary>
        public virtual void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Inserts an element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the new element.</param>
        /// <param name="item">The element to insert.</param>
        public virtual void Insert(int index, T item)
        {
            items.Insert(index, item);
        }

        /// <summary>
        /// Removes the first occurrence of an element.
        /// </summary>
        /// <param name="item">The element to remove.</param>
        public virtual void Remove(T item)
        {
            items.Remove(item);
        }

        /// <summary>
        /// Removes the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element.</param>
        public virtual void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        /// <summary>
        /// Gets the index of the first occurrence of an element.
        /// </summary>
        /// <param name="item">The element to search.</param>
        /// <returns>The zero-based index, or -1 if the element is not in the collection.</returns>
        public int IndexOf(T item)
        {
            return items.IndexOf(item);
        }

        /// <summary>
        /// Copies the elements to a new array.
        /// </summary>
        /// <returns>An array that contains the elements.</returns>
        public T[] ToArray()
        {
            return items.ToArray();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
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
