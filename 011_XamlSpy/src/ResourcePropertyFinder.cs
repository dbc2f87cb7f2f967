/*
 * Lazily produces PropertyValue items for a resource collection that the owning
 * ResourcePropertyFinder returns from its a method for a given key. If that collection is a
 * ResourceDictionary with merged dictionaries, one item describing them comes first. After that,
 * each DictionaryEntry that PropertyValueBase.a accepts is yielded, and at most 101 entries are
 * examined in total. An integer state records where the next MoveNext call resumes, and Dispose,
 * or an exception escaping MoveNext, releases the entry enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using FirstFloor.XamlSpy;
using Windows.UI.Xaml;

internal sealed partial class ResourcePropertyFinder : PropertyValueBase
{
    /// <summary>
    /// State values: 0 not started, 1 after the merged-dictionary item, 2 scanning, 3 suspended
    /// after yielding an entry, -1 running or finished, -2 ready to be handed out by GetEnumerator.
    /// </summary>
    private sealed class PropertyValueIterator : IEnumerable, IEnumerator, IEnumerable<PropertyValue>, IEnumerator<PropertyValue>, IDisposable
    {
        private PropertyValue current;
        private int state;
        private int ownerThreadId;
        /// <summary>
        /// The creator sets owner, initialTarget and initialKey; GetEnumerator copies the last two
        /// into the working fields so each enumeration starts from the same inputs.
        /// </summary>
        public ResourcePropertyFinder owner;
        private ObjectIdentifier targetId;
        public ObjectIdentifier initialTarget;
        private object resourceKey;
        public object initialKey;
        private IEnumerable resources;
        private ResourceDictionary resourceDictionary;
        private PropertyValue mergedValue;
        /// <summary>
        /// Counts entries examined, whether yielded or not, toward the 101 limit.
        /// </summary>
        private int scanned;
        private DictionaryEntry currentEntry;
        private string entryKey;
        private string lookupKey;
        private PropertyValue foundValue;
        private IEnumerator entryEnumerator;
        private IDisposable disposable;

        [DebuggerHidden]
        public PropertyValueIterator(int initialState)
        {
            this.state = initialState;
            // Only the creating thread may reuse this instance as its own enumerator.
            ownerThreadId = Environment.CurrentManagedThreadId;
        }

        [DebuggerHidden]
        IEnumerator<PropertyValue> IEnumerable<PropertyValue>.GetEnumerator()
        {
            PropertyValueIterator iterator;
            // Reuse happens once: state -2 becomes 0, so a later call, or any call from another
            // thread, gets a fresh iterator with the same owner.
            if (Environment.CurrentManagedThreadId == ownerThreadId && this.state == -2)
            {
                this.state = 0;
                iterator = this;
            }
            else
            {
                iterator = new PropertyValueIterator(0) { owner = this.owner };
            }
            iterator.targetId = this.initialTarget;
            iterator.resourceKey = this.initialKey;
            return iterator;
        }

        [DebuggerHidden]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<PropertyValue>)this).GetEnumerator();
        }

        bool IEnumerator.MoveNext()
        {
            // Set before every normal return; if an exception escapes instead, the finally block
            // disposes and releases any open entry enumerator.
            bool handled = false;
            try
            {
                bool resumed = false;
                switch (this.state)
                {
                    case 0:
                        // Marks the step as running, so a Dispose during it releases nothing.
                        this.state = -1;
                        this.resources = this.owner.a(this.resourceKey);
                        this.resourceDictionary = this.resources as ResourceDictionary;
                        // Collections that are not dictionaries, or have no merged dictionaries,
                        // go straight to scanning.
                        if (this.resourceDictionary != null && this.resourceDictionary.MergedDictionaries.Count > 0)
                        {
                            this.mergedValue = new PropertyValue
                            {
                                PropertyName = EncodedStringLookup.a(-537322186),
                                Value = PropertyValueBase.a(this.resourceDictionary.MergedDictionaries.GetType(), this.targetId, EncodedStringLookup.a(-537322186))
                            };
                            this.current = this.mergedValue;
                            this.state = 1;
                            handled = true;
                            return true;
                        }
                        break;
                    case 1:
                        this.state = -1;
                        break;
                    case 3:
                        // Resuming after a yielded entry: the entry just yielded still has to be
                        // counted.
                        this.state = 2;
                        resumed = true;
                        break;
                    default:
                        handled = true;
                        return false;
                }

                if (resumed)
                {
                    this.scanned++;
                    // Example: if entries 1 to 101 are all yielded, the resume after the 101st
                    // reaches 101 and ends without reading a 102nd entry.
                    if (this.scanned == 101)
                    {
                        this.ReleaseEnumerator();
                        handled = true;
                        return false;
                    }
                }
                else
                {
                    this.scanned = 0;
                    // Scanning starts only after state 0 or 1, so the count starts from zero here.
                    this.entryEnumerator = this.resources.GetEnumerator();
                    this.state = 2;
                }

                while (this.entryEnumerator.MoveNext())
                {
                    this.currentEntry = (DictionaryEntry)this.entryEnumerator.Current;
                    this.entryKey = this.currentEntry.Key.ToString();
                    this.lookupKey = PropertyValueBase.a(this.entryKey);
                    // A true result leaves the item in foundValue; state 3 makes the next call
                    // continue with this same entry enumerator.
                    if (PropertyValueBase.a(this.targetId,
                                            this.lookupKey,
                                            this.currentEntry.Value,
                                            null,
                                            false,
                                            out this.foundValue))
                    {
                        this.current = this.foundValue;
                        this.state = 3;
                        handled = true;
                        return true;
                    }
                    this.scanned++;
                    if (this.scanned == 101)
                    {
                        break;
                    }
                }

                // Reached when the collection is exhausted or 101 entries have been examined.
                this.ReleaseEnumerator();
                handled = true;
                return false;
            }
            finally
            {
                if (!handled)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        PropertyValue IEnumerator<PropertyValue>.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        [DebuggerHidden]
        void IEnumerator.Reset()
        {
            // Restarting is unsupported; call GetEnumerator again for a new pass.
            throw new NotSupportedException();
        }

        void IDisposable.Dispose()
        {
            // Only states 2 and 3 hold a live entry enumerator; every other state has nothing to
            // release.
            switch (this.state)
            {
                default:
                    return;
                case 2:
                case 3:
                    this.ReleaseEnumerator();
                    return;
            }
        }

        object IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return this.current;
            }
        }

        private void ReleaseEnumerator()
        {
            // State -1 is set first, so later MoveNext or Dispose calls return without touching
            // the enumerator again.
            this.state = -1;
            this.disposable = this.entryEnumerator as IDisposable;
            if (this.disposable != null)
            {
                this.disposable.Dispose();
            }
        }
    }
}
