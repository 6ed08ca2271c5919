/*
 * Stores string keys with values in lists kept sorted by key so lookups can binary search them,
 * and turns string tables to and from one '~'-separated text. SerializableSortedStrings holds
 * key/value string pairs: Add and the indexer insert or overwrite and then resort, while
 * AddFastSequential appends without sorting and expects Sort before any lookup. Reads pass through
 * an optional overrideGetValue delegate that can replace a stored value, and writes through Add
 * report to OnChangedCallback. SerializableSortedTable holds object values with the same
 * sorted-list scheme but no overrides or callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//------------------------------------------------------------------------------------------
// This file contains casts and containers that allow our easy parse, network-enabled data.
//------------------------------------------------------------------------------------------

// A serializable set of string, string pairs, sorted for quick lookup!
[Serializable]
public class SerializableSortedStrings {
    /// <summary>
    /// Kept in ascending key order; every lookup binary searches this list, so entries appended
    /// unsorted break lookups until Sort runs. It stays null on instances from the copy or callback
    /// constructors until something is added.
    /// </summary>
    public List<SerializableStringEntry> Items;

    /// <summary>
    /// Called with the key and new value after each Add(key, value), which includes indexer writes
    /// and merges; AddFastSequential and Remove do not call it.
    /// </summary>
    public Action<string, string> OnChangedCallback;

    // Parms are key value pairs
    public SerializableSortedStrings(params string[] parms) {
        if (Items == null) Items = new List<SerializableStringEntry>();

        // Pairs are appended unsorted and sorted once at the end; an odd-length array logs an
        // error and leaves the table empty.
        this.AddFastSequential(parms);
    }

    public SerializableSortedStrings(SerializableSortedStrings copyFrom) {
        // Copies through the indexer, so each pair is inserted with a resort; an empty source
        // leaves Items null.
        this.Merge(copyFrom);
    }

    public SerializableSortedStrings(string prefix, SerializableSortedStrings copyFrom) {
        // Every copied key gets the prefix prepended, e.g. prefix "p." and key "hp" store "p.hp".
        this.MergeAbsorb(prefix, copyFrom);
    }

    public SerializableSortedStrings(Action<string, string> onChangedCallback) {
        this.OnChangedCallback = onChangedCallback;
    }

    public void Add(params string[] parms) {
        // Pairs alternate key then value, so an odd count means a key without a value, and nothing
        // is added.
        if (parms.Length % 2 == 1) {
            Debug.LogError("[SerializableSortedStrings] Tried to create table with uneven number of hash parameters!");
            return;
        }

        // Create dummy so we don't new an object during binary search.
        DummySearchEntry = new SerializableStringEntry(String.Empty, null, this);

        for (int i = 0; i < parms.Length; i += 2) {
            // Each pair goes through the single-pair Add, which searches, appends and resorts per
            // pair, so existing keys are overwritten and the callback fires once per pair.
            this.Add(parms[i], parms[i + 1]);
        }
    }

    public void Add(string key, string theValue) {
        if (Items == null) Items = new List<SerializableStringEntry>();

        // A negative result means the key is absent; List.BinarySearch returns the complement of
        // the insertion index in that case.
        int found = this.BinarySearch(key);

        if (found < 0) {
            // Appending and then sorting the whole list restores key order for the next binary
            // search.
            Items.Add(new SerializableStringEntry(key, theValue, this));
            this.Sort();
        } else Items[found]._baseValue = theValue;

        if (this.OnChangedCallback != null) {
            this.OnChangedCallback(key, theValue);
        }
    }

    public void AddFastSequential(params string[] parms) {
        if (parms.Length % 2 == 1) {
            Debug.LogError("[SerializableSortedStrings] Tried to create table with uneven number of hash parameters!");
            return;
        }

        // Create dummy so we don't new an object during binary search.
        DummySearchEntry = new SerializableStringEntry(String.Empty, null, this);

        for (int i = 0; i < parms.Length; i += 2) {
            // No duplicate check happens here, so a repeated key yields two entries.
            this.AddFastSequential(parms[i], parms[i + 1]);
        }

        // Hand-sort at the END.
        this.Sort();
    }

    /// <summary>
    /// Appends with no search or sort; Sort must run before any lookup, Remove or indexer write, or
    /// BinarySearch may miss keys or insert duplicates.
    /// </summary>
    public void AddFastSequential(string key, string theValue) {
        if (Items == null) Items = new List<SerializableStringEntry>();

        try {
            Items.Add(new SerializableStringEntry(key, theValue, this));
        }
        catch (Exception e) {
            Debug.LogError("SerializableSortedStrings Error: " + e.ToString());
        }
    }

    // For optimization, always sort after several values are added sequentially.
    public void Sort() {
        if (Items == null) return;

        // Orders keys by string.Compare, the order BinarySearch assumes when CaseSensitive is
        // true.
        Items.Sort((x, y) => string.Compare(x.Key, y.Key));
    }

    public bool Remove(string key) {
        if (Items == null) return false;

        int found = this.BinarySearch(key);

        if (found >= 0) {
            // RemoveAt keeps the remaining entries in order, so no resort is needed.
            Items.RemoveAt(found);
            return true;
        }

        return false;
    }

    public void Merge(SerializableSortedStrings copyFrom) {
        if (copyFrom.Items == null) return;

        foreach (var ssp in copyFrom.Items) {
            // Goes through the indexer, so existing keys are overwritten, values carry any
            // override of the source table, and OnChangedCallback fires per entry.
            this[ssp.Key] = ssp.Value;
        }
    }

    public void MergeAbsorb(string prefix, SerializableSortedStrings copyFrom) {
        if (copyFrom.Items == null) return;

        foreach (var ssp in copyFrom.Items) {
            this[prefix + ssp.Key] = ssp.Value;
        }
    }

    public void MergeSubset(string prefix, SerializableSortedStrings copyFrom) {
        if (copyFrom.Items == null) return;

        foreach (var ssp in copyFrom.Items) {
            if (ssp.Key.StartsWith(prefix)) {
                // Strips the prefix to map keys back, e.g. prefix "p." turns "p.hp" into "hp".
                this[ssp.Key.Replace(prefix, string.Empty)] = ssp.Value;
            }
        }
    }

    public void RemoveAllWithPrefix(params string[] prefixes) {
        if (Items == null) return;

        if (prefixes == null || prefixes.Length == 0) return;

        // Walks backwards so RemoveAt does not shift entries still to be checked; the break stops
        // testing further prefixes once the entry is gone, so each entry is removed at most once.
        for (int i = Items.Count - 1; i >= 0; i--) {
            for (int j = 0; j < prefixes.Length; j++) {
                if (Items[i].Key.StartsWith(prefixes[j])) {
                    Items.RemoveAt(i);
                    break;
                }
            }
        }
    }

    public List<SerializableStringEntry> GetAllWithPrefix(string prefix) {
        List<SerializableStringEntry> toReturn = new List<SerializableStringEntry>();

        if (Items == null) {
            return toReturn;
        }

        // Linear scan rather than a binary search; results keep key order and share the table's
        // entry objects.
        for (int i = 0; i < Items.Count; i++) {
            if (Items[i].Key.StartsWith(prefix)) {
                toReturn.Add(Items[i]);
            }
        }

        return toReturn;
    }

    public bool Exists(string key) {
        if (Items == null) return false;

        return (this.BinarySearch(key) >= 0);
    }

    public bool Contains(string key) { return this.Exists(key); }

    // Handy reusable dummy for FIND operations.
    internal SerializableStringEntry DummySearchEntry = null;

    /// <summary>
    /// When false, BinarySearch compares keys ignoring case.
    /// </summary>
    public bool CaseSensitive = true;

    /// <summary>
    /// Uses DummySearchEntry, so don't call this recursively!
    /// </summary>
    public int BinarySearch(string key) {
        // Create dummy so we don't new an object during binary search.
        if (DummySearchEntry == null) DummySearchEntry = new SerializableStringEntry(String.Empty, null, this);

        // Reusing one entry avoids an allocation per search; its key is overwritten on each call.
        DummySearchEntry.Key = key;

        // Items must be non-null and sorted; every caller here checks for null first.
        return Items.BinarySearch(
            DummySearchEntry,
            ComparisonEx.AsComparer<SerializableStringEntry>((a, b) => string.Compare(a.Key, b.Key, !this.CaseSensitive)));
    }

    public string this[string key] {
        // Reads apply the override delegate; a missing key yields an empty string rather than null
        // unless the override replaces it.
        get { return GetValue(key, true); }

        // Writes insert or overwrite through Add, resorting and firing OnChangedCallback.
        set { this.Add(key, value); }
    }

    public SerializableStringEntry GetEntry(string key) {
        if (this.Items != null) {
            // Returns the live entry, or null when absent, so callers can read Key, _baseValue or
            // the overridden Value.
            int i = this.BinarySearch(key);
            if (i >= 0) {
                return this.Items[i];
            }
        }

        return null;
    }

    public string GetValue(string key, bool allowOverriding) {
        // Missing keys default to an empty string, which is also what the override receives as the
        // current value.
        string toRet = String.Empty;

        if (this.Items != null) {
            int i = BinarySearch(key);
            if (i >= 0) {
                toRet = Items[i]._baseValue;
            }
        }

        // The override sees the key, the stored value and this table, and its out value is used
        // only when it returns true, e.g. stored "5" with an override returning true and "8"
        // yields "8".
        if (allowOverriding && overrideGetValue != null) {
            string replacementValue = null;
            if (overrideGetValue(key, toRet, this, out replacementValue)) {
                toRet = replacementValue;
            }
        }

        return toRet;
    }

    public int Increment(string key, int amt = 1) {
        // Reads through the indexer, so an overridden value is what gets incremented and then
        // stored as the new base value; e.g. stored "4" with amt 3 stores "7" and returns 7.
        int val = this[key].Int() + amt;
        this[key] = val.ToString();
        return val;
    }

    public float Increment(string key, float amt = 1) {
        // Same as the int version but with a float; ToString formats it with the current culture.
        float val = this[key].Float() + amt;
        this[key] = val.ToString();
        return val;
    }

    [Serializable]
    public class SerializableStringEntry : IComparable<SerializableStringEntry> {

        /// <summary>
        /// The parent link is not serialized, so after deserialization Value returns the stored
        /// value without any override until it is set again.
        /// </summary>
        [NonSerialized]
        private SerializableSortedStrings parent;

        public string Key;

        /// <summary>
        /// Raw stored value without any override; Add writes here directly when overwriting an
        /// existing key.
        /// </summary>
        public string _baseValue;

        public SerializableStringEntry(string key, string val, SerializableSortedStrings Parent) {
            Key = key;
            _baseValue = val;

            parent = Parent;
        }

        public string Value {
            get {
                string toReturn = _baseValue;

                // With no parent or no delegate, the base value is returned as stored.
                if (parent != null && parent.overrideGetValue != null) {
                    string replacementValue = null;
                    if (parent.overrideGetValue(Key, _baseValue, parent, out replacementValue)) {
                        toReturn = replacementValue;
                    }
                }

                return toReturn;
            }
        }

        public int CompareTo(SerializableStringEntry b) {
            return string.Compare(this.Key, b.Key);
        }

        public string ToNetString() {
            // Uses the same '~' separator as between pairs, so the whole table reads as
            // alternating keys and values.
            return Key + "~" + Value;
        }

        public override string ToString() {
            return Key + "|" + Value;
        }
    }

    public static SerializableSortedStrings ParseNetString(string netString) {
        // Null or empty input gives an empty table with Items allocated.
        if (String.IsNullOrEmpty(netString)) return new SerializableSortedStrings(new string[0]);

        // Alternating tokens become key/value pairs through AddFastSequential, which sorts once;
        // e.g. "hp~10~mp~5" gives hp=10 and mp=5, and an odd token count logs an error and yields
        // an empty table.
        return new SerializableSortedStrings(netString.Split('~'));
    }

    public string ToNetString() {
        var sb = new System.Text.StringBuilder();

        if (this.Items != null) {
            foreach (var v in Items) {
                // Each entry writes its overridden value, e.g. hp=10 and mp=5 build "hp~10~mp~5~"
                // before the last '~' is cut.
                sb.Append(v.ToNetString() + "~");
            }
        }

        // Drops the trailing separator.
        return sb.Length > 0 ? sb.ToString(0, sb.Length - 1) : string.Empty;
    }

    public override string ToString() {
        var sb = new System.Text.StringBuilder();

        if (this.Items != null) {
            foreach (var v in Items) {
                sb.Append("\t" + v.Key + " | " + v.Value + "\n");
            }
        }

        return sb.ToString();
    }

    public string ToString(bool allowValueOverride) {
        var sb = new System.Text.StringBuilder();

        if (this.Items != null) {
            foreach (var v in Items) {
                // Passing false prints the raw stored values, bypassing overrideGetValue.
                sb.Append("\t" + v.Key + " | " + (allowValueOverride ? v.Value : v._baseValue) + "\n");
            }
        }

        return sb.ToString();
    }

    public string ToStringOneLine() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        if (this.Items != null) {
            foreach (var v in Items) {
                // A trailing ", " is left after the last entry.
                sb.Append(v.Key + " | " + v.Value + ", ");
            }
        }

        return sb.ToString();
    }

    public int Count {
        get { return this.Items != null ? this.Items.Count : 0; }
    }
    public void Clear() {
        // Keeps the list instance, and no callback fires.
        if (this.Items != null) this.Items.Clear();
    }

    /// <summary>
    /// Returns true to replace the value read for key with newValue; false keeps currentValue.
    /// </summary>
    public delegate bool OverrideGetValue(string key, string currentValue, SerializableSortedStrings allProperties, out string newValue);
    public OverrideGetValue overrideGetValue;
}

// A serializable set of strings and objects, sorted for quick lookup!
[Serializable]
public class SerializableSortedTable {
    /// <summary>
    /// Sorted by key for binary search; null until the first add.
    /// </summary>
    public List<SerializableEntry> Items;

    public SerializableSortedTable() { }

    public void Add(string key, object theValue) {
        if (Items == null) Items = new List<SerializableEntry>();

        // The probe entry is compared through SerializableEntry.CompareTo, since BinarySearch
        // without a comparer uses the default comparer.
        int found = this.Items.BinarySearch(new SerializableEntry(key, null));

        if (found < 0) {
            Items.Add(new SerializableEntry(key, theValue));
            this.Sort();
        }
        else Items[found].Value = theValue;
    }

    public void AddFastUnsortedNoDuplicate(string key, object theValue) {
        if (Items == null) Items = new List<SerializableEntry>();

        try {
            // No duplicate check or sort; Sort must run before lookups, Add or Remove, which all
            // binary search.
            Items.Add(new SerializableEntry(key, theValue));
        }
        catch (Exception e) {
            Debug.LogError("SerializableSortedStrings Error: " + e.ToString());
        }
    }


    // For optimization, always sort after several values are added sequentially.
    public void Sort() {
        if (Items == null) return;

        Items.Sort((x, y) => string.Compare(x.Key, y.Key));
    }

    public bool Remove(string key) {
        if (Items == null) return false;

        int found = this.Items.BinarySearch(new SerializableEntry(key, null));

        if (found >= 0) {
            Items.RemoveAt(found);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Read-only; returns null both for a missing key and for a key stored with a null value.
    /// </summary>
    public object this[string key] {
        get {
            if (Items != null) {
                int found = this.Items.BinarySearch(new SerializableEntry(key, null));

                if (found >= 0) {
                    return Items[found].Value;
                }
            }

            return null;
        }
    }

    public static int Compare(SerializableEntry a, SerializableEntry b) {
        return string.Compare(a.Key, b.Key);
    }

    public IEnumerator<SerializableEntry> GetEnumerator() {
        // Yields nothing if nothing has been added yet, because Items is still null.
        if (Items == null) return Enumerable.Empty<SerializableEntry>().GetEnumerator();
        return Items.GetEnumerator();
    }

    [Serializable]
    public class SerializableEntry : IComparable<SerializableEntry> {
        public string Key;
        public object Value;

        public SerializableEntry(string key, object val) {
            Key = key;
            Value = val;
        }

        public int CompareTo(SerializableEntry b) {
            return string.Compare(this.Key, b.Key);
        }

        public override string ToString() {
            return Key + "|" + Value;
        }
    }
}
