/*
 * Keeps Windows Forms controls and data attributes or data nodes in step in both directions: each
 * bind call records a CBoundObject for one control, fills the control from the data, then hooks
 * the control's focus, validation and value-change events. When a control is validated, its
 * content is checked through the bound object and, if accepted, written back into the data, then
 * redisplayed. Registered dialogs share per-form state so that pointing at a Cancel button, or
 * pressing Escape, skips validation and write-back. The selected-control fields and the
 * value-changed flag are shared by the focus handlers and the write-back code, so Enter must fire
 * before Leave or validation for each control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Solbetec.Controls;

namespace Solbetec.Data {
    /// <summary>
    /// One instance owns the map from controls to their bindings and the map from registered forms
    /// to their cancel state; every handler here looks up the sending control or its form in those
    /// maps.
    /// </summary>
    public class CDataBinding {
        // structs / classes / enums
        private class FormValidateState {
            /// <summary>
            /// Button whose hover suspends validation on the form; only its MouseEnter and
            /// MouseLeave are hooked.
            /// </summary>
            public Button cancelButton;
            /// <summary>
            /// True between MouseEnter and MouseLeave of the cancel button; while set, and no Tab
            /// is being processed, Validating and Validated do nothing.
            /// </summary>
            public bool mouseOverCancel;
            /// <summary>
            /// Set only between ProcessingDialogKey and ProcessedDialogKey for Tab, so tabbing away
            /// still validates even while the mouse rests over Cancel.
            /// </summary>
            public bool handlingTab;
            /// <summary>
            /// Set only between ProcessingDialogKey and ProcessedDialogKey for Escape; while set,
            /// validation and write-back are skipped regardless of the mouse.
            /// </summary>
            public bool handlingEscape;
            /// <summary>
            /// Control whose Validating was skipped; focus goes back to it, and the field is
            /// cleared, when the mouse leaves Cancel, Escape processing ends, or
            /// ResetValidationCancelFocus is called.
            /// </summary>
            public Control lastValidationCanceledControl;

            /// <summary>
            /// Every flag starts false and no skipped control is recorded.
            /// </summary>
            public FormValidateState( Button cancelButton ) {
                this.cancelButton = cancelButton;
            }
        }

        // variables
        public Color[] HirarchyColours = new Color[] { 
            Color.FromArgb( 255, 255, 255 ), 
            Color.FromArgb( 223, 223, 255 ), 
            Color.FromArgb( 191, 191, 239 ), 
            Color.FromArgb( 159, 159, 223 ),
            Color.FromArgb( 127, 127, 207 ),
            Color.FromArgb( 0, 0, 255 ) };

        /// <summary>
        /// Binding of the control that currently has focus; set in bindControl_Enter, cleared in
        /// bindControl_Leave and when that control is unbound. ValidateSelectedControl reads it.
        /// </summary>
        public CBoundObject selectedControl = null;
        /// <summary>
        /// Like selectedControl, but kept after Leave, so it still names the last focused bound
        /// control until that control is unbound.
        /// </summary>
        public CBoundObject lastSelectedControl = null;

        /// <summary>
        /// Handlers are stored once in fields so that unbind can remove the very same delegate
        /// instances it added.
        /// </summary>
        private EventHandler eh_Validated = null;
        private CancelEventHandler eh_Validating = null;

        /// <summary>
        /// Keyed by the control instance; a control has at most one binding, because each bind call
        /// unbinds first and then uses Add, which would throw on a duplicate key.
        /// </summary>
        private Dictionary<Control, CBoundObject> boundObjects = new Dictionary<Control, CBoundObject>();
        /// <summary>
        /// Only forms passed to registerDialog appear here; controls on other forms are always
        /// validated normally.
        /// </summary>
        private Dictionary<Form, FormValidateState> cancelableForms = new Dictionary<Form, FormValidateState>();

        // events
        public  event ValidationFailedDelegate ValidationFailedEvent;
        /// <summary>
        /// Its current invocation list is handed to each CBoundObject at bind time, so handlers
        /// subscribed after a control is bound are not passed to that binding.
        /// </summary>
        public  event ValidateDataDelegate ValidateDataEvent;
        /// <summary>
        /// Raised after every write-back attempt with the binding and whether the data changed.
        /// </summary>
        public  event DataSubmittedDelegate DataSubmittedEvent;
        /// <summary>
        /// Same as DataSubmittedEvent plus the previous value, which is null for check boxes, radio
        /// buttons, list boxes and grids.
        /// </summary>
        public  event DataSubmittedDelegate2 DataSubmittedEvent2;
        /// <summary>
        /// Raised at the end of every updateControlFromData, including the initial fill during
        /// bind.
        /// </summary>
        public  event CBoundObjectDelegate UpdateControlFromDataEvent;
        /// <summary>
        /// When subscribed, this replaces the built-in write-back completely; the handler reports
        /// through out parameters whether data changed.
        /// </summary>
        public  event UpdateDataFromControlDelegate UpdateDataFromControlEvent;

        /// <summary>
        /// Raised on each content change of a bound control; with no subscriber the change handler
        /// returns before recording anything.
        /// </summary>
        public  event CBoundObjectDelegate ControlDataChangedEvent;
        public  event CBoundObjectDelegate ControlEnteredEvent;
        public  event CBoundObjectDelegate ControlLeftEvent;

        /// <summary>
        /// Reset to false when a bound control gets focus and set on any of its value changes; only
        /// the multi-config check in updateDataFromControl reads it.
        /// </summary>
        private bool selectedControlValueChanged = false;

        // methods

        public CDataBinding() {
            // Both delegates are created once here and reused for every bound control, which lets
            // unbind remove them with -=.
            this.eh_Validating = new CancelEventHandler( ValidatingHandler );
            this.eh_Validated = new EventHandler( ValidatedHandler );
        }

        /// <summary>
        /// Unbinds every control, which clears and disables each one, then starts with an empty
        /// map. Registered dialogs are left in place.
        /// </summary>
        public void reset() {
            // The keys are copied to an array first because unbind removes entries, and changing a
            // Dictionary while enumerating its Keys throws InvalidOperationException.
            Control[] list = new Control[boundObjects.Keys.Count];
            boundObjects.Keys.CopyTo( list, 0 );
            foreach ( Control c in list ) {
                unbind( c );
            }
            list = null;
            // After the loop every entry has already been removed by unbind; a fresh dictionary is
            // assigned anyway.
            boundObjects = new Dictionary<Control,CBoundObject>();
        }

        /// <summary>
        /// Must run after the map entry is added and after the initial fill; attaching the change
        /// handlers after the fill keeps the control's own fill from counting as a user change.
        /// </summary>
        private void registerControlEvents( Control bindControl ) {
            // Re-enables the control that unbind disabled during the bind sequence.
            bindControl.Enabled = true;
            bindControl.Validated += eh_Validated;
            bindControl.Validating += eh_Validating;
            bindControl.Enter += new EventHandler( bindControl_Enter );
            bindControl.Leave += new EventHandler( bindControl_Leave );

            // The test is on the exact runtime type, so a class derived from TextBox or the others
            // falls through to the NotSupportedException branch.
            Type t = bindControl.GetType();
            if ( t == typeof( TextBox ) ) {
                ( (TextBox) bindControl ).TextChanged += new EventHandler( CDataBinding_ControlValueChanged );
                ( (TextBox) bindControl ).DoubleClick += new EventHandler( CDataBinding_DoubleClick );
            } else if ( t == typeof( RichTextBox ) ) {
                ( (RichTextBox) bindControl ).TextChanged += new EventHandler( CDataBinding_ControlValueChanged );
            } else if ( t == typeof( CheckBox ) ) {
                ( (CheckBox) bindControl ).CheckedChanged += new EventHandler( CDataBinding_ControlValueChanged );
            } else if ( t == typeof( RadioButton ) ) {
                ( (RadioButton) bindControl ).CheckedChanged += new EventHandler( CDataBinding_ControlValueChanged );
            } else if ( t == typeof( ComboBox ) ) {
                ( (ComboBox) bindControl ).TextChanged += new EventHandler( CDataBinding_ControlValueChanged );
                ( (ComboBox) bindControl ).SelectedIndexChanged += new EventHandler( CDataBinding_ControlValueChanged );
            } else if ( t == typeof( DataGridView ) ) {
                ( (DataGridView) bindControl ).CurrentCellDirtyStateChanged += new EventHandler( CDataBinding_ControlValueChanged );
            } else if ( t == typeof( EditableListBox ) ) {
                ( (EditableListBox) bindControl ).TextChanged += new EventHandler( CDataBinding_ControlValueChanged );
            } else {
                // Reached only after the binding has already been added to boundObjects and the
                // focus and validation handlers attached.
                throw new NotSupportedException( "Control Type \"" + t.ToString() + "\" is not supported yet" );
            }
        }

        /// <summary>
        /// Toggles a TextBox bound to an Int32 between decimal and hex display: for example "255"
        /// becomes "0x00FF" and "0x00FF" becomes "255". The data is not written here; that happens
        /// when the box is later validated.
        /// </summary>
        private void CDataBinding_DoubleClick( object sender, EventArgs e ) {
            if ( sender == typeof( Control ) || sender is System.Windows.Forms.Control ) {
                Control boundControl = (Control) sender;
                if ( !boundObjects.ContainsKey( boundControl ) ) {
                        throw new Exception( "Internal Error. Recieved 'DoubleClick' from a Control which isn't bound." );
                }

                // Only text boxes get this handler, since registerControlEvents adds DoubleClick
                // just for the TextBox type.
                if ( boundControl is TextBox) {
                    CBoundObject boundObject = boundObjects[boundControl];
                    if ( boundObject.bindingType == BindingType.bindingType_da_ValueToText ||
                         boundObject.bindingType == BindingType.bindingType_da_ValueToEscapedText ) {
                        // The runtime type of the stored value decides, not the bindArguments hex
                        // flag, so both plain and hex-flagged bindings toggle.
                        if ( boundObject.boundDataAttribute.value is Int32 ) {
                            string newValue = "";
                            TextBox boundTextBox = (TextBox) boundControl;
                            try {
                                // Lower-casing lets "0X1F" be recognised as hex as well as "0x1f".
                                string v = boundTextBox.Text.ToLower();
                                if ( v.StartsWith( "0x" ) ) {
                                    newValue = ( CDataHelpers.UintFromHex( v ) ).ToString();
                                } else {
                                    // X4 gives at least four upper-case hex digits with leading
                                    // zeros; wider values keep all their digits, so 70000 becomes
                                    // "0x11170".
                                    newValue = String.Format( "0x{0:X4}", CDataHelpers.intFromText( boundTextBox.Text ) );
                                }
                                // Setting Text raises TextChanged, so ControlDataChangedEvent
                                // subscribers see the toggle as a value change. If either
                                // conversion throws, the catch leaves the text as it was.
                                boundTextBox.Text = newValue;
                            } catch {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared handler for the change events of all supported control types; it records that the
        /// focused control changed and tells subscribers.
        /// </summary>
        private void CDataBinding_ControlValueChanged( object sender, EventArgs e ) {
            // Without a ControlDataChangedEvent subscriber nothing below runs, including the
            // immediate write-back of radio buttons.
            if ( ControlDataChangedEvent == null ) {
                return;
            }
            Type t = sender.GetType();
            if ( t == typeof( Control ) || t.IsSubclassOf( typeof( Control ) ) ) {
                Control ctl = (Control) sender;
                if ( !boundObjects.ContainsKey( ctl ) ) {
                    throw new Exception( "Internal Error. Recieved 'ValueChanged' from a Control which isn't bound." );
                }
                // Marks the change for the multi-config check in updateDataFromControl;
                // bindControl_Enter clears it again.
                selectedControlValueChanged = true;
                if ( ControlDataChangedEvent != null ) {
                    ControlDataChangedEvent( boundObjects[ctl] );
                }
                // Radio buttons are written back on every CheckedChanged, because when one button
                // in a group is checked Windows Forms unchecks the others without focusing them,
                // so those others get no Validated event that would store their cleared bit.
                if ( ctl is RadioButton ) {
                    updateDataFromControl( ctl );
                }
            }
        }

        /// <summary>
        /// Tracks which bound control has focus and raises ControlEnteredEvent for it; focus
        /// entering an unbound control changes nothing except resetting the value-changed flag.
        /// </summary>
        private void bindControl_Enter( object sender, EventArgs e ) {
            Type t = sender.GetType();
            // Cleared before the bound check, so each focus change starts with no recorded edit.
            selectedControlValueChanged = false;
            if ( t == typeof( Control ) || t.IsSubclassOf( typeof( Control ) ) ) {
                if ( boundObjects.ContainsKey( (Control) sender ) ) {
                    selectedControl = boundObjects[(Control) sender];
                    lastSelectedControl = selectedControl;
                    if ( ControlEnteredEvent != null ) {
                        ControlEnteredEvent( selectedControl );
                    }
                }
            }
        }

        /// <summary>
        /// Raises ControlLeftEvent for the control losing focus and clears selectedControl. The
        /// leaving control must be the one recorded by the last Enter.
        /// </summary>
        private void bindControl_Leave( object sender, EventArgs e ) {
            Type t = sender.GetType();
            if ( t == typeof( Control ) || t.IsSubclassOf( typeof( Control ) ) ) {
                // Captured before selectedControl is cleared so the event receives the binding
                // that was active.
                CBoundObject bLeft = selectedControl;

                if ( boundObjects.ContainsKey( (Control) sender ) ) {
                    // EditableListBox is exempt from the check, so one can leave while
                    // selectedControl names another binding or is null; the event then gets that
                    // value.
                    if ( bLeft != boundObjects[(Control) sender] && !( sender is EditableListBox ) ) {
                        throw new Exception( "Internal Error. Received \"Control Left\" from a Control which wasn't selected");
                    } else {
                        if ( ControlLeftEvent != null ) {
                            ControlLeftEvent( bLeft );
                        }
                    }
                } else {
                    throw new Exception( "Internal Error. Received \"Control Left\" from a Control which isn't bound." );
                }
                // Cleared after the event, so ControlLeftEvent handlers still see selectedControl
                // set.
                selectedControl = null;
            }
        }

        // bind functions

        #region bind
            public void bind( CheckBox bindControl, IDataAttribute bindDataAttribute, int bindArgs ) {
                // Binds a check box to the bits in bindArgs of an int value: the box is checked
                // when any of those bits are set. With value 5 and bindArgs 4, 5 & 4 = 4, so it
                // starts checked.
                CBoundObject bo = new CBoundObject( bindControl, bindDataAttribute, BindingType.bindingType_da_IntBitMaskBindArgsToChecked, bindArgs, ValidateDataEvent );
                // Unbinding first lets the same control be rebound to other data; it also clears
                // and disables the control, and Add below would throw if an old entry were kept.
                unbind( bindControl );
                boundObjects.Add( bindControl, bo );
                // Fills the control before its events are hooked, so the fill does not raise
                // ControlDataChangedEvent.
                updateControlFromData( bindControl );
                // Attaches handlers and enables the control again after unbind disabled it.
                registerControlEvents( bindControl );
            }

            public void bind( RadioButton bindControl, IDataAttribute bindDataAttribute, int bindArgs ) {
                CBoundObject bo = new CBoundObject( bindControl, bindDataAttribute, BindingType.bindingType_da_IntBitMaskBindArgsToChecked, bindArgs, ValidateDataEvent );
                unbind( bindControl );
                boundObjects.Add( bindControl, bo );
                updateControlFromData( bindControl );
                registerControlEvents( bindControl );
            }

            /// <summary>
            /// Binds a combo box whose items must all be CKeyValuePair objects with values of the
            /// same type as the data; the data value selects the matching item.
            /// </summary>
            public void bind( ComboBox bindControl, IDataAttribute bindDataAttribute ) {
                CBoundObject bo = new CBoundObject( bindControl, bindDataAttribute, BindingType.bindingType_da_ValueToComboBoxItemCKeyValuePairValue, ValidateDataEvent );
                unbind( bindControl );
                boundObjects.Add( bindControl, bo );
                // Forces list-only selection, so the displayed text always comes from one of the
                // items.
                bindControl.DropDownStyle = ComboBoxStyle.DropDownList;
                updateControlFromData( bindControl );
                registerControlEvents( bindControl );
            }

            public void bind( RichTextBox bindControl, IDataAttribute bindDataAttribute ) {
                CBoundObject bo = new CBoundObject( bindControl, bindDataAttribute, BindingType.bindingType_da_ValueToRichText, ValidateDataEvent );
                unbind( bindControl );
                boundObjects.Add( bindControl, bo );
                updateControlFromData( bindControl );
                registerControlEvents( bindControl );
            }

            /// <summary>
            /// Plain decimal text with no escaping.
            /// </summary>
            public void bind( TextBox bindControl, IDataAttribute bindDataAttribute ) {
                bind( bindControl, bindDataAttribute, false );
            }

            public void bind( TextBox bindControl, IDataAttribute bindDataAttribute, bool inthex ) {
                bind( bindControl, bindDataAttribute, inthex, false );
            }

            /// <summary>
            /// Binds a TextBox to a data attribute; inthex is stored as bind argument 1 to show
            /// ints as hex, and escaped stores the text with backslash escapes for backslash,
            /// newline, carriage return and tab.
            /// </summary>
            public void bind( TextBox bindControl, IDataAttribute bindDataAttribute, bool inthex, bool escaped ) {
                CBoundObject bo;
                // Escaping is chosen by the binding type, while the hex choice rides in the bind
                // argument as 1 or 0.
                if ( escaped ) {
                    bo = new CBoundObject( bindControl, bindDataAttribute, BindingType.bindingType_da_ValueToEscapedText, ( inthex ) ? 1 : 0, ValidateDataEvent );
                } else {
                    bo = new CBoundObject( bindControl, bindDataAttribute, BindingType.bindingType_da_ValueToText, ( inthex ) ? 1 : 0, ValidateDataEvent );
                }
                unbind( bindControl );
                boundObjects.Add( bindControl, bo );
                updateControlFromData( bindControl );
                registerControlEvents( bindControl );
            }

            /// <summary>
            /// Each string in the attribute's string array becomes a grid row of name and value
            /// split at the first '='.
            /// </summary>
            public void bind( DataGridView bindControl, IDataAttribute bindDataAttribute ) {
                CBoundObject bo = new CBoundObject( bindControl, bindDataAttribute, BindingType.bindingType_da_MultiSZNameValuesToDGV, ValidateDataEvent );
                unbind( bindControl );
                boundObjects.Add( bindControl, bo );
                updateControlFromData( bindControl );
                registerControlEvents( bindControl );
            }

            public void bind( EditableListBox bindControl, IDataAttribute bindDataAttribute ) {
                CBoundObject bo = new CBoundObject( bindControl, bindDataAttribute, BindingType.bindingType_da_MultiSZToEditableListBox, ValidateDataEvent );
                unbind( bindControl );
                boundObjects.Add( bindControl, bo );
                updateControlFromData( bindControl );
                registerControlEvents( bindControl );
            }

            /// <summary>
            /// Shows the node's getRdn result in the box and renames the node when the edited text
            /// differs.
            /// </summary>
            public void bind( TextBox bindControl, DataNode bindDataNode ) {
                CBoundObject bo = new CBoundObject( bindControl, bindDataNode, BindingType.bindingType_dn_NodeNameToText, ValidateDataEvent );
                unbind( bindControl );
                boundObjects.Add( bindControl, bo );
                updateControlFromData( bindControl );
                registerControlEvents( bindControl );
            }

            /// <summary>
            /// Binds the entries of a data node to grid rows of name and value.
            /// </summary>
            public void bind( DataGridView bindControl, DataNode bindDataNode, BindingType bindingType ) {
                // Only the binding of the node's entries to rows can be used here. Any other type
                // is rejected before the control is touched.
                if ( !bindsToDGV( bindingType ) ) {
                    throw new InvalidEnumArgumentException( "Binding Type \"" + bindingType.ToString() + "\" not supported for DataGridView Controls." );
                }

                CBoundObject bo = new CBoundObject( bindControl, bindDataNode, bindingType, ValidateDataEvent );
                unbind( bindControl );
                boundObjects.Add( bindControl, bo );
                updateControlFromData( bindControl );
                registerControlEvents( bindControl );
            }

            /// <summary>
            /// Removes a control's binding: detaches its handlers, clears its content and forgets
            /// it. The control is disabled even when it was never bound.
            /// </summary>
            public void unbind( Control bindObject ) {
                // Takes a monitor on the control instance for the duration of the removal.
                lock ( bindObject ) {
                    // Disabled first; registerControlEvents enables it again when the control is
                    // rebound.
                    bindObject.Enabled = false;
                    if ( boundObjects.ContainsKey( bindObject ) ) {
                        CBoundObject b = boundObjects[bindObject];
                        if ( selectedControl == b ) {
                            selectedControl = null;
                        }
                        if ( lastSelectedControl == b ) {
                            lastSelectedControl = null;
                        }

                        bindObject.Validated -= eh_Validated;
                        bindObject.Validating -= eh_Validating;
                        bindObject.Leave -= new EventHandler( bindControl_Leave );
                        bindObject.Enter -= new EventHandler( bindControl_Enter );

                        Type t = bindObject.GetType();
                        if ( t == typeof( TextBox ) ) {
                            ( (TextBox) bindObject ).TextChanged -= new EventHandler( CDataBinding_ControlValueChanged );
                            ( (TextBox) bindObject ).DoubleClick -= new EventHandler( CDataBinding_DoubleClick );
                        } else if ( t == typeof( RichTextBox ) ) {
                            ( (RichTextBox) bindObject ).TextChanged -= new EventHandler( CDataBinding_ControlValueChanged );
                        } else if ( t == typeof( CheckBox ) ) {
                            ( (CheckBox) bindObject ).CheckedChanged -= new EventHandler( CDataBinding_ControlValueChanged );
                        } else if ( t == typeof( RadioButton ) ) {
                            ( (RadioButton) bindObject ).CheckedChanged -= new EventHandler( CDataBinding_ControlValueChanged );
                        } else if ( t == typeof( ComboBox ) ) {
                            ( (ComboBox) bindObject ).TextChanged -= new EventHandler( CDataBinding_ControlValueChanged );
                            ( (ComboBox) bindObject ).SelectedIndexChanged -= new EventHandler( CDataBinding_ControlValueChanged );
                        } else if ( t == typeof( DataGridView ) ) {
                            ( (DataGridView) bindObject ).CurrentCellDirtyStateChanged -= new EventHandler( CDataBinding_ControlValueChanged );
                        } else if ( t == typeof( EditableListBox ) ) {
                            ( (EditableListBox) bindObject ).TextChanged -= new EventHandler( CDataBinding_ControlValueChanged );
                        }

                        // Clearing happens after all handlers are detached, so emptying the
                        // control raises no ControlDataChangedEvent and no write-back.
                        switch ( b.bindingType ) {
                            case BindingType.bindingType_da_IntBitMaskBindArgsToChecked:
                                if (b.boundControl is CheckBox) {
                                    ( (CheckBox) b.boundControl ).Checked = false;
                                } else {
                                    ( (RadioButton) b.boundControl ).Checked = false;
                                }
                                break;
                            case BindingType.bindingType_da_ValueToText:
                            case BindingType.bindingType_da_ValueToEscapedText:
                                // TextBox and node-name bindings are both cleared through the base
                                // Control.Text.
                                b.boundControl.Text = "";
                                break;
                            case BindingType.bindingType_da_ValueToRichText:
                                ( (RichTextBox) b.boundControl ).Clear();
                                break;
                            case BindingType.bindingType_da_MultiSZToEditableListBox:
                                ( (EditableListBox) b.boundControl ).Items = new string[0];
                                break;
                            case BindingType.bindingType_da_MultiSZNameValuesToDGV:
                                ( (DataGridView) b.boundControl ).Rows.Clear();
                                break;
                            case BindingType.bindingType_da_ValueToComboBoxItemCKeyValuePairValue:
                                ( (ComboBox) b.boundControl ).SelectedItem = null;
                                ( (ComboBox) b.boundControl ).Text = "";
                                break;
                            case BindingType.bindingType_dn_DnChildsToDGVrows:
                                ( (DataGridView) b.boundControl ).Rows.Clear();
                                break;
                            case BindingType.bindingType_dn_NameValuesToDGVrow:
                                ( (DataGridView) b.boundControl ).Rows.Clear();
                                break;
                            case BindingType.bindingType_dn_NodeNameToText:
                                b.boundControl.Text = "";
                                break;
                            case BindingType.bindingType_invalid:
                                throw new Exception( "Invalid bindingType" );
                            default:
                                throw new NotImplementedException( "mapping of bindingtype: " + b.bindingType.ToString() + " has not been implemented." );
                        }

                        // Removal comes last; if the switch throws, the entry stays in the map
                        // while its handlers are already detached.
                        this.boundObjects.Remove( bindObject );
                    }
                }
            }

            /// <summary>
            /// Returns the full runtime type name, such as "System.Windows.Forms.TextBox";
            /// updateDataFromControl compares these names for exact control types.
            /// </summary>
            private static string getObjectType( object obj ) {
                return obj.GetType().ToString();
            }

            /// <summary>
            /// Only the node-entries-to-rows type is accepted for a DataGridView bound to a
            /// DataNode.
            /// </summary>
            private bool bindsToDGV( BindingType bindingType ) {
                return bindingType == BindingType.bindingType_dn_NameValuesToDGVrow;
            }
        #endregion

        #region registerDialog
            /// <summary>
            /// Hooks the cancel button's hover events for this form. A form already registered is
            /// left unchanged, so a second call with another button has no effect.
            /// </summary>
            public void registerDialog( Form form, Button cancelButton ) {
                // The check also keeps the MouseEnter and MouseLeave handlers from being attached
                // twice for the same form.
                if ( !cancelableForms.ContainsKey( form ) ) {
                    cancelableForms.Add( form, new FormValidateState( cancelButton ) );
                    cancelButton.MouseEnter += new EventHandler(cancelButton_MouseEnter);
                    cancelButton.MouseLeave += new EventHandler(cancelButton_MouseLeave);
                }
            }

            /// <summary>
            /// Removes the form's cancel state; the indexer throws KeyNotFoundException if the form
            /// was never registered. The button's hover handlers stay attached but find no state
            /// afterwards.
            /// </summary>
            public void unregisterDialog( Form form ) {
                FormValidateState sActive = cancelableForms[form];
                cancelableForms.Remove( form );
            }

            /// <summary>
            /// The form is found from the button itself, so one handler serves every registered
            /// dialog.
            /// </summary>
            private void cancelButton_MouseEnter( object sender, EventArgs e ) {
                Control c = (Control) sender;
                Form f = c.FindForm();
                FormValidateState s;
                if ( cancelableForms.TryGetValue( f, out s ) ) {
                    s.mouseOverCancel = true;
                }
            }

            /// <summary>
            /// Clears the hover flag and, when a validation was skipped while hovering, gives focus
            /// back to that control.
            /// </summary>
            private void cancelButton_MouseLeave( object sender, EventArgs e ) {
                Control c = (Control) sender;
                Form f = c.FindForm();
                FormValidateState s;
                if ( cancelableForms.TryGetValue( f, out s ) ) {
                    s.mouseOverCancel = false;
                    // The mouse left Cancel without clicking it, so focus returns to the control
                    // whose validation was skipped, once. That control then gets validated
                    // normally later.
                    if ( s.lastValidationCanceledControl != null ) {
                        s.lastValidationCanceledControl.Focus();
                        s.lastValidationCanceledControl = null;
                    }
                }
            }

            /// <summary>
            /// Lets callers return focus to a skipped control on demand; it does nothing if the
            /// form is unregistered or nothing was skipped.
            /// </summary>
            public void ResetValidationCancelFocus( Form form ) {
                FormValidateState s;
                if ( cancelableForms.TryGetValue( form, out s ) ) {
                    if ( s.lastValidationCanceledControl != null ) {
                        s.lastValidationCanceledControl.Focus();
                        s.lastValidationCanceledControl = null;
                    }
                }
            }

                     
            /// <summary>
            /// Must be called before the form processes Escape or Tab, and ProcessedDialogKey after
            /// it; the flags set here are what the validation handlers test while focus moves.
            /// </summary>
            public void ProcessingDialogKey( Form form, Keys keyData ) {
                FormValidateState s;
                if ( cancelableForms.TryGetValue( form, out s ) ) {
                    if ( keyData == Keys.Escape ) {
                        s.handlingEscape = true;
                    }
                    else if ( keyData == Keys.Tab ) {
                        s.handlingTab = true;
                    }
                }                
            }

            /// <summary>
            /// Clears the flag set by ProcessingDialogKey. After Escape, a control skipped during
            /// it gets focus back; Tab needs no refocus because validation ran normally.
            /// </summary>
            public void ProcessedDialogKey(Form form, Keys keyData) {
                FormValidateState s;
                if ( cancelableForms.TryGetValue( form, out s ) ) {
                    // Compared by equality, so Escape with a modifier such as Shift does not match
                    // and leaves the flags alone.
                    if ( keyData == Keys.Escape ) {
                        s.handlingEscape = false;
                        if ( s.lastValidationCanceledControl != null ) {
                            s.lastValidationCanceledControl.Focus();
                            s.lastValidationCanceledControl = null;
                        }
                    }
                    else if ( keyData == Keys.Tab ) {
                        s.handlingTab = false;
                    }
                }
            }
        #endregion

        // event handler
            private void ValidatedHandler( object osender, EventArgs e ) {
                // Writes a validated control's content into its data, then redisplays the data so
                // the control shows the stored form, such as hex formatting.
                Control cSender = (Control) osender;

                Form f = cSender.FindForm();
                // Same skip rule as ValidatingHandler: hover over Cancel without Tab, or Escape in
                // progress, leaves the data untouched.
                if ( cancelableForms.ContainsKey( f ) && ( ( cancelableForms[f].mouseOverCancel && !cancelableForms[f].handlingTab ) || cancelableForms[f].handlingEscape ) ) {
                    return;
                }
                // Runs only after Validating did not cancel, because Windows Forms raises
                // Validated only in that case.
                updateDataFromControl( cSender );
                // Redisplaying keeps a box in hex once its text starts with "0x", because
                // updateControlFromData checks the current text for that prefix.
                updateControlFromData( cSender );
            }

            /// <summary>
            /// Decides whether focus may leave a bound control; setting e.Cancel keeps focus in it.
            /// </summary>
            private void ValidatingHandler( object osender, CancelEventArgs e ) {
                Control sender = (Control) osender;
                Form f = sender.FindForm();
                // Controls on unregistered forms go straight to data validation.
                if ( cancelableForms.ContainsKey( f ) ) {
                    FormValidateState fs = cancelableForms[f];
                    if ( ( fs.mouseOverCancel && !fs.handlingTab ) || fs.handlingEscape ) {
                        // Recorded so focus can be restored if the user moves off Cancel or Escape
                        // handling ends; returning without setting Cancel lets focus leave
                        // unchecked.
                        fs.lastValidationCanceledControl = sender;
                        return;
                    }
                }

                // Only bound controls carry this handler, so an unknown sender means the maps are
                // out of step.
                if ( boundObjects.ContainsKey( sender ) ) {

                    // An invalid value cancels the focus change, and Validated then does not fire,
                    // so nothing is written back.
                    e.Cancel = !ValidateControl( sender );
                } else {
                    throw new Exception( "object: " + sender.GetType().ToString() + " name: " + sender.Name + " not found in boundObjects" );
                }
            }

            /// <summary>
            /// Asks the binding to check the control's content; failures are also reported through
            /// ValidationFailedEvent with the binding's error text.
            /// </summary>
            public bool ValidateControl( Control c ) {
                if ( boundObjects.ContainsKey( c ) ) {
                    string errmsg = "";
                    bool valid = boundObjects[c].ValidateData( out errmsg );
                    if ( !valid && ValidationFailedEvent != null ) {
                        ValidationFailedEvent( boundObjects[c], errmsg );
                    }
                    return valid;
                }

                // Unbound controls always pass.
                return true;

            }

            /// <summary>
            /// True when no bound control has focus; otherwise the focused control is checked as in
            /// ValidateControl.
            /// </summary>
            public bool ValidateSelectedControl() {
                if ( selectedControl != null ) {
                    return ValidateControl( selectedControl.boundControl );
                }
                return true;
            }

            public bool isBound( Control boundControl ) {
                return boundObjects.ContainsKey( boundControl );
            }

            /// <summary>
            /// Compares two arrays element by element with string equality; both must be non-null.
            /// </summary>
            private bool StringArrayEqual(string[] a, string[] b) {
                if (a.Length != b.Length) {
                    return false;
                }
                for (int i = 0; i < a.Length; i++) {
                    if (a[i] != b[i]) {
                        return false;
                    }
                }
                return true;
            }
    
            /// <summary>
            /// Value equality used to detect changes: both objects must have the same runtime type,
            /// then int, string and string[] are compared by content. A boxed int 3 and a boxed
            /// long 3 are unequal because the types differ.
            /// </summary>
            private bool objectValuesEquals(object a, object b) {

                // Calls GetType on both arguments, so neither may be null.
                if (a.GetType() == b.GetType()) {
                    if (a.GetType() == typeof(int)) {
                        return ((int)a == (int)b);
                    } else if (a.GetType() == typeof(string)) {
                        return ((string)a == (string)b);
                    } else if (a.GetType() == typeof(string[])) {
                        return StringArrayEqual((string[])a, (string[])b);
                    } else {
                        // Other types fall back to reference equality of the objects, so two equal
                        // but separate instances count as different.
                        return (a == b);
                    }
                }
                return false;

            }

            /// <summary>
            /// Returns null, rather than throwing, for a control that is not bound.
            /// </summary>
            public CBoundObject getBoundObjectForControl( Control boundControl ) {
                CBoundObject b;
                if ( boundObjects.TryGetValue( boundControl, out b ) ) {
                    return b;
                }
                return null;
            }

            /// <summary>
            /// Copies the bound data into the control according to the binding type, then raises
            /// UpdateControlFromDataEvent. Throws if the control is not bound or the value's type
            /// does not suit the binding.
            /// </summary>
            public void updateControlFromData( Control boundControl ) {
                if ( !boundObjects.ContainsKey( boundControl ) ) {
                    throw new System.Exception( "Control " + boundControl.Name + " has no binding" );
                }
                CBoundObject co = boundObjects[boundControl];
                IDataAttribute da = co.boundDataAttribute;
                DataNode dn = co.boundDataNode;
                TextBox textBox = null;

                switch ( co.bindingType ) {
                    // The value must be a boxed int; the control is checked when any bindArguments
                    // bit is set, so value 6 with bindArguments 3 gives 6 & 3 = 2, checked.
                    case BindingType.bindingType_da_IntBitMaskBindArgsToChecked:
                        if ( co.boundControl is CheckBox ) {
                            CheckBox checkBox = (CheckBox) co.boundControl;
                            // Setting Checked raises CheckedChanged when the state changes; once
                            // handlers are hooked this counts as a value change.
                            checkBox.Checked = ( ( ( (int) da.value ) & co.bindArguments ) != 0 );
                        } else {
                            RadioButton radioButton = (RadioButton) co.boundControl;
                            radioButton.Checked = ( ( ( (int) da.value ) & co.bindArguments ) != 0 );
                        }
                        break;
                    case BindingType.bindingType_da_ValueToText:
                    case BindingType.bindingType_da_ValueToEscapedText:
                        textBox = (TextBox) co.boundControl;
                        if ( da.value.GetType() == typeof( string[] ) ) {
                            textBox.Lines = (string[]) da.value;
                        } else if ( da.value.GetType() == typeof( int ) && ( co.bindArguments == 1 || textBox.Text.ToLower().StartsWith( "0x" ) ) ) {
                            // Formats with at least four hex digits, so 26 is shown as "0x001A".
                            textBox.Text = String.Format( "0x{0:X4}", da.value );
                        } else {
                            if ( co.bindingType == BindingType.bindingType_da_ValueToEscapedText ) {
                                textBox.Text = Unescape( da.value.ToString() );
                            } else {
                                textBox.Text = da.value.ToString();
                            }
                        }
                        break;
                    case BindingType.bindingType_da_ValueToRichText:
                        RichTextBox rtextBox = (RichTextBox) co.boundControl;
                        if ( da.value.GetType() == typeof( string ) ) {
                            rtextBox.Rtf = (string) da.value;
                        } else {
                            throw new System.Exception( "Invalid DataAttribute Type for ValueToRichText binding. DataAttribute: " + da.name );
                        }
                        break;
                    // Selects the item whose value equals the data value; items must all be
                    // CKeyValuePair and share the value's type, otherwise this throws before any
                    // selection is made.
                    case BindingType.bindingType_da_ValueToComboBoxItemCKeyValuePairValue:
                        ComboBox cb = (ComboBox) co.boundControl;
                        object selectItem = null;
                        foreach ( object item in cb.Items ) {
                            if ( item.GetType() != typeof( CKeyValuePair ) ) {
                                throw new System.Exception( "Invalid ComboBox item type: " + item.GetType().ToString() + " of " + item.ToString() );
                            }
                            CKeyValuePair kv = (CKeyValuePair) item;
                            if ( kv.Value.GetType() != da.value.GetType() ) {
                                throw new System.Exception( "Invalid ComboBox item.CKeyValuePair.value type: " + kv.Value.GetType().ToString() + " for DataAttribute " + da.name + " with the value type: " + da.value.GetType().ToString() );
                            }
                            // Strings and ints compare by content; other types only match the same
                            // object.
                            if ( da.value.GetType() == typeof( string ) ) {
                                if ( (string) da.value != (string) kv.Value ) {
                                    continue;
                                }
                                selectItem = item;
                                break;
                            } else if ( da.value.GetType() == typeof( int ) ) {
                                if ( (int) da.value != (int) kv.Value ) {
                                    continue;
                                }
                                selectItem = item;
                                break;
                            } else if ( da.value == kv.Value ) {
                                selectItem = item;
                                break;
                            }
                        }
                        // With no match SelectedItem is set to null, leaving the combo box with no
                        // selection.
                        cb.SelectedItem = selectItem;
                        break;
                    case BindingType.bindingType_da_MultiSZToEditableListBox:
                        EditableListBox elb = (EditableListBox) co.boundControl;
                        if ( da.value.GetType() == typeof( string[] ) ) {
                            elb.Items = (string[]) da.value;
                        } else {
                            throw new System.Exception( "Invalid DataAttribute Type for MultiSZToEditableListBox binding. DataAttribute: " + da.name );
                        }
                        break;
                    // Each "name=value" string becomes a row; the grid is cleared first so rows
                    // are not duplicated on redisplay.
                    case BindingType.bindingType_da_MultiSZNameValuesToDGV:
                        DataGridView dgv = (DataGridView) co.boundControl;
                        dgv.Rows.Clear();
                        if ( da.value.GetType() == typeof( string[] ) ) {
                            foreach ( string s in ( (string[]) da.value ) ) {
                                // Splits at the first '=' only, so "path=a=b" gives name "path"
                                // and value "a=b".
                                string[] nameVal = s.Split( new char[] { '=' }, 2 );
                                object[] row = new object[2];
                                row[0] = nameVal[0];
                                // A string without '=', such as "flag", gets a null value cell.
                                if ( nameVal.Length > 1 ) {
                                    row[1] = nameVal[1];
                                }
                                dgv.Rows.Add( row );
                            }
                        } else {
                            throw new System.Exception( "Invalid DataAttribute Type for " + co.bindingType + " binding. DataAttribute: " + da.name );
                        }
                        break;
                    // Fills the grid with each node entry's name and value, skipping entries
                    // marked for deletion or kept as temporary.
                    case BindingType.bindingType_dn_NameValuesToDGVrow:
                        DataGridView dgv2 = (DataGridView) co.boundControl;
                        dgv2.Rows.Clear();

                        foreach ( DataAttribute d in dn.entries ) {
                            // Hidden entries still exist in the node; the write-back below decides
                            // their state again when a row with their name appears.
                            if ( d.state == DataAttribute.State._DELETE || d.state == DataAttribute.State._TEMP ) {
                                continue;
                            }
                            object[] row = new object[2];
                            row[0] = d.name;
                            row[1] = d.value;
                            dgv2.Rows.Add( row );
                        }
                        break;
                    // Shows the node's getRdn text; writing back renames the node.
                    case BindingType.bindingType_dn_NodeNameToText:
                        textBox = (TextBox) co.boundControl;
                        textBox.Text = dn.getRdn();
                        break;
                    case BindingType.bindingType_invalid:
                        throw new System.Exception( "Invalid bindingType" );
                    default:
                        throw new System.NotImplementedException( "mapping of bindingtype: " + co.bindingType.ToString() + " has not been implemented." );
                }

                if ( UpdateControlFromDataEvent != null ) {
                    UpdateControlFromDataEvent( co );
                }
            }

            /// <summary>
            /// Turns backslash escapes back into characters: \n, \r and \t become newline, return
            /// and tab, and \\ becomes one backslash.
            /// </summary>
            private string Unescape( string text ) {
                // One pass from left to right, so "\\n" in stored text becomes a real backslash
                // followed by n, not a newline.
                return System.Text.RegularExpressions.Regex.Replace( text, @"\\[\\nrt]", m => m.Value == "\\n" ? "\n" : m.Value == "\\r" ? "\r" : m.Value == "\\t" ? "\t" : "\\" );
            }

            /// <summary>
            /// Backslashes are doubled first so the backslashes added for \n, \r and \t are not
            /// doubled again; "a\b" plus a newline becomes "a\\b\n" in escaped form.
            /// </summary>
            private string Escape( string text ) {
                return text.Replace( "\\", "\\\\" ).Replace( "\n", "\\n" ).Replace( "\r", "\\r" ).Replace( "\t", "\\t" );
            }   

            private MultiConfigDataAttribute tryGetMulticonfigDataAttribute( IDataAttribute da ) {
                return null;
            }

            /// <summary>
            /// Writes the control's current content into its bound data according to the binding
            /// type, updates the entry state, then raises the data-submitted events. Throws if the
            /// control is not bound.
            /// </summary>
            public void updateDataFromControl( Control sender ) {
                bool dataChanged = false;
                object v = null;
                bool valueChangeRequired = false;

                if ( boundObjects.ContainsKey( sender ) ) {
                    CBoundObject b = boundObjects[sender];
                    bool callInvalidationListeners = false;

                            
                    // A subscriber takes over the whole write-back; nothing below runs and
                    // DataSubmittedEvent2 gets null as the old value.
                    if ( UpdateDataFromControlEvent != null ) {
                        UpdateDataFromControlEvent( b, out callInvalidationListeners, out dataChanged );
                        RaiseDataSubmittedEvent( b, dataChanged );
                        return;
                    }
                    // Null for node bindings, whose cases read dn instead.
                    IDataAttribute da = b.boundDataAttribute;
                    object orgVal = null;
                    MultiConfigDataAttribute mda = tryGetMulticonfigDataAttribute( da );
                    if ( mda != null ) {
                        valueChangeRequired = ( selectedControlValueChanged && !mda.isValueSetInActiveConfig );
                    }
                    DataNode dn = b.boundDataNode;
                    TextBox tb = null;
                    

                    // Each case builds the new value in v, compares it with the stored value, and
                    // only on a difference stores it and marks a non-new entry as modified.
                    switch ( b.bindingType ) {
                        case BindingType.bindingType_da_IntBitMaskBindArgsToChecked:
                            if ( !getObjectType( b.boundControl ).Equals( "System.Windows.Forms.CheckBox" ) && !getObjectType( b.boundControl ).Equals( "System.Windows.Forms.RadioButton" ) ) {
                                throw new Exception( "Unsupported Control Type \"" + getObjectType( b.boundControl ) + "\" for BindingType \"" + b.bindingType.ToString() + "\"" );                                
                            }
                            if ( b.boundControl is CheckBox ) {
                                CheckBox cb = (CheckBox) b.boundControl;
                                if ( cb.Checked ) {
                                    // Sets this box's bits and keeps the others: 5 with
                                    // bindArguments 2 gives 5 | 2 = 7.
                                    v = ( (int) da.value | b.bindArguments );
                                } else {
                                    // Clears only this box's bits: 7 with bindArguments 2 gives 7
                                    // & ~2 = 5.
                                    v = ( (int) da.value & ~b.bindArguments );
                                }
                                // Entries in state _NEW keep that state, so newly created data is
                                // not reported as modified.
                                if ( valueChangeRequired || !objectValuesEquals( da.value, v ) ) {
                                    da.value = v;
                                    if ( da.state != DataAttribute.State._NEW ) {
                                        da.state = DataAttribute.State._MODIFIED;
                                    }
                                    dataChanged = true;
                                }
                            } else {
                                RadioButton rb = (RadioButton) b.boundControl;
                                if ( rb.Checked ) {
                                    v = ( (int) da.value | b.bindArguments );
                                } else {
                                    v = ( (int) da.value & ~b.bindArguments );
                                }
                                if ( valueChangeRequired || !objectValuesEquals( da.value, v ) ) {
                                    da.value = v;
                                    if ( da.state != DataAttribute.State._NEW ) {
                                        da.state = DataAttribute.State._MODIFIED;
                                    }
                                    dataChanged = true;
                                }
                            }
                            break;
                        case BindingType.bindingType_da_ValueToText:
                        case BindingType.bindingType_da_ValueToEscapedText:
                            if ( !getObjectType( b.boundControl ).Equals( "System.Windows.Forms.TextBox" ) ) {
                                throw new Exception( "Unsupported Control Type \"" + getObjectType( b.boundControl ) + "\" for BindingType \"" + b.bindingType.ToString() + "\"" );                       
                            }
                            tb = (TextBox) b.boundControl;
                            da = b.boundDataAttribute;
                            // An int value parses the box: text starting with lower-case "0x" is
                            // read as hex and cast to int, anything else goes through intFromText.
                            if ( da.value.GetType() == typeof( System.Int32 ) ) {
                                string s = tb.Text;
                                // Any parse failure in the CDataHelpers calls propagates out of
                                // this method, and no submitted events are raised.
                                if ( s.StartsWith( "0x" ) ) {
                                    v = (int) CDataHelpers.UintFromHex( s );
                                } else {
                                    v = ( CDataHelpers.intFromText( tb.Text ) );
                                }
                            } else if ( da.value.GetType() == typeof( string ) ) {
                                if ( b.bindingType == BindingType.bindingType_da_ValueToEscapedText ) {
                                    v = Escape( tb.Text );
                                } else {
                                    v = tb.Text;
                                }
                            } else if ( da.value.GetType() == typeof( string[] ) ) {
                                v = tb.Lines;
                            } else {
                                throw new System.Exception( "Invalid DataAttribute object Type for Text-mapping: " + getObjectType( da.value ) );
                            }
                            // The comparison sees the previous value because orgVal is captured
                            // just before it is replaced.
                            if ( valueChangeRequired || !objectValuesEquals( da.value, v ) ) {
                                dataChanged = true;
                                orgVal = da.value;
                                da.value = v;
                                if ( da.state != DataAttribute.State._NEW ) {
                                    da.state = DataAttribute.State._MODIFIED;
                                }
                            }
                            break;
                        case BindingType.bindingType_da_ValueToRichText:
                            if ( !( b.boundControl is RichTextBox ) ) {
                                throw new Exception( "Unsupported Control Type \"" + getObjectType( b.boundControl ) + "\" for BindingType \"" + b.bindingType.ToString() + "\"" );                                
                            }
                            RichTextBox rtb = (RichTextBox) b.boundControl;
                            da = b.boundDataAttribute;
                            if ( da.value.GetType() == typeof( string ) ) {
                                v = rtb.Rtf;
                            } else {
                                throw new System.Exception( "Invalid DataAttribute object Type for RichText-mapping: " + getObjectType( da.value ) );
                            }
                            if ( valueChangeRequired || !objectValuesEquals( da.value, v ) ) {
                                dataChanged = true;
                                orgVal = da.value;
                                da.value = v;
                                if ( da.state != DataAttribute.State._NEW ) {
                                    da.state = DataAttribute.State._MODIFIED;
                                }
                            }
                            break;
                        case BindingType.bindingType_da_MultiSZToEditableListBox:
                            if ( !getObjectType( b.boundControl ).Equals( "Solbetec.Controls.EditableListBox" ) ) {
                                throw new Exception( "Unsupported Control Type \"" + getObjectType( b.boundControl ) + "\" for BindingType \"" + b.bindingType.ToString() + "\"" );                                
                            }
                            EditableListBox elb = (EditableListBox) b.boundControl;
                            da = b.boundDataAttribute;
                            if ( da.value.GetType() == typeof( string[] ) ) {
                                dataChanged = false;
                                string[] listItems = elb.Items;
                                // The list is compared by content, so reordering items counts as a
                                // change while an identical list does not.
                                if ( valueChangeRequired || !objectValuesEquals( da.value, listItems ) ) {
                                    dataChanged = true;
                                    // The previous array is kept in oldValue before the new one is
                                    // stored.
                                    da.oldValue = da.value;
                                    da.value = listItems;
                                    if ( da.state != DataAttribute.State._NEW ) {
                                        da.state = DataAttribute.State._MODIFIED;
                                    }
                                }
                            } else {
                                throw new System.Exception( "Invalid DataAttribute Type for for BindingType \"" + b.bindingType.ToString() + "\" DataAttribute: " + da.name );
                            }
                            break;
                        case BindingType.bindingType_da_MultiSZNameValuesToDGV:
                            // The sender is the bound control itself, since it is the map key.
                            DataGridView dgv = (DataGridView) sender;
                            List<string> l = new List<string>();
                            foreach ( DataGridViewRow row in dgv.Rows ) {
                                if ( row.Cells[0].Value != null ) {
                                    // Rows with an empty name are skipped, which drops the grid's
                                    // blank new-row line; a null value gives "name=", so "flag"
                                    // loaded without '=' is written back as "flag=".
                                    l.Add( row.Cells[0].Value + "=" + row.Cells[1].Value );
                                }
                            }
                            string[] multiSZnamevalues = l.ToArray();
                            // Rebuilding the array from the grid means only a change in order,
                            // names or values marks the attribute modified.
                            if ( valueChangeRequired || !objectValuesEquals( da.value, multiSZnamevalues ) ) {
                                dataChanged = true;
                                da.oldValue = da.value;
                                da.value = multiSZnamevalues;
                                if ( da.state != DataAttribute.State._NEW ) {
                                    da.state = DataAttribute.State._MODIFIED;
                                }
                            }
                            break;
                        case BindingType.bindingType_da_ValueToComboBoxItemCKeyValuePairValue:

                            ComboBox combo = (ComboBox) b.boundControl;
                            CKeyValuePair kv = null;
                            // SelectedItem is null when nothing is selected; the manual-text
                            // fallback below then applies.
                            if ( combo.SelectedItem != null && combo.SelectedItem.GetType() == typeof( CKeyValuePair ) ) {
                                kv = (CKeyValuePair) combo.SelectedItem;
                            }
                            // The stored value's type decides how the selected item's value is
                            // read; the cast throws if the item's value has another type.
                            if ( da.value.GetType() == typeof( int ) ) {
                                if ( kv == null ) { // this can happen if the user manually entered text
                                    // With no selected item an int binding stores 0 and a string
                                    // binding the empty string.
                                    v = 0;
                                } else {
                                    v = (int) kv.Value;
                                }
                            } else if ( da.value.GetType() == typeof( string ) ) {
                                if ( kv == null ) { // this can happen if the user manually entered text
                                    v = "";
                                } else {
                                    v = (string) kv.Value;
                                }
                            } else {
                                throw new System.Exception( "Invalid DataAttribute object Type for ComboBox-mapping: " + getObjectType( da.value ) );
                            }
                            if ( valueChangeRequired || !objectValuesEquals( da.value, v ) ) {
                                dataChanged = true;
                                orgVal = da.value;
                                da.value = v;
                                if ( da.state != DataAttribute.State._NEW ) {
                                    da.state = DataAttribute.State._MODIFIED;
                                }
                            }
                            break;
                        // Two passes: the first updates or retires existing entries from the grid
                        // rows, the second creates entries for rows whose names are new.
                        case BindingType.bindingType_dn_NameValuesToDGVrow:
                            DataGridView dgv2 = (DataGridView) sender;
                            // Each entry is matched to the first row whose name cell equals its
                            // name; values are compared and stored as strings.
                            foreach ( DataAttribute d in dn.entries ) {
                                bool found = false;
                                foreach ( DataGridViewRow row in dgv2.Rows ) {
                                    if ( row.Cells[0].Value == null || row.Cells[0].Value.ToString() != d.name ) {
                                        continue;
                                    }
                                    found = true;
                                    string cellValue = "";
                                    if ( row.Cells[1].Value != null ) {
                                        cellValue = row.Cells[1].Value.ToString();
                                    }
                                    if ( d.value.ToString() != cellValue ) {
                                        d.value = cellValue;
                                        dataChanged = true;
                                    }
                                    // A temporary entry that has a row again becomes new, with its
                                    // current value as its baseline.
                                    if ( d.state == DataAttribute.State._TEMP ) {
                                        d.oldValue = d.value;
                                        d.state = DataAttribute.State._NEW;
                                    } else if ( d.state != DataAttribute.State._NEW ) {
                                        if ( objectValuesEquals( d.oldValue, d.value ) ) {
                                            d.state = DataAttribute.State._UNMODIFIED;
                                        } else {
                                            d.state = DataAttribute.State._MODIFIED;
                                        }
                                    }
                                    break;
                                }
                                // An entry with no row is removed logically: new or temporary
                                // entries become _TEMP, others _DELETE, and both states are hidden
                                // on the next redisplay.
                                if ( !found ) {
                                    dataChanged = true;
                                    // _TEMP lets an entry that never existed in stored data come
                                    // back as _NEW if its row reappears.
                                    if ( d.state == DataAttribute.State._NEW || d.state == DataAttribute.State._TEMP ) {
                                        d.state = DataAttribute.State._TEMP;
                                    } else {
                                        d.state = DataAttribute.State._DELETE;
                                    }
                                }
                            }

                            // Second pass over rows with a name: a name the node does not already
                            // have gets a new DataAttribute in state _NEW.
                            foreach ( DataGridViewRow row in dgv2.Rows ) {
                                if ( row.Cells[0].Value != null ) {
                                    da = null;
                                    // tryGetEntryByName decides whether a row is new, so a row
                                    // named like an entry already in state _DELETE or _TEMP does
                                    // not get a second entry here.
                                    if ( !dn.tryGetEntryByName( row.Cells[0].Value.ToString(), out da ) ) {
                                        // A null value cell gives an empty string value.
                                        if ( row.Cells[1].Value == null ) {
                                            da = new DataAttribute( dn, row.Cells[0].Value.ToString(), "", DataAttribute.State._NEW, true );
                                            dataChanged = true;
                                        } else {
                                            da = new DataAttribute( dn, row.Cells[0].Value.ToString(), row.Cells[1].Value.ToString(), DataAttribute.State._NEW, true );
                                            dataChanged = true;
                                        }
                                    }
                                }
                            }
                            break;
                        // Renames the node only when the text differs from getRdn, and keeps the
                        // old name for DataSubmittedEvent2.
                        case BindingType.bindingType_dn_NodeNameToText:
                            tb = (TextBox) b.boundControl;
                            dn = b.boundDataNode;
                            // The unchanged case leaves orgVal null and dataChanged false.
                            if ( dn.getRdn() != tb.Text ) {
                                orgVal = dn.getRdn();
                                dataChanged = true;
                                dn.rename( tb.Text );
                            }
                            break;
                        case BindingType.bindingType_invalid:
                            throw new System.Exception( "Invalid bindingType" );
                        default:
                            throw new System.NotImplementedException( "mapping of bindingtype: " + b.bindingType.ToString() + " has not been implemented." );
                    }

                    // Raised after every successful pass, whether or not data changed, so
                    // listeners can tell a submit with no change from one with a change.
                    if ( DataSubmittedEvent != null ) {
                        DataSubmittedEvent( b, dataChanged );
                    }
                    // orgVal is set only by the text, rich text, combo box and node-name cases;
                    // the other cases pass null.
                    if ( DataSubmittedEvent2 != null ) {
                        DataSubmittedEvent2( b, dataChanged, orgVal );
                    }
                } else {
                    throw new System.Exception( "object: " + sender.GetType().ToString() + " name: " + sender.Name + " not found in boundObjects" );
                }            
            }

            /// <summary>
            /// Raises both submitted events for a binding without writing anything; the old value
            /// is always null. updateDataFromControl uses it after a custom
            /// UpdateDataFromControlEvent handler.
            /// </summary>
            public void RaiseDataSubmittedEvent(CBoundObject bo, bool dataChanged) {
                if (DataSubmittedEvent != null) {
                    DataSubmittedEvent(bo, dataChanged);
                }
                if (DataSubmittedEvent2 != null) {
                    DataSubmittedEvent2(bo, dataChanged, null);
                }
            }
	}
}
