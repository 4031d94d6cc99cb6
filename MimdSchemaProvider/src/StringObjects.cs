/*
 * Holds a bindable list of StringObject items with case-insensitive lookup, checks for validity
 * and dirtiness across all items, and a deep copy. Changes raised by the BindingList base pass
 * through OnListChanged, which relays adds, deletes and item changes to the handlers on
 * CollectionChangedEvent.
 */
using System;
using System.ComponentModel;

namespace MimdSchemaProvider
{
    public class StringObjects : BindingList<StringObject>, ICloneable
    {
        /// <summary>
        /// A public delegate field rather than an event; OnCollectionChanged invokes it with the
        /// list itself as sender.
        /// </summary>
        public EventHandler CollectionChangedEvent;

        public StringObjects()
        { }

        /// <summary>
        /// Returns the first item whose Value equals s by ordinal comparison that ignores case, so
        /// "ABC" finds "abc"; a null s or no match gives null.
        /// </summary>
        public StringObject GetItem(string s)
        {
            StringObject member = null;

            if (s != null)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (string.Compare(s, Items[i].Value, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        member = Items[i];
                        break;
                    }
                }

            }
 
            return member;
        }

        /// <summary>
        /// True for an empty list; stops at the first item whose IsValid is false.
        /// </summary>
        public bool GetIsValid()
        {
            bool result = true;

            for (int i = 0; i < Items.Count; i++)
            {
                if (!Items[i].IsValid)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// False for an empty list; true as soon as any item reports IsDirty.
        /// </summary>
        public bool GetIsDirty()
        {
            bool result = false;

            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].IsDirty)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        public void ClearIsDirty()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].IsDirty = false;
            }
        }

        public bool Exists(string s)
        {
            bool result = false;

            StringObject item = GetItem(s);

            if (item != null)
            {
                result = true;
            }

            return result;
        }
        internal void OnCollectionChanged(object sender, EventArgs e)
        {
            var handler = CollectionChangedEvent;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);

            // Other change kinds, such as Reset or ItemMoved, are not relayed.
            if (e.ListChangedType == ListChangedType.ItemDeleted)
            {
                OnCollectionChanged(this, e);
            }
            else if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                OnCollectionChanged(this, e);
            }
            else if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                OnCollectionChanged(this, e);
            }

        }

        /// <summary>
        /// Adds a clone of each source item, so the copy shares no StringObject instances with the
        /// original; the new list has no CollectionChangedEvent handlers while these adds run.
        /// </summary>
        private StringObjects(BindingList<StringObject> members)
        {
            foreach (var member in members)
            {
                Add((StringObject) member.Clone());
            }
        }

        public object Clone()
        { return new StringObjects(this); }
    }
}
