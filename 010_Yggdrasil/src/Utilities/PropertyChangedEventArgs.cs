/*
 * Immutable event payload carrying a key and its value, both set once through the constructor.
 */
using System;

namespace Yggdrasil.Utilities
{
    public sealed class PropertyChangedEventArgs<TKey, TValue> : EventArgs
    {
        #region Properties

        public TKey Key
        {
            get;
            private set;
        }

        public TValue Value
        {
            get;
            private set;
        }

        #endregion

        #region Construction

        public PropertyChangedEventArgs(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        #endregion
    }
}
