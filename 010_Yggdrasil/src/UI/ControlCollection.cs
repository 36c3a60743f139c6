using System;
using System.Collections.Generic;
using System.Linq;
using SolnoLix.Core.Extensions;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Class used to keep Control objects ordered. Used in the ContainerControl class.
    /// </summary>
    /// <typeparam name="TControl"></typeparam>
    public class ControlCollection<TControl> : IControlCollection, IEnumerable<Control>
        where TControl : Control
    {
        private readonly ContainerControl owner = null;

        private readonly List<TControl> items = new List<TControl>();

        public ControlCollection(ContainerControl owner)
        {
            this.owner = owner;

            if (owner != null)
            {
                // The owner's handlers are wired here, so every add or remove event raised below
                // reaches the container. A null owner gives a plain list with no container
                // notified.
                this.ControlAdded += owner.ControlAdded;
                this.ControlRemoved += owner.ControlRemoved;
            }
        }

        /// <summary>
        /// Event triggered when a control is added to the collection.
        /// </summary>
        public event EventHandler<ControlEventArgs> ControlAdded;

        /// <summary>
        /// Event triggered when a control is removed from the collection.
        /// </summary>
        public event EventHandler<ControlEventArgs> ControlRemoved;

        Control IControlCollection.this[int index]
        {
            get { return this[index]; }
            // The cast throws InvalidCastException if the value is not a TControl.
            set { this[index] = (TControl)value; }
        }

        Control IControlCollection.this[string key]
        {
            get { return this[key]; }
            set { this[key] = (TControl)value; }
        }

        protected List<TControl> Items { get { return this.items; } }
        public int Count { get { return this.Items.Count; } }
        public TControl this[int index] { get { return this.Items[index]; } set { this.Items[index] = value; } }

        /// <summary>
        /// Get a control by its name. Null if not found.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TControl this[string key]
        {
            get
            {
                // Get the index of the item by its key.
                var index = this.GetIndexByKey(key);

                // If we have a valid index, return the item for the index.
                // Otherwise, return null.
                return (index != -1) ? this.Items[index] : null;
            }
            // Assigning by name replaces the first control with that name or appends a new one.
            // Neither path sets Parent or raises ControlAdded.
            set
            {
                // Get the index of the item with the specified key.
                var index = this.GetIndexByKey(key);

                if (index == -1)
                    this.Items.Add(value);
                else
                    this.Items[index] = value;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IEnumerator<Control> IEnumerable<Control>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        void IControlCollection.Add(Control item)
        {
            this.Add((TControl)item);
        }

        bool IControlCollection.Remove(Control item)
        {
            // With "as", a control of another type becomes null instead of throwing.
            return this.Remove(item as TControl);
        }

        bool IControlCollection.Contains(Control item)
        {
            return this.Items.Contains(item as TControl);
        }

        /// <summary>
        /// This is a linear scan that returns the first match, so with duplicate names later
        /// controls are never found by key. Names are compared with string ==, so the match is
        /// ordinal and case-sensitive.
        /// </summary>
        protected int GetIndexByKey(string key)
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                // Get the key of the item.
                TControl item = this.Items[i];
                var itemKey = item.Name;

                // Check if the item contains the key to check for.
                if (itemKey == key)
                    return i;
            }

            // Nothing found: return negative 1.
            return -1;
        }

        /// <summary>
        /// Add a control to the collection.
        /// </summary>
        /// <param name="item"></param>
        public virtual Control Add(TControl item)
        {
            // Add the item to the list.
            this.Items.Add(item);

            // Update the owner and refresh the control.
            item.Parent = this.owner;
            // Parent is assigned before Refresh and before the event, so both the control's
            // refresh and the owner's handler see it attached.
            item.Refresh();

            // Fire control added event.
            if (this.ControlAdded != null)
                this.ControlAdded(this, new ControlEventArgs(item));

            return item;
        }

        /// <summary>
        /// remove an item from the container using its key.
        /// </summary>
        /// <param name="key"></param>
        public virtual bool Remove(string key)
        {
            // Find the index of the item with the specified key.
            int index = this.GetIndexByKey(key);

            // Check for an invalid index and return if necessary.
            if (index == -1)
                return false;

            // Remove the item from its owner and the collection.
            TControl itemToRemove = null;
            {
                // Parent is cleared before the control leaves the list. The event fires only after
                // RemoveAt, so handlers see the collection without it.
                var item = this.Items[index];
                {
                    item.Parent = null;
                    itemToRemove = this.Items[index];
                }

                this.Items.RemoveAt(index);
            }

            // Fire control removed event.
            if (this.ControlRemoved != null)
                this.ControlRemoved(this, new ControlEventArgs(itemToRemove));

            return true;
        }

        /// <summary>
        /// Remove an item from the container.
        /// </summary>
        /// <returns>True if successfully removed.</returns>
        public virtual bool Remove(TControl control)
        {
            if (this.Items.Remove(control))
            {
                // Remove parent.
                control.Parent = null;

                // Fire control removed event.
                if (this.ControlRemoved != null)
                    this.ControlRemoved(this, new ControlEventArgs(control));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Attempt to remove all items which match the predicate.
        /// </summary>
        /// <returns>Returns the amount of entries removed.</returns>
        public virtual int RemoveAll(Predicate<Control> predicate)
        {
            var count = 0;

            // The loop walks backwards so that RemoveAt only shifts indices that have already been
            // visited. Every match is removed, and one event is raised for each.
            for (var i = this.Items.Count - 1; i >= 0; i--)
            {
                var item = this.Items[i];

                if (predicate(item))
                {
                    this.Items.RemoveAt(i);

                    // Fire control removed event.
                    if (this.ControlRemoved != null)
                        this.ControlRemoved(this, new ControlEventArgs(item));

                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Remove the first item which matches the predicate.
        /// </summary>
        public virtual bool RemoveFirst(Predicate<Control> predicate)
        {
            // Loop all items.
            for (var i = 0; i < this.Items.Count; ++i)
            {
                // Returning straight after RemoveAt means the index shift never affects the loop.
                var item = this.Items[i];

                // Check if predicate returns true.
                if (!predicate(item))
                    continue;

                // Remove item.
                this.Items.RemoveAt(i);

                // Fire control removed event.
                if (this.ControlRemoved != null)
                    this.ControlRemoved(this, new ControlEventArgs(item));

                return true;
            }

            // Nothing was removed.
            return false;
        }

        /// <summary>
        /// Remove the last item which matches the predicate.
        /// </summary>
        public virtual bool RemoveLast(Predicate<Control> predicate)
        {
            // Loop all items.
            for (var i = this.Items.Count - 1; i >= 0; --i)
            {
                var item = this.Items[i];

                // Check if predicate returns true.
                if (!predicate(item))
                    continue;

                // Remove item.
                this.Items.RemoveAt(i);

                // Fire control removed event.
                if (this.ControlRemoved != null)
                    this.ControlRemoved(this, new ControlEventArgs(item));

                return true;
            }

            // Nothing was removed.
            return false;
        }

        public void Clear()
        {
            // Every control is detached before the list is emptied.
            foreach (var item in this.Items)
            {
                item.Parent = null;
            }

            // Clear the items list.
            this.Items.Clear();
        }

        public bool Contains(string key)
        {
            return this.GetIndexByKey(key) >= 0;
        }

        public bool Contains(TControl item)
        {
            return this.Items.Contains(item);
        }

        public Control Find(Predicate<Control> predicate)
        {
            foreach (var item in this.Items)
            {
                if (predicate.Invoke(item))
                    return item;
            }

            return null;
        }

        public TControl Find(Predicate<TControl> predicate)
        {
            foreach (var item in this.Items)
            {
                if (predicate.Invoke(item))
                    return item;
            }

            // TControl is constrained to Control, a reference type, so this returns null.
            return default(TControl);
        }

        /// <summary>
        /// Get the index of the specified control.
        /// </summary>
        public int IndexOf(TControl control)
        {
            return this.Items.IndexOf(control);
        }

        /// <summary>
        /// Get a sorted list of items in this collection.
        /// </summary>
        public List<TControl> Sort(Comparison<TControl> comparison = null)
        {
            // The sort works on a copy, so the stored order, which is the layout and enumeration
            // order, is left unchanged. By default it sorts by ascending Z. List.Sort is unstable,
            // so controls with equal Z may come out in any order.
            var newItems = new List<TControl>(this.Items);

            newItems.Sort(comparison ?? ((controlA, controlB) => controlA.Z.CompareTo(controlB.Z)));

            return newItems;
        }

        public IEnumerable<TControl2> Filter<TControl2>() where TControl2 : TControl
        {
            // Items that are not a TControl2 are skipped, so the result can be empty.
            return this.Where(item => item is TControl2).Select(item => item as TControl2);
        }

        public virtual IEnumerator<TControl> GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        public void ForEach(Action<Control> callback)
        {
            foreach (var item in this)
                callback.Invoke(item);
        }

        public void ForEach(Action<Control, int> callback)
        {
            var i = 0;

            foreach (var item in this)
            {
                callback.Invoke(item, i);
                // The index counts from 0 in enumeration order, which matches the collection's
                // indices.
                ++i;
            }
        }
    }
}
