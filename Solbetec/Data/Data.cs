/*
 * Declares the shared data-binding vocabulary: an interface for a named attribute with current and
 * old values, state, data type and flags. It also declares delegate signatures for submit,
 * validation and control-update callbacks on a CBoundObject, and the BindingType codes.
 */
using System;

namespace Solbetec.Data
{
    public interface IDataAttribute
    {
        string name { get; set; }
        object value { get; set; }
        object oldValue { get; set; }
        DataAttribute.State state { get; set; }
        DataAttribute.DataType dataType { get; set; }

        uint Flags { get; set; }
    }

    public delegate void DataSubmittedDelegate(CBoundObject boundObject, bool dataChanged);
    public delegate void DataSubmittedDelegate2(CBoundObject boundObject, bool dataChanged, object oldValue);
    public delegate bool ValidateDataDelegate(CBoundObject boundObject, out string errorText);
    public delegate void ValidationFailedDelegate(CBoundObject boundObject, string ErrorText);
    /// <summary>
    /// A handler reports through the out parameters whether it took care of the update itself and
    /// whether the data changed.
    /// </summary>
    public delegate void UpdateDataFromControlDelegate(CBoundObject boundObject, out bool handled, out bool dataChanged);
    public delegate void CBoundObjectDelegate(CBoundObject boundObject);

    public static class Data
    {
        public const string ParentConfigDataAttributeName = "parentconfig";
    }

    public enum BindingType
    {
        bindingType_invalid = 0,
        bindingType_unmanaged = 0xffff,

        /// <summary>
        /// The da_ codes run from 0x101 upward: the next is 0x102, then 0x104 is set explicitly and
        /// the following entries continue at 0x105 through 0x108. The dn_ codes start at 0x201, and
        /// an unset value is 0.
        /// </summary>
        bindingType_da_ValueToText = 0x100 + 1,
        bindingType_da_IntBitMaskBindArgsToChecked,
        bindingType_da_ValueToComboBoxItemCKeyValuePairValue = 0x100 + 4,
        bindingType_da_MultiSZToEditableListBox,
        bindingType_da_MultiSZNameValuesToDGV,
        bindingType_da_ValueToRichText,
        bindingType_da_ValueToEscapedText,

        bindingType_dn_NameValuesToDGVrow = 0x200 + 1,
        bindingType_dn_DnChildsToDGVrows,
        bindingType_dn_NodeNameToText,
    }
}
