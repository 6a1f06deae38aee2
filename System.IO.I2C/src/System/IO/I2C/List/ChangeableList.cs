/*
 * A generic list that keeps its items in an inner List<T> and reports changes through events.
 * Adding, inserting or replacing an item raises ItemAdded, and removing or replacing one raises
 * ItemRemoved, each with the item's index. After each of those events, Changed is raised with null
 * arguments. Subscriptions are stored in delegate fields and updated with a lock-free
 * compare-and-swap loop. Any exception thrown by a handler is caught and dropped, so a mutation
 * never fails because of a subscriber.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace System.IO.I2C.List
{
    public class ChangeableList<T> : IList<T>, IChangeable
    {
        #region EventHandler

        private EventHandler changed;

        private ItemEventHandler<T> itemAdded;
        private ItemEventHandler<T> itemRemoved;


        /// <summary>
        /// Delegates are immutable, so subscribing builds a new combined delegate; CompareExchange
        /// stores it only if the field still holds the one read, otherwise another thread changed
        /// it meanwhile and the loop retries with the fresh value.
        /// </summary>
        public event EventHandler Changed
        {
            add
            {
                EventHandler original_handler;
                EventHandler modified_handler;
                do
                {
                    original_handler = this.changed;
                    modified_handler = original_handler + value;
                } while (original_handler !=
                Interlocked.CompareExchange(ref this.changed, modified_handler, original_handler));
            }

            remove
            {
                EventHandler original_handler;
                EventHandler modified_handler;
                do
                {
                    original_handler = this.changed;
                    modified_handler = original_handler - value;
                } while (original_handler !=
                Interlocked.CompareExchange(ref this.changed, modified_handler, original_handler));
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap retry loop as Changed, on the itemAdded field.
        /// </summary>
        public event ItemEventHandler<T> ItemAdded
        {
            add
            {
                ItemEventHandler<T> original_handler;
                ItemEventHandler<T> modified_handler;
                do
                {
                    original_handler = this.itemAdded;
                    modified_handler = original_handler + value;
                } while (original_handler !=
                Interlocked.CompareExchange(ref this.itemAdded, modified_handler, original_handler));
            }

            remove
            {
                ItemEventHandler<T> original_handler;
                ItemEventHandler<T> modified_handler;
                do
                {
                    original_handler = this.itemAdded;
                    modified_handler = original_handler - value;
                } while (original_handler !=
                Interlocked.CompareExchange(ref this.itemAdded, modified_handler, original_handler));
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap retry loop as Changed, on the itemRemoved field.
        /// </summary>
        public event ItemEventHandler<T> ItemRemoved
        {
            add
            {
                ItemEventHandler<T> original_handler;
                ItemEventHandler<T> modified_handler;
                do
                {
                    original_handler = this.itemRemoved;
                    modified_handler = original_handler + value;
                } while (original_handler !=
                Interlocked.CompareExchange(ref this.itemRemoved, modified_handler, original_handler));
            }

            remove
            {
                ItemEventHandler<T> original_handler;
                ItemEventHandler<T> modified_handler;
                do
                {
                    original_handler = this.itemRemoved;
                    modified_handler = original_handler - value;
                } while (original_handler !=
                Interlocked.CompareExchange(ref this.itemRemoved, modified_handler, original_handler));
            }
        }

        #endregion

        /// <summary>
        /// Subclasses can modify this list directly, but such changes raise no events.
        /// </summary>
        protected List<T> list = new List<T>();

        public virtual T this[int index]
        {
            get
            {
                return this.list[index];
            }

            // Replacing an item raises ItemRemoved for the old value, then ItemAdded for the new
            // one, both at the same index; an out-of-range index throws from the read before any
            // event fires.
            set
            {
                this.OnItemRemoved(this, new ItemEventArgs<T>(index, this.list[index]));
                this.list[index] = value;
                this.OnItemAdded(this, new ItemEventArgs<T>(index, this.list[index]));
            }
        }

        public virtual int Count
        {
            get
            {
                return this.list.Count;
            }
        }

        /// <summary>
        /// The wrapped List&lt;T&gt; reports false here.
        /// </summary>
        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return ((ICollection<T>)this.list).IsReadOnly;
            }
        }

        public virtual int IndexOf(T item)
        {
            return this.list.IndexOf(item);
        }

        /// <summary>
        /// The event fires after insertion, so the reported index already points to the new item.
        /// </summary>
        public virtual void Insert(int index, T item)
        {
            this.list.Insert(index, item);
            this.OnItemAdded(this, new ItemEventArgs<T>(index, this.list[index]));
        }

        /// <summary>
        /// Unlike Remove and Clear, the event fires before the item is taken out, so handlers still
        /// see it at the given index.
        /// </summary>
        public virtual void RemoveAt(int index)
        {
            T item = this.list[index];

            this.OnItemRemoved(this, new ItemEventArgs<T>(index, item));
            this.list.RemoveAt(index);
        }

        public virtual void Add(T item)
        {
            this.list.Add(item);
            // The new item sits at Count - 1; for example, adding to a list of 3 items reports
            // index 3.
            this.OnItemAdded(this, new ItemEventArgs<T>(this.list.Count - 1, item));
        }

        /// <summary>
        /// There is no batching: each item is added and announced separately, so Changed also fires
        /// once per item.
        /// </summary>
        public virtual void AddRange(IEnumerable<T> collection)
        {
            foreach (T item in collection)
            {
                this.list.Add(item);
                this.OnItemAdded(this, new ItemEventArgs<T>(this.list.Count - 1, item));
            }
        }

        /// <summary>
        /// Items are removed from the front one at a time, so every event reports index 0; for
        /// example, clearing [a, b] reports (0, a) and then (0, b).
        /// </summary>
        public virtual void Clear()
        {
            while (this.list.Count > 0)
            {
                T item = this.list[0];

                this.list.RemoveAt(0);
                this.OnItemRemoved(this, new ItemEventArgs<T>(0, item));
            }
        }

        public virtual bool Contains(T item)
        {
            return this.list.Contains(item);
        }

        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            this.list.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// The index is read before removal because the item can no longer be found afterwards;
        /// List.Remove takes out the first match, which is the same element IndexOf located.
        /// </summary>
        public virtual bool Remove(T item)
        {
            int index = this.list.IndexOf(item);
            bool found = this.list.Remove(item);

            if (found)
            {
                this.OnItemRemoved(this, new ItemEventArgs<T>(index, item));
            }

            return found;
        }

        /// <summary>
        /// This enumerates the inner list directly, so changing the list during enumeration throws,
        /// as it does for List&lt;T&gt;.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }


        /// <summary>
        /// The delegate is copied to a local first so a concurrent unsubscribe cannot null it
        /// between the check and the call. If an ItemAdded handler throws, the catch also skips
        /// Changed for this event.
        /// </summary>
        protected virtual void OnItemAdded(object sender, ItemEventArgs<T> args)
        {
            try
            {
                ItemEventHandler<T> handler = this.itemAdded;
                if (handler != null)
                {
                    handler(sender, args);
                }

                EventHandler changedHandler = this.changed;
                if (changedHandler != null)
                {
                    changedHandler(sender, null);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Works like OnItemAdded: if an ItemRemoved handler throws, Changed is skipped for this
        /// event.
        /// </summary>
        protected virtual void OnItemRemoved(object sender, ItemEventArgs<T> args)
        {
            try
            {
                ItemEventHandler<T> handler = this.itemRemoved;
                if (handler != null)
                {
                    handler(sender, args);
                }

                EventHandler changedHandler = this.changed;
                if (changedHandler != null)
                {
                    changedHandler(sender, null);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Raises only Changed, and passes null instead of the args it receives, as the item-event
        /// methods do.
        /// </summary>
        protected virtual void OnChanged(object sender, EventArgs args)
        {
            try
            {
                EventHandler handler = this.changed;
                if (handler != null)
                {
                    handler(sender, null);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
