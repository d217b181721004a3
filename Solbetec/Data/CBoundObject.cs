/*
 * Links a Windows Forms control to a DataNode or a data attribute, and checks the control's
 * current input against that link. The constructor rejects null data and puts the bound object
 * into boundDataNode or boundDataAttribute, depending on the binding type. It also registers an
 * optional validation delegate. ValidateData first runs the built-in check for its binding type.
 * Only if that passes does it call each registered delegate in turn, stopping at the first one
 * that fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Solbetec.Data
{
	public class CBoundObject 
	{
		private Control _boundControl;
		private int _bindArguments;

		public DataNode boundDataNode;
		public IDataAttribute boundDataAttribute;

		private BindingType _bindingType;

		public Control boundControl { get { return _boundControl; } }
		public int bindArguments { get { return _bindArguments; } }
		public BindingType bindingType { get { return _bindingType; } }

		/// <summary>
		/// Koppelt ein .NET Control mit einem LDR-Knoten (DataNode() oder DataAttribut())
		/// </summary>
		/// <param name="boundControl">.NET-Control</param>
		/// <param name="boundData">bindObjekt (Bei Dropdown-Menüs bspw. eine Liste mit Einträgen)</param>
		/// <param name="bindingType">Art der Bindung (Text = Inhalt)</param>
		/// <param name="bindArguments"></param>
		/// <param name="validateDataEvent"></param>
		public CBoundObject(Control boundControl, object boundData, BindingType bindingType, int bindArguments, ValidateDataDelegate validateDataEvent)
		{
			this._boundControl = boundControl;
			this._bindingType = bindingType;
			this._bindArguments = bindArguments;

			// Null data throws before any binding field is filled. The message includes the path
			// and name that DataNode last recorded for a null access.
			if (boundData == null)
				throw new Exception("Tried to bind nullData. Last accessed Null DataAttribute in DataNode: " + DataNode.lastNullAccessFDN + @" \ " + DataNode.lastNullAccessName);

			// Unmanaged bindings test with "is", so they also accept subclasses of the attribute
			// and node types.
			if (bindingType == BindingType.bindingType_unmanaged)
			{
				if (boundData is IDataAttribute || boundData is DataAttribute || boundData is MultiConfigDataAttribute)
					boundDataAttribute = (IDataAttribute)boundData;
				else if (boundData is DataNode)
					boundDataNode = (DataNode)boundData;
				else
					throw new Exception("wrong boundData type (" + boundData.GetType().ToString() + ") for bindingType " + bindingType.ToString());
			}
			else
			{
				// Managed bindings compare exact runtime types, and the enum name prefix decides
				// which side is allowed. Names starting with bindingType_dn need a DataNode, and
				// names starting with bindingType_da need a DataAttribute or
				// MultiConfigDataAttribute. Any other type throws.
				if (boundData.GetType() == typeof(DataNode))
				{
					// DataNode -> DataNode

					if (!bindingType.ToString().StartsWith("bindingType_dn"))
						throw new Exception("wrong boundData type (" + boundData.GetType().ToString() + ") for bindingType " + bindingType.ToString());

					boundDataNode = (DataNode)boundData;
				}
				else if (boundData.GetType() == typeof(DataAttribute) || boundData.GetType() == typeof(MultiConfigDataAttribute))
				{
					// DataAttribute -> DataAttribute
					if (!bindingType.ToString().StartsWith("bindingType_da"))
						throw new Exception("wrong boundData type (" + boundData.GetType().ToString() + ") for bindingType " + bindingType.ToString());

					boundDataAttribute = (IDataAttribute)boundData;
				}
				else
				{
					throw new Exception("Invalid dataType for dataBinding (" + boundData.GetType() + ")");
				}
			}

			// Adding null leaves the event empty, so the two shorter constructors, which pass
			// null, register no delegate.
			ValidateDataEvent += validateDataEvent;
		}

		public CBoundObject(Control boundControl, object boundData, BindingType bindingType)
			: this(boundControl, boundData, bindingType, 0, null) { }
		public CBoundObject(Control boundControl, object boundData, BindingType bindingType, ValidateDataDelegate validateDataEvent)
			: this(boundControl, boundData, bindingType, 0, validateDataEvent) { }

		public event ValidateDataDelegate ValidateDataEvent;

		/// <summary>
		/// Überprüft ob ein .NET Control leer ist -> (und ggf. auch ob die Eingabe im .NET-Control gültig ist.)
		/// </summary>
		/// <param name="errorText">eine Fehlernachricht -> kann ausgegeben werden</param>
		/// <returns>true = Controll ist nicht leer (TextBox)</returns>
		public bool ValidateData(out string errorText)
		{
			// Each check below compares against a different binding type, so at most one of them
			// runs.
			bool isOk = true;
			errorText = "";

			if (bindingType == BindingType.bindingType_da_ValueToText ||
				bindingType == BindingType.bindingType_da_ValueToRichText ||
				bindingType == BindingType.bindingType_da_ValueToEscapedText)
			{
				// Only integer-valued attributes are checked. On success the control is rewritten
				// with the parsed number in decimal. On failure it is reset to the attribute's
				// current value, so unparsable text never stays in the control.
				if (boundDataAttribute.value.GetType() == typeof(int))
				{
					string v = boundControl.Text;
					if (v.StartsWith("0x"))
					{
						uint number;
						if (!CDataHelpers.tryHexToUint32(v, out number))
						{
							isOk = false;
							errorText = "\"" + boundDataAttribute.name + "\" expects an Integer as value.";
							boundControl.Text = boundDataAttribute.value.ToString();
						}
						else
						{
							boundControl.Text = number.ToString();
						}
					}
					else
					{
						int number;
						if (!CDataHelpers.tryIntFromText(v, out number))
						{
							isOk = false;
							errorText = "\"" + boundDataAttribute.name + "\" expects an Integer as value.";
							boundControl.Text = boundDataAttribute.value.ToString();
						}
						else
						{
							boundControl.Text = number.ToString();
						}
					}
				}
			}

			// The name must not be empty. If it differs from the node's current relative name, it
			// must also not contain the provider's separator and must not equal, ignoring case,
			// the name of another child of the same parent.
			if (bindingType == BindingType.bindingType_dn_NodeNameToText)
			{
				if (boundControl.Text.Length == 0)
				{
					isOk = false;
					errorText = "This field must not be empty.";
				}
				else
				{
					if (boundDataNode.getRdn() != boundControl.Text)
					{
						// Both this check and the sibling check can set errorText, and a duplicate
						// name overwrites the separator message.
						if (boundControl.Text.Contains(boundDataNode.dp.dnSeperator))
						{
							isOk = false;
							errorText = "This field must not contain \"" + boundDataNode.dp.dnSeperator + "\".";
						}

						string lowerInput = boundControl.Text.ToLower();

						foreach (string childName in boundDataNode.parent.childs.Keys)
						{
							// The second test skips the node's own key, so a change of case only,
							// such as "Port" to "port", passes.
							if (childName.ToLower() == lowerInput && childName != boundDataNode.getRdn())
							{
								isOk = false;
								errorText = "Another entry with the value \"" + boundControl.Text + "\" already exists.";
								break;
							}
						}
					}
				}
			}

			// A selected CKeyValuePair whose Value has the same type as the attribute value
			// passes. No selection fails with a message. A selected item of another type, an empty
			// item list, or a Value type mismatch throws instead.
			if (bindingType == BindingType.bindingType_da_ValueToComboBoxItemCKeyValuePairValue)
			{
				ComboBox cmb = (ComboBox)boundControl;
				CKeyValuePair selectedKeyValuePair = null;
				if (cmb.SelectedItem != null)
				{
					if (cmb.SelectedItem.GetType() == typeof(CKeyValuePair))
					{
						selectedKeyValuePair = (CKeyValuePair)cmb.SelectedItem;
					}
				}

				if (selectedKeyValuePair == null)
				{
					if (cmb.SelectedItem != null)
						throw new Exception("Invalid ListItem in " + boundControl.Name);
					if (cmb.Items.Count == 0)
						throw new Exception("bound ComboBox " + boundControl.Name + " must contain items (CKeyValuePair)!");

					isOk = false;
					errorText = "You have to select a valid entry for " + boundDataAttribute.name;
				}
				else if (boundDataAttribute.value.GetType() != selectedKeyValuePair.Value.GetType())
				{
					throw new Exception("Invalid CKeyValuePair.Value object Type (" + selectedKeyValuePair.Value.GetType() + ") for DataAttribute object type (" + boundDataAttribute.value.GetType().ToString() + ")");
				}
			}

			#region Namenskonflikt bei Konflikt-Tabellen (bspw. OutgoingRules)
			// First-column names are compared in lower case, and rows whose first cell is null are
			// skipped. For example, the names "Rule1" and "rule1" count as duplicates, and the
			// scan stops at the first repeat.
			if (bindingType == BindingType.bindingType_dn_NameValuesToDGVrow)
			{
				DataGridView dgv = (DataGridView)boundControl;

				List<string> names = new List<string>();
				foreach (DataGridViewRow dgr in dgv.Rows)
				{
					if (dgr.Cells[0].Value != null)
					{
						string v = dgr.Cells[0].Value.ToString().ToLower();
						if (!names.Contains(v))
						{
							names.Add(v);
						}
						else
						{
							isOk = false;
							errorText = "Another entry with the name \"" + dgr.Cells[0].Value.ToString() + "\" already exists";
							break;
						}
					}
				}
			}
			#endregion

			// Delegates are never called once a built-in check has failed.
			if (!isOk) return isOk;

			// Each delegate is invoked separately through GetInvocationList, so the first one that
			// returns false ends the chain with its own errorText. When all of them pass, the
			// result is true, and errorText holds what the last delegate wrote.
			if (ValidateDataEvent != null)
				foreach (ValidateDataDelegate vdd in ValidateDataEvent.GetInvocationList())
					if (!vdd.Invoke(this, out errorText))
						return false;

			return isOk;
		}



	}
}
