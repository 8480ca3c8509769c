/*
 * Keeps the bindings of commands to toolbar items. AddCommand registers a command and shows its
 * state at once. Application.Idle then calls UpdateCommands, which runs the update handlers,
 * copies their state onto the items and drops bindings whose items are all null or disposed.
 * Clicks come back through one shared handler that finds the binding by sender. Dispose detaches
 * from Idle and from every click.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zentevik.Pronto.Common
{
    /// <summary>
    /// Binds each MenuCommand to its menu item and toolbar button (either may be null): a click
    /// on either runs the command, and while the application is idle every update handler runs
    /// and its state is shown on the item and the button.
    /// </summary>
    public class MenuCommandManager : IDisposable
    {
        private class Binding
        {
            public MenuCommand Command;
            public ToolStripItem MenuItem;
            public ToolStripItem Button;
        }

        /// <summary>
        /// Searched one by one on every click, in the order the bindings were added.
        /// </summary>
        private List<Binding> bindings = new List<Binding>();
        private bool disposed;

        public MenuCommandManager()
        {
            // Application.Idle is static, so the manager stays subscribed, and stays reachable,
            // until Dispose removes the handler.
            Application.Idle += new EventHandler(OnIdle);
        }

        public void AddCommand(MenuCommand command, ToolStripItem menuItem, ToolStripItem toolbarButton)
        {
            // Passes the command's own current state, so this overload leaves Enabled and Checked
            // as they are.
            AddCommand(command, command.Enabled, command.Checked, menuItem, toolbarButton);
        }

        /// <summary>
        /// Adds a command with its first enabled and checked state; a command without an update
        /// handler keeps that state.
        /// </summary>
        public void AddCommand(MenuCommand command, bool enabled, bool isChecked, ToolStripItem menuItem, ToolStripItem toolbarButton)
        {
            command.Enabled = enabled;
            command.Checked = isChecked;

            Binding binding = new Binding();
            binding.Command = command;
            binding.MenuItem = menuItem;
            binding.Button = toolbarButton;
            bindings.Add(binding);

            // Both items share one handler, and OnItemClick finds the binding by comparing the
            // sender.
            if (menuItem != null)
                menuItem.Click += new EventHandler(OnItemClick);
            if (toolbarButton != null)
                toolbarButton.Click += new EventHandler(OnItemClick);

            // Shows the first state at once instead of waiting for the next idle pass.
            Show(binding);
        }

        /// <summary>Runs every update handler and shows the resulting state.</summary>
        public void UpdateCommands()
        {
            // Loops over a copy because bindings may be removed during the loop. A binding with
            // both items null is dropped on the first pass.
            foreach (Binding binding in bindings.ToArray())
            {
                if (IsGone(binding.MenuItem) && IsGone(binding.Button))
                {
                    bindings.Remove(binding);
                    continue;
                }
                // Commands without an update handler are not shown again, so their items keep
                // whatever state AddCommand gave them.
                if (binding.Command.HasUpdateHandler)
                {
                    binding.Command.Update();
                    Show(binding);
                }
            }
        }

        private static bool IsGone(ToolStripItem item)
        {
            return item == null || item.IsDisposed;
        }

        private void OnIdle(object sender, EventArgs e)
        {
            UpdateCommands();
        }

        private void OnItemClick(object sender, EventArgs e)
        {
            foreach (Binding binding in bindings.ToArray())
            {
                if (binding.MenuItem == sender || binding.Button == sender)
                {
                    // A click on a disabled command is ignored. Only the first binding that
                    // matches the sender runs, so an item bound twice runs only its first command.
                    if (binding.Command.Enabled)
                        binding.Command.Execute();
                    return;
                }
            }
        }

        private static void Show(Binding binding)
        {
            MenuCommand command = binding.Command;

            ToolStripMenuItem menuItem = binding.MenuItem as ToolStripMenuItem;
            // Enabled and a non-null Text are applied to any kind of item.
            if (binding.MenuItem != null)
            {
                binding.MenuItem.Enabled = command.Enabled;
                if (command.Text != null)
                    binding.MenuItem.Text = command.Text;
            }
            // Items with CheckOnClick toggle their own check mark, so the command's Checked is
            // applied only to the others, and only when an update handler maintains it.
            if (menuItem != null && menuItem.CheckOnClick == false && command.HasUpdateHandler)
                menuItem.Checked = command.Checked;

            if (binding.Button != null)
            {
                binding.Button.Enabled = command.Enabled;
                // The toolbar button takes the text as its tooltip, not as its label.
                if (command.Text != null)
                    binding.Button.ToolTipText = command.Text;
                ToolStripButton button = binding.Button as ToolStripButton;
                if (button != null && command.HasUpdateHandler)
                    button.Checked = command.Checked;
            }
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            // A new delegate with the same target and method is equal to the one that was added,
            // so this removes the handler.
            Application.Idle -= new EventHandler(OnIdle);
            foreach (Binding binding in bindings)
            {
                if (binding.MenuItem != null)
                    binding.MenuItem.Click -= new EventHandler(OnItemClick);
                if (binding.Button != null)
                    binding.Button.Click -= new EventHandler(OnItemClick);
            }
            // Clearing the list means a later UpdateCommands or click has no binding to act on.
            bindings.Clear();
        }
    }
}
