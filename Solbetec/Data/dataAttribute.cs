/*
 * Defines DataAttribute, a named configuration value that keeps its current value, the value it
 * was loaded with, a change state, flags and a link to its DataNode. changeValue derives the state
 * by comparing a new value with the old one. MultiConfigDataAttribute implements the same
 * IDataAttribute interface, but its constructor throws, so no instance of it can be created.
 */
using System;

namespace Solbetec.Data
{
    public class MultiConfigDataAttribute : IDataAttribute
    {
        public MultiConfigDataAttribute()
        {
            throw (new Exception("MultiConfigDataAttributes aren't activated"));
        }

        public bool isValueSetInActiveConfig
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public int ActiveConfigDepth
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public String name
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public Object value
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public Object oldValue
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public DataAttribute.State state
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public DataAttribute.DataType dataType
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public uint Flags
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
    }

    
    public class DataAttribute : IDataAttribute
	{
        public enum DataType
        {
            _INT32 = 0x1,
            _UINT32 = 0x2,
            _STRING = 0x3,
            _BINARY = 0x4
        }

        public String name
        {
            get { return __name; }

            set { __name = value; }
        }


        private String __name;


        public Object value
        {
            get { return __value; }

            set { __value = value; }
        }

        private Object __value;


        /// <summary>
        /// Starts as the value at construction. changeValue compares against it to tell _MODIFIED
        /// from _UNMODIFIED, and resetValue restores it.
        /// </summary>
        public Object oldValue
        {
            get { return __oldValue; }

            set { __oldValue = value; }
        }

        private Object __oldValue;

        public Object _newValue;

        public enum State
        {
            _UNMODIFIED,
            _MODIFIED,
            _NEW,
            _DELETE,
            _TEMP,
            _DEFAULT
        }

        public State state
        {
            get { return __state; }

            set { __state = value; }
        }

        private State __state;


        public DataType dataType
        {
            get { return __dataType; }

            set { __dataType = value; }
        }

        private DataType __dataType;

        public UInt32 Flags
        {
            get { return __flags; }

            set { __flags = value; }
        }

        private UInt32 __flags;

        /// <summary>
        /// The owning node. Constructors without a container leave it null, and DataNode.addEntry
        /// fills it in when it is unset.
        /// </summary>
        public DataNode containingDataNode;

        /// <summary>
        /// Does nothing when the new value equals the current one under objectValuesEquals, which
        /// needs both values non-null. For loaded states (_DELETE, _UNMODIFIED, _MODIFIED), the
        /// state follows the comparison with oldValue: with oldValue 5, changeValue(7) gives
        /// _MODIFIED and a later changeValue(5) gives _UNMODIFIED, which also revives a _DELETE
        /// entry. _TEMP and _NEW become _NEW, with oldValue following the value; _DEFAULT keeps its
        /// state.
        /// </summary>
        public void changeValue(Object newValue)
        {
            if (!CDataHelpers.objectValuesEquals(newValue,this.value))
            {

                this.__value = newValue;

                if ((state == State._DELETE) || (state == State._UNMODIFIED) || (state == State._MODIFIED))
                {
                    if (CDataHelpers.objectValuesEquals(this.oldValue,this.value))
                    {
                        state = State._UNMODIFIED;
                    }
                    else
                    {
                        state = State._MODIFIED;
                    }
                }
                else if ((state == State._TEMP) || (state == State._NEW))
                {
                    state = State._NEW;
                    this.oldValue = this.value;
                }
            }
        }

        /// <summary>
        /// For a _NEW entry oldValue already equals value, so nothing changes.
        /// </summary>
        public void resetValue()
        {
            changeValue(this.oldValue);
        }

        public DataAttribute(String name, Object value)
            : this(null, name, value)
        { }

        public DataAttribute(String name, Object value, State state)
            : this(null, name, value, state)
        { }

        /// <summary>
        /// value and oldValue start equal. With AddToDN set, the attribute is appended straight to
        /// dnContainer.entries, which must then be non-null, without going through
        /// DataNode.addEntry.
        /// </summary>
        public DataAttribute(DataNode dnContainer, String name, Object value, State state,UInt32 flags, bool AddToDN)
        {
            this.containingDataNode = dnContainer;
            this.name = name;
            this.oldValue = value;
            this.value = value;
            this.state = state;
            this.Flags = flags;

            if (AddToDN)
            {
                dnContainer.entries.Add(this);
            }
        }

        /// <summary>
        /// Constructors without a state argument create _TEMP attributes, which changeValue turns
        /// _NEW once their value changes.
        /// </summary>
        public DataAttribute(DataNode dnContainer, String name, Object value, UInt32 flags)
            : this(dnContainer, name, value, State._TEMP, flags, false)
        { }

        public DataAttribute(DataNode dnContainer, String name, Object value)
            : this(dnContainer, name, value, State._TEMP, 0, false)
        { }

        public DataAttribute(DataNode dnContainer, String name, Object value, State state)
            : this(dnContainer, name, value, state, 0, false)
        { }

        public DataAttribute(DataNode dnContainer, String name, Object value, State state,UInt32 flags)
            : this(dnContainer, name, value, state, flags, false)
        {}

        public DataAttribute(DataNode dnContainer, String name, Object value, State state, Boolean AddToDN)
            : this(dnContainer, name, value, state, 0, AddToDN)
        {}

        public override string ToString()
        {
            // A null value or oldValue shows as empty text.
            return this.name + "=" + value + " old:" + this.oldValue;
        }
    }
}
