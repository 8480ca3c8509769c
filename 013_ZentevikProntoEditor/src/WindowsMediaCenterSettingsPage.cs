/*
 * A settings tab that shows and edits the network address of a Windows Media Center activity, as
 * either a host name or an IP address chosen by two radio buttons. RefreshPage binds the page to
 * an activity: it moves the attribute-changed subscription to that activity, looks up the named
 * child controls once, and loads the stored address with the initialize flag cleared. User edits
 * are committed when a box loses focus or a radio button is checked, each as a
 * MediaCenterActivityNetworkAddressCommand submitted to the active project's command manager; a
 * refused command puts the stored value back. Changes raised by others arrive through the
 * activity's event and are copied into the controls with the submit flag cleared, so they are not
 * submitted again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zentevik.Pronto.Controls;

namespace Zentevik.Pronto.Editor
{
    public class WindowsMediaCenterSettingsPage : TabPage
    {
        /// <summary>
        /// Command manager of the active project, fetched on each RefreshPage; all edits and
        /// undo/redo go through it.
        /// </summary>
        private CommandManager commandManager = null;
        /// <summary>
        /// Activity currently shown; null before the first RefreshPage and after Reset.
        /// </summary>
        private WindowsMediaCenterActivity curWMCenter = null;
        /// <summary>
        /// False while RefreshPage writes stored values into the controls, so the handlers those
        /// writes trigger do not submit commands.
        /// </summary>
        private bool initialize;
        /// <summary>
        /// Set once the child controls are looked up and their handlers attached, so handlers are
        /// never attached twice.
        /// </summary>
        private bool initializeControls;
        /// <summary>
        /// Cleared while external changes are mirrored into the controls and after Reset; edit
        /// handlers submit only when both this and initialize are true.
        /// </summary>
        private bool submit = true;
        private RadioButton wMCIPAddressRadioButton = null;
        private RadioButton wMCHostNameRadioButton = null;
        private IPTextBoxControl wMCIPBox = null;
        private TextBoxControl wMCHostNameTextBox = null;

        public void RefreshPage(Activity activity)
        {
            // Nothing to do when the page already shows this activity; an activity of another kind
            // casts to null and so matches a page with no activity.
            if (curWMCenter == activity as WindowsMediaCenterActivity)
            {
                return;
            }

            // Drops the old activity's subscription before switching, so the page stops reacting
            // to an activity it no longer shows.
            UnSubscribeToWMCenterSettingsEvents();

            submit = true;

            curWMCenter = activity as WindowsMediaCenterActivity;

            SubscribeToWMCenterSettingsEvents(curWMCenter);

            // Must come before the writes below, which use the control fields.
            CheckAndInitializeControls();

            commandManager = SolutionManager.Instance.ActiveProject.CommandManager;

            // Setting Checked below raises CheckedChanged; with initialize false those handlers
            // only enable or clear controls.
            initialize = false;

            // Any type other than HostName is shown as an IP address.
            if (curWMCenter.NetworkAddress.Type == NetworkAddressType.HostName)
            {
                wMCHostNameRadioButton.Checked = true;
                wMCHostNameTextBox.Enabled = true;
                wMCHostNameTextBox.Text = curWMCenter.NetworkAddress.HostName;
            }
            else //NetworkAddressType.IpAddress
            {
                wMCIPAddressRadioButton.Checked = true;
                wMCIPBox.Enabled = true;
                wMCIPBox.Text = curWMCenter.NetworkAddress.IpAddress;
            }

            initialize = true;
        }

        /// <summary>
        /// Undo commits the text being typed first, so that pending edit becomes a command on the
        /// stack and the Undo that follows reverts it; Redo commits nothing. Other operation
        /// strings are ignored.
        /// </summary>
        public void HandleUndoRedo(object sender, UndoRedoEventArgs e)
        {
            // Undo related code :
            if (e.curOperation.Equals("Undo"))
            {
                CommitUnsavedWork();

                if (commandManager.CanUndo)
                {
                    commandManager.Undo();
                }
            }
            else if (e.curOperation.Equals("Redo"))
            {
                if (commandManager.CanRedo)
                {
                    commandManager.Redo();
                }
            }
        }

        /// <summary>
        /// Commits the box that still has focus, since its Leave handler, the normal commit point,
        /// has not fired yet. The IP box is tested with ContainsFocus, which is also true when
        /// focus is on one of its child controls.
        /// </summary>
        public void CommitUnsavedWork()
        {
            if (curWMCenter == null)
            {
                return;
            }

            if (wMCHostNameTextBox.Focused)
            {
                // Submits only when the text differs from the stored host name.
                if (wMCHostNameTextBox.Text != curWMCenter.NetworkAddress.HostName)
                {
                    SubmitHostNameChangedCommand(wMCHostNameTextBox);
                }
            }
            else if (wMCIPBox.ContainsFocus)
            {
                if (wMCIPBox.Text != curWMCenter.NetworkAddress.HostName)
                {
                    SubmitIPAddressChangedCommand(wMCIPBox);
                }
            }
        }

        /// <summary>
        /// Detaches from the activity and blocks submissions; the next RefreshPage sets submit back
        /// to true.
        /// </summary>
        public void Reset()
        {
            UnSubscribeToWMCenterSettingsEvents();
            curWMCenter = null;
            submit = false;
        }

        #region Private Functions
        /// <summary>
        /// Controls are found by name in the page's control tree: the radio buttons inside WMCPanel
        /// within WMSGroupBox, the two boxes directly in WMSGroupBox.
        /// </summary>
        private void CheckAndInitializeControls()
        {
            if (!initializeControls)
            {
                initializeControls = true;

                wMCIPAddressRadioButton = Controls["WMSGroupBox"].Controls["WMCPanel"].Controls["WMSIPAddressRadioButton"] as RadioButton;
                wMCHostNameRadioButton = Controls["WMSGroupBox"].Controls["WMCPanel"].Controls["WMSHostNameRadioButton"] as RadioButton;
                wMCIPBox = Controls["WMSGroupBox"].Controls["WMSIPBox"] as IPTextBoxControl;
                wMCHostNameTextBox = Controls["WMSGroupBox"].Controls["WMSHostNameTextBox"] as TextBoxControl;

                wMCHostNameRadioButton.CheckedChanged += new EventHandler(WMSHostNameRadioButton_CheckedChanged);
                wMCIPAddressRadioButton.CheckedChanged += new EventHandler(WMSIPAddressRadioButton_CheckedChanged);
                wMCIPBox.KeyDown += new KeyEventHandler(WMSIPBox_KeyDown);
                wMCIPBox.Leave += new EventHandler(WMSIPBox_Leave);
                wMCHostNameTextBox.KeyDown += new KeyEventHandler(WMSHostNameTextBox_KeyDown);
                wMCHostNameTextBox.Leave += new EventHandler(WMSHostNameTextBox_Leave);
                // Both boxes route their undo/redo requests to HandleUndoRedo.
                wMCHostNameTextBox.HandleUndoRedo += this.HandleUndoRedo;
                wMCIPBox.HandleUndoRedo += this.HandleUndoRedo;
            }
        }

        /// <summary>
        /// Leaving the IP box without changing it submits nothing, because the text equals the
        /// stored IP address. On a refused command the box is reset to the stored IP address.
        /// </summary>
        private void SubmitIPAddressChangedCommand(object sender)
        {
            if (curWMCenter == null)
            {
                return;
            }

            if (initialize && submit)
            {

                NetworkAddress oldNetworkAddress = curWMCenter.NetworkAddress;

                if (oldNetworkAddress.IpAddress == (sender as IPTextBoxControl).Text)
                {
                    return;
                }

                // The new address starts from default, so only its type and IP address are set.
                NetworkAddress networkAddress = default(NetworkAddress);
                networkAddress.Type = NetworkAddressType.IpAddress;
                networkAddress.IpAddress = (sender as IPTextBoxControl).Text;

                MediaCenterActivityNetworkAddressCommand command = new MediaCenterActivityNetworkAddressCommand(curWMCenter, networkAddress);

                // The page passes itself as submitter; wmcenter_wmcenterSettingsChanged ignores
                // events whose Initiator is this page, so a change made here is not written back
                // into the controls.
                if (!commandManager.SubmitCommand(this, command))
                {
                    // Command submission failed
                    command.Dispose();
                    command = null;
                    (sender as IPTextBoxControl).Text = curWMCenter.NetworkAddress.IpAddress;
                }
            }
        }

        /// <summary>
        /// Same flow as the IP address, for the host-name box: equal text submits nothing, a
        /// refused command restores the stored host name.
        /// </summary>
        private void SubmitHostNameChangedCommand(object sender)
        {
            if (curWMCenter == null)
            {
                return;
            }

            if (initialize && submit)
            {
                NetworkAddress oldNetworkAddress = curWMCenter.NetworkAddress;

                if (oldNetworkAddress.HostName == (sender as TextBoxControl).Text)
                {
                    return;
                }

                NetworkAddress networkAddress = default(NetworkAddress);
                networkAddress.Type = NetworkAddressType.HostName;
                networkAddress.HostName = (sender as TextBoxControl).Text;

                MediaCenterActivityNetworkAddressCommand command = new MediaCenterActivityNetworkAddressCommand(curWMCenter, networkAddress);

                if (!commandManager.SubmitCommand(this, command))
                {
                    // Command submission failed
                    command.Dispose();
                    command = null;
                    (sender as TextBoxControl).Text = curWMCenter.NetworkAddress.HostName;
                }
            }
        }

        /// <summary>
        /// Callers unsubscribe from the previous activity first; RefreshPage does this before
        /// calling here.
        /// </summary>
        private void SubscribeToWMCenterSettingsEvents(WindowsMediaCenterActivity windowsMediaCenterActivity)
        {
            windowsMediaCenterActivity.MediaCenterActivityAttributeChanged +=
                wmcenter_wmcenterSettingsChanged;
        }

        /// <summary>
        /// The null check lets RefreshPage call this on first use and after Reset.
        /// </summary>
        private void UnSubscribeToWMCenterSettingsEvents()
        {
            if (curWMCenter == null)
            {
                return;
            }

            curWMCenter.MediaCenterActivityAttributeChanged -=
                wmcenter_wmcenterSettingsChanged;
        }

        /// <summary>
        /// Mirrors address changes made by other initiators into the controls; only events with
        /// NetworkAddressChanged set touch them.
        /// </summary>
        private void wmcenter_wmcenterSettingsChanged(object sender, MediaCenterActivityAttributeChangeEventArgs e)
        {
            if (e.Initiator == this)
            {
                return;
            }

            WindowsMediaCenterActivity windowsMediaCenter = sender as WindowsMediaCenterActivity;

            // Setting Checked and Text below raises the control handlers; with submit false they
            // do not submit commands that would repeat the change.
            submit = false;

            if (e.NetworkAddressChanged)
            {
                if (windowsMediaCenter.NetworkAddress.Type == NetworkAddressType.HostName)
                {
                    wMCHostNameRadioButton.Checked = true;
                    wMCHostNameTextBox.Text = windowsMediaCenter.NetworkAddress.HostName;
                }
                else // type = NetworkAddressType.IpAddress
                {
                    wMCIPAddressRadioButton.Checked = true;
                    wMCIPBox.Text = windowsMediaCenter.NetworkAddress.IpAddress;
                }
            }

            submit = true;
        }

        #endregion Private Functions

        #region Control Callbacks
        /// <summary>
        /// Checking the IP button disables and empties the host-name box whatever the flags are; a
        /// command is submitted only if the stored address is of host-name type, using the IP box's
        /// current text. If the command is refused the button is unchecked.
        /// </summary>
        private void WMSIPAddressRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Checked)
            {
                wMCHostNameTextBox.Enabled = false;
                wMCIPBox.Enabled = true;
                wMCHostNameTextBox.Text = "";

                if (initialize && submit)
                {
                    // With no activity bound the old address counts as host-name type, so the type
                    // test below does not return.
                    NetworkAddress oldNetworkAddress = default(NetworkAddress);
                    oldNetworkAddress.Type = NetworkAddressType.HostName;
                    oldNetworkAddress.HostName = "";
                    oldNetworkAddress.IpAddress = "";
                    if (curWMCenter != null)
                    {
                        oldNetworkAddress = curWMCenter.NetworkAddress;
                    }

                    // Stored address is already an IP address, so switching changes nothing
                    // stored.
                    if (oldNetworkAddress.Type == NetworkAddressType.IpAddress)
                    {
                        return;
                    }

                    NetworkAddress networkAddress = default(NetworkAddress);
                    networkAddress.Type = NetworkAddressType.IpAddress;
                    networkAddress.IpAddress = wMCIPBox.Text;

                    MediaCenterActivityNetworkAddressCommand command = new MediaCenterActivityNetworkAddressCommand(curWMCenter, networkAddress);

                    if (!commandManager.SubmitCommand(this, command))
                    {
                        // Command submission failed
                        command.Dispose();
                        command = null;
                        (sender as RadioButton).Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// The enabling and clearing run before the Checked test, so they also run when this button
        /// is unchecked; a command is built only when the button is checked and the stored address
        /// is not already a host name. A refused command unchecks the button.
        /// </summary>
        private void WMSHostNameRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            wMCHostNameTextBox.Enabled = true;
            wMCIPBox.Enabled = false;
            wMCIPBox.Clear();

            if (initialize && submit)
            {
                NetworkAddress oldNetworkAddress = default(NetworkAddress);
                oldNetworkAddress.Type = NetworkAddressType.HostName;
                oldNetworkAddress.HostName = "";
                oldNetworkAddress.IpAddress = "";
                if (curWMCenter != null)
                {
                    oldNetworkAddress = curWMCenter.NetworkAddress;
                }

                // Stored address is already a host name, so nothing is submitted.
                if (oldNetworkAddress.Type == NetworkAddressType.HostName)
                {
                    return;
                }

                NetworkAddress networkAddress = default(NetworkAddress);
                if ((sender as RadioButton).Checked)
                {
                    networkAddress.Type = NetworkAddressType.HostName;
                    networkAddress.HostName = wMCHostNameTextBox.Text;

                    MediaCenterActivityNetworkAddressCommand command = new MediaCenterActivityNetworkAddressCommand(curWMCenter, networkAddress);

                    if (!commandManager.SubmitCommand(this, command))
                    {
                        // Command submission failed
                        command.Dispose();
                        command = null;
                        (sender as RadioButton).Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Return moves focus forward to the next tab stop, wrapping past the last one; the
        /// resulting Leave commits the IP address.
        /// </summary>
        private void WMSIPBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as IPTextBoxControl, true, true, true, true);
            }
        }

        /// <summary>
        /// Leave is where a typed IP address is normally committed.
        /// </summary>
        private void WMSIPBox_Leave(object sender, EventArgs e)
        {
            SubmitIPAddressChangedCommand(sender);
        }

        /// <summary>
        /// Same as the IP box, but without wrapping, so on the last control focus stays and no
        /// Leave fires.
        /// </summary>
        private void WMSHostNameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectNextControl(sender as TextBoxControl, true, true, true, false);
            }
        }

        /// <summary>
        /// Leave is where a typed host name is normally committed.
        /// </summary>
        private void WMSHostNameTextBox_Leave(object sender, EventArgs e)
        {
            SubmitHostNameChangedCommand(sender);
        }

        #endregion
    }
}
