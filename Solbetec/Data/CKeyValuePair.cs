/*
 * Pairs a string key with any object value. ToString returns only the key, so a list or combo box
 * that displays these objects shows the key while Value carries the data.
 */
using System;

namespace Solbetec.Data
{
    public class CKeyValuePair
    {
        private string _Key;
        private object _Value;

        public CKeyValuePair()
            : this("", null)
        {
        }

        public CKeyValuePair(String Key, object Value)
        {
            _Key = Key;
            _Value = Value;
        }

        #region Properties

        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        #endregion Properties

        #region Methods

        public override string ToString()
        {
            return _Key;
        }

        #endregion Methods
    }
}
