using System.Collections.Generic;

namespace SimpleJson.Reflection
{
    // ReSharper disable once InconsistentNaming

    /// <summary>
    /// represents a thread safe dictionary implementation
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    internal class SafeDictionary<TKey, TValue>
    {
        /// <summary>
        /// Tries to get value.
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        /// <returns>true or false</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            // Reads take the same lock as Add, so a read cannot overlap an insert running on
            // another thread.
            lock (this._padlock)
            {
                return this._dictionary.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Gets the value for a key.
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Value associated with the key</returns>
        public TValue this[TKey key]
        {
            get
            {
                lock (this._padlock)
                {
                    return this._dictionary[key];
                }
            }
        }

        /// <summary>
        /// Gets enumerator.
        /// </summary>
        /// <returns>enumerator</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return this._dictionary.GetEnumerator();
        }

        /// <summary>
        /// Adds a value for a key that is not yet present.
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void Add(TKey key, TValue value)
        {
            // The lock makes the check and the insert one step, so two threads adding the same key
            // cannot both reach Dictionary.Add.
            lock (this._padlock)
            {
                // A key already present is silently kept with its first value rather than replaced
                // or raising an exception.
                if (!this._dictionary.ContainsKey(key))
                {
                    this._dictionary.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Private lock object, so no outside code can take the same lock and block Add.
        /// </summary>
        readonly object _padlock = new object();
        readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();
    }
}
