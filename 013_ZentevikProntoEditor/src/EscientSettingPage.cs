/*
 * Binds the host-name/IP choice, the two address boxes and the media-type combo box on this tab
 * page to one EscientServerActivity, turning user edits into commands submitted to the active
 * project's CommandManager. RefreshPage moves the model-change subscription to the new activity,
 * looks up and hooks the controls once, and then fills them from the model. The submit flag is
 * cleared while the page itself writes model values into controls, so control events raised by
 * those writes submit nothing. Model changes this page initiated are ignored when echoed back. A
 * refused command is disposed and the control is reset to the model value.
 */
using System;
using System.Windows.Forms;
using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
	public class EscientSettingPage : TabPage
	{
		/// <summary>
		/// Set after the named child controls have been looked up and their handlers attached, so
		/// CheckAndInitializeControls does that work once per page instance.
		/// </summary>
		private bool initializeControls;
		private CommandManager commandManager;
		private EscientServerActivity curEscientActivity;
		private RadioButton hostNameRadioButton;
		private TextBoxControl hostNameTextBox;
		private RadioButton iPAddressRadioButton;
		private IPTextBoxControl escientSettingIPAddressTextBox;
		private ComboBox escientActivityTypeComboBox;
		/// <summary>
		/// Gate for every path that submits a command: while false, the radio, combo and text-box
		/// submit helpers do nothing. Reset leaves it false until the next RefreshPage.
		/// </summary>
		private bool submit = true;

		/// <summary>
		/// Rebinds the page to activity; passing the activity that is already bound returns at once
		/// without touching the controls.
		/// </summary>
		public void RefreshPage( Activity activity )
		{
			if( curEscientActivity == (activity as EscientServerActivity) ) return;

			// The handler must be removed from the old activity before curEscientActivity is
			// overwritten, or the previous activity would keep writing its changes into these
			// controls.
			UnSubscribeToPrevElementEvents();
			submit = true;

			curEscientActivity = activity as EscientServerActivity;

			SubscribeToEscientSettingsEvents();
			CheckAndInitializeControls();
			// Fetched on every refresh, so commands go to whichever project is active when the
			// page is bound.
			commandManager = SolutionManager.Instance.ActiveProject.CommandManager;
			// Checking a radio button below fires its CheckedChanged handler, and setting the
			// combo text can fire SelectedIndexChanged; with submit false those echoes of the
			// model submit no command.
			submit = false;

			// Only the box for the stored address type is enabled and filled; the radio button's
			// CheckedChanged handler disables and clears the other box.
			if( curEscientActivity.NetworkAddress.Type == NetworkAddressType.HostName )
			{
				hostNameRadioButton.Checked = true;	
				hostNameTextBox.Enabled = true;				
				hostNameTextBox.Text = curEscientActivity.NetworkAddress.HostName;
			}
			else
			{
				iPAddressRadioButton.Checked = true;
				escientSettingIPAddressTextBox.Enabled = true;
				escientSettingIPAddressTextBox.Text = curEscientActivity.NetworkAddress.IpAddress;
			}

			// The combo shows the enum name of MediaType, and its handler casts SelectedIndex back
			// to MediaServerType, so the item order must match the enum's value order.
			escientActivityTypeComboBox.Text = curEscientActivity.MediaType.ToString();

			submit = true;
		}

		#region event handling [ActivityPage]

		/// <summary>
		/// Raised by both address boxes. Before an Undo, an edit still sitting in the focused box
		/// is committed as its own command, so the undo reverts that edit rather than an earlier
		/// one; Redo commits nothing first.
		/// </summary>
		public void HandleUndoRedo( object sender, UndoRedoEventArgs e )
		{
			if ( e.curOperation.Equals( "Undo" ) )
			{
				CommitUnsavedWork();
				if ( commandManager.CanUndo )
				{
					commandManager.Undo();
				}
			}
			else if ( e.curOperation.Equals( "Redo" ) )
			{
				if ( commandManager.CanRedo )
				{
					commandManager.Redo();
				}
			}
		}

		/// <summary>
		/// The address boxes otherwise submit only on Leave; this flushes the text of whichever box
		/// holds focus when it differs from the model. The IP box is tested with ContainsFocus,
		/// which is also true when one of its child controls has focus.
		/// </summary>
		public void CommitUnsavedWork()
		{
			if( curEscientActivity == null ) return;

			if( hostNameTextBox.Focused)
			{
				if( hostNameTextBox.Text != curEscientActivity.NetworkAddress.HostName)
				{
					SubmitHostNameChangedCommand();
				}
			}
			else if( escientSettingIPAddressTextBox.ContainsFocus )
			{
				if( escientSettingIPAddressTextBox.Text != curEscientActivity.NetworkAddress.IpAddress)
				{
					SubmitIPAddressChangedCommand();
				}
			}
		}

		/// <summary>
		/// After this, submit stays false and no activity is bound, so control events submit
		/// nothing until RefreshPage runs again.
		/// </summary>
		public void Reset()
		{
			UnSubscribeToPrevElementEvents();
			curEscientActivity = null;
			submit = false;
		}

		private void SubscribeToEscientSettingsEvents()
		{
			if( curEscientActivity == null ) return;

			curEscientActivity.EscientActivityAttributeChanged += new EventHandler<EscientActivityAttributeChangeEventArgs>(escient_escientServerSettingsChanged);
		}

		private void UnSubscribeToPrevElementEvents()
		{
			if( curEscientActivity == null ) return;

			// A new delegate for the same target and method compares equal to the one added, so
			// this removes the earlier subscription.
			curEscientActivity.EscientActivityAttributeChanged -= new EventHandler<EscientActivityAttributeChangeEventArgs>(escient_escientServerSettingsChanged);
		}

		/// <summary>
		/// Mirrors into the controls address or media-type changes made by any initiator other than
		/// this page; the page's own submissions return early because the controls already show
		/// them.
		/// </summary>
		private void escient_escientServerSettingsChanged(object sender, EscientActivityAttributeChangeEventArgs e)
		{
			if( e.Initiator == this ) return;

			EscientServerActivity escientActivity = sender as EscientServerActivity;

			// Checking a radio button or setting the combo text below fires handlers that would
			// otherwise submit the value straight back as a new command.
			submit = false;			

			if(e.NetworkAddressChanged)
			{
				// Enabled is not set here; the CheckedChanged handler of the radio button being
				// checked enables its box and disables and clears the other.
				if( escientActivity.NetworkAddress.Type == NetworkAddressType.HostName )
				{
					hostNameRadioButton.Checked = true;
					hostNameTextBox.Text = escientActivity.NetworkAddress.HostName;
				}
				else
				{
					iPAddressRadioButton.Checked = true;
					escientSettingIPAddressTextBox.Text = escientActivity.NetworkAddress.IpAddress;
				}
			}

			if(e.MediaTypeChanged)
			{
				escientActivityTypeComboBox.Text = escientActivity.MediaType.ToString();
			}

			submit = true;
		}

		/// <summary>
		/// Controls are found by name path: both radio buttons sit in EscientPanel inside
		/// EscientSettingGroupBox, the two boxes directly in the group box, and the combo directly
		/// on the page.
		/// </summary>
		private void CheckAndInitializeControls()
		{
			if( !initializeControls )
			{
				initializeControls = true;

				hostNameRadioButton = this.Controls[ "EscientSettingGroupBox" ].Controls[ "EscientPanel" ].Controls[ "HostNameRadioButton" ] as RadioButton;

				hostNameTextBox = this.Controls[ "EscientSettingGroupBox" ].Controls[ "HostNameTextBox" ] as TextBoxControl;

				iPAddressRadioButton = this.Controls[ "EscientSettingGroupBox" ].Controls[ "EscientPanel" ].Controls[ "IPAddressRadioButton" ] as RadioButton;

				escientSettingIPAddressTextBox = this.Controls[ "EscientSettingGroupBox" ].Controls[ "EscientSettingIPAddressTextBox" ] as IPTextBoxControl;

				escientActivityTypeComboBox = this.Controls[ "EscientActivityTypeComboBox" ] as ComboBox;

				iPAddressRadioButton.CheckedChanged += new EventHandler( IPAddressRadioButton_CheckedChanged );

				hostNameRadioButton.CheckedChanged += new EventHandler( HostNameRadioButton_CheckedChanged );

				escientSettingIPAddressTextBox.KeyDown += new KeyEventHandler( EscientSettingIPAddressTextBox_KeyDown );

				escientSettingIPAddressTextBox.Leave += new EventHandler( EscientSettingIPAddressTextBox_Leave );

				hostNameTextBox.KeyDown += new KeyEventHandler( HostNameTextBox_Keydown );

				hostNameTextBox.Leave += new EventHandler( HostNameTextBox_Leave );

				hostNameTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>( HandleUndoRedo );

				escientActivityTypeComboBox.SelectedIndexChanged += new EventHandler( EscientActivityTypeComboBox_SelectedIndexChanged );

				escientSettingIPAddressTextBox.HandleUndoRedo += new EventHandler<UndoRedoEventArgs>( HandleUndoRedo );
			}
		}
		#endregion

		#region Event/ Command Helpers [ActivityPage]

		/// <summary>
		/// Builds a fresh IpAddress-type NetworkAddress from the box text. Nothing is submitted
		/// when no activity is bound, when submit is false, or when the text already equals the
		/// model IP.
		/// </summary>
		private void SubmitIPAddressChangedCommand()
		{
			if( curEscientActivity == null ) return;

			if( submit )
			{
				if (curEscientActivity.NetworkAddress.IpAddress == escientSettingIPAddressTextBox.Text)return;

				NetworkAddress networkAddress = new NetworkAddress();
				networkAddress.Type = NetworkAddressType.IpAddress;
				networkAddress.IpAddress = this.escientSettingIPAddressTextBox.Text;
				EscientActivityNetworkAddressCommand escientActivityNetworkAddressCommand = new EscientActivityNetworkAddressCommand( curEscientActivity, networkAddress );

				if( !commandManager.SubmitCommand(this, escientActivityNetworkAddressCommand ) )
				{
					escientActivityNetworkAddressCommand.Dispose();
					escientActivityNetworkAddressCommand = null;
					escientSettingIPAddressTextBox.Text = curEscientActivity.NetworkAddress.IpAddress;
					return;
				}
			}
		}

		/// <summary>
		/// Same pattern as the IP helper, building a HostName-type address from the host-name box.
		/// </summary>
		private void SubmitHostNameChangedCommand()
		{
			if( curEscientActivity == null ) return;

			if( submit )
			{
				if (curEscientActivity.NetworkAddress.HostName == hostNameTextBox.Text)return;

				NetworkAddress networkAddress = new NetworkAddress();
				networkAddress.Type = NetworkAddressType.HostName;
				networkAddress.HostName = this.hostNameTextBox.Text;
				EscientActivityNetworkAddressCommand escientActivityNetworkAddressCommand = new EscientActivityNetworkAddressCommand( curEscientActivity, networkAddress );

				if( !commandManager.SubmitCommand(this, escientActivityNetworkAddressCommand ) )
				{
					escientActivityNetworkAddressCommand.Dispose();
					escientActivityNetworkAddressCommand = null;
					hostNameTextBox.Text = curEscientActivity.NetworkAddress.HostName;
					return;
				}
			}
		}
		#endregion

		#region Event Handler [ActivityPage]
		/// <summary>
		/// Runs both when the button is checked and when it is unchecked; only the checked case
		/// acts. It switches the UI to IP mode and, unless the model is already IP, submits an
		/// address built from whatever the IP box holds at that moment.
		/// </summary>
		private void IPAddressRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if( iPAddressRadioButton.Checked )
			{
				escientSettingIPAddressTextBox.Enabled = true;
				hostNameTextBox.Enabled = false;	
				hostNameTextBox.Text = "";

				if(curEscientActivity != null && curEscientActivity.NetworkAddress.Type == NetworkAddressType.IpAddress) return;

				if( submit )
				{
					NetworkAddress networkAddress = new NetworkAddress();
					networkAddress.Type = NetworkAddressType.IpAddress;
					networkAddress.IpAddress = this.escientSettingIPAddressTextBox.Text;
					EscientActivityNetworkAddressCommand escientActivityNetworkAddressCommand = new EscientActivityNetworkAddressCommand( curEscientActivity, networkAddress );

					if( !commandManager.SubmitCommand(this, escientActivityNetworkAddressCommand ) )
					{
						escientActivityNetworkAddressCommand.Dispose();
						escientActivityNetworkAddressCommand = null;
						// On refusal the host-name button is checked again and its text restored
						// from the model.
						hostNameRadioButton.Checked = true;
						hostNameTextBox.Text = curEscientActivity.NetworkAddress.HostName;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Mirror of the IP handler: switches to host-name mode, clears the IP box, and submits the
		/// host-name box text unless the model already uses a host name.
		/// </summary>
		private void HostNameRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if( hostNameRadioButton.Checked )
			{
				escientSettingIPAddressTextBox.Enabled = false;
				hostNameTextBox.Enabled = true;
				escientSettingIPAddressTextBox.Clear();

				if(curEscientActivity != null && curEscientActivity.NetworkAddress.Type == NetworkAddressType.HostName) return;

				if( submit )
				{
					NetworkAddress networkAddress = new NetworkAddress();
					networkAddress.Type = NetworkAddressType.HostName;
					networkAddress.HostName = this.hostNameTextBox.Text;
					EscientActivityNetworkAddressCommand escientActivityNetworkAddressCommand = new EscientActivityNetworkAddressCommand( curEscientActivity, networkAddress );

					if( !commandManager.SubmitCommand(this, escientActivityNetworkAddressCommand ) )
					{
						escientActivityNetworkAddressCommand.Dispose();
						escientActivityNetworkAddressCommand = null;
						// On refusal the IP button is checked again and its text restored from the model.
						iPAddressRadioButton.Checked = true;
						escientSettingIPAddressTextBox.Text = curEscientActivity.NetworkAddress.IpAddress;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Return moves focus onward, which fires Leave and so submits the IP text through
		/// SubmitIPAddressChangedCommand.
		/// </summary>
		private void EscientSettingIPAddressTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData.Equals(Keys.Return))
			{
				this.SelectNextControl(escientSettingIPAddressTextBox, true, true, true, true);
			}
		}

		private void EscientSettingIPAddressTextBox_Leave(object sender, EventArgs e)
		{
			this.SubmitIPAddressChangedCommand();
		}

		private void HostNameTextBox_Keydown(object sender, KeyEventArgs e)
		{
			if (e.KeyData.Equals(Keys.Return))
			{
				// The search starts from the IP box, not the host-name box, so focus goes to the
				// control after the IP box; leaving the host-name box still fires its Leave and
				// submits.
				this.SelectNextControl(escientSettingIPAddressTextBox, true, true, true, true);
			}
		}

		private void HostNameTextBox_Leave(object sender, EventArgs e)
		{
			this.SubmitHostNameChangedCommand();
		}

		/// <summary>
		/// SelectedIndex is cast straight to MediaServerType, so index n must be enum value n.
		/// Nothing is submitted when the combo text already matches the model's MediaType name.
		/// </summary>
		private void EscientActivityTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if( submit )
			{
				if( curEscientActivity.MediaType.ToString() == escientActivityTypeComboBox.Text ) return;

				EscientActivityMediaTypeCommand escientActivityMediaTypeCommand = 
					new EscientActivityMediaTypeCommand(curEscientActivity, 
					(EscientServerActivity.MediaServerType)escientActivityTypeComboBox.SelectedIndex);

				if( !commandManager.SubmitCommand(this, escientActivityMediaTypeCommand ) )
				{
					escientActivityMediaTypeCommand.Dispose();
					escientActivityMediaTypeCommand = null;

					escientActivityTypeComboBox.Text = curEscientActivity.MediaType.ToString();
					return;
				}
			}
		}
		#endregion 
	}
}
