/*
 * Groups one child command per panel, all changing the same panel attribute, and runs them as one
 * undoable step. Add turns off each child's Notify, so the children stay silent and the group
 * sends a single MultiplePanelAttributeChangeEventArgs to the page. That notice names every panel
 * and the attribute flag chosen by the constructor. Execute and Undo both walk the children in the
 * order they were added.
 */
using System.Collections.ObjectModel;
using System.Drawing;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Gives several panels of a page the same background colour, or the same image, and tells
    /// the page's views with one notice.
    /// </summary>
    public class MultiPanelAttributeCommand : Command
    {
        /// <summary>
        /// Own copy of the panel list, filled in the constructor, so the notice does not depend on
        /// later changes to the caller's collection.
        /// </summary>
        private Collection<PanelItem> panels = new Collection<PanelItem>();
        private Collection<Command> commands = new Collection<Command>();
        private Page page;
        /// <summary>
        /// Attribute flag reported in the notice: BackColor or Image from the public constructors,
        /// or whatever a subclass passes in.
        /// </summary>
        private PanelAttributeChangeEventArgs.ChangeFlags change;

        public MultiPanelAttributeCommand(Collection<PanelItem> panels, Page page, Color backgroundColor)
            : this(panels, page, PanelAttributeChangeEventArgs.ChangeFlags.BackColor)
        {
            foreach (PanelItem panel in panels)
            {
                Add(new PanelBackgroundColorCommand(panel, backgroundColor));
            }
        }

        public MultiPanelAttributeCommand(Collection<PanelItem> panels, Page page, ImageElement image)
            : this(panels, page, PanelAttributeChangeEventArgs.ChangeFlags.Image)
        {
            foreach (PanelItem panel in panels)
            {
                Add(new PanelImageCommand(panel, image));
            }
        }

        /// <summary>
        /// Shared setup for the public constructors and for subclasses; it adds no children, which
        /// the callers add through Add.
        /// </summary>
        protected MultiPanelAttributeCommand(Collection<PanelItem> panels, Page page, PanelAttributeChangeEventArgs.ChangeFlags change)
        {
            foreach (PanelItem panel in panels)
            {
                this.panels.Add(panel);
            }
            this.page = page;
            this.change = change;
            this.description = Program.RM.GetString("CommandMultiSelectPanelAttributeDescription");
        }

        protected void Add(Command command)
        {
            // Silencing the child here keeps a group of n panels from producing n separate
            // notices.
            command.Notify = false;
            this.commands.Add(command);
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Children are disposed with the group, so each child's own disposal rules apply
                // then.
                foreach (Command command in this.commands)
                {
                    command.Dispose();
                }
                this.commands.Clear();
                this.page = null;
                base.Dispose(disposing);
            }
        }

        public override bool Execute(object initiator)
        {
            foreach (Command command in this.commands)
            {
                // The loop stops at the first child that returns false; children before it stay
                // applied and no notice is sent.
                if (!command.Execute(initiator))
                {
                    return false;
                }
            }
            Send(initiator);
            return true;
        }

        public override bool Undo()
        {
            foreach (Command command in this.commands)
            {
                if (!command.Undo())
                {
                    return false;
                }
            }
            Send(this);
            return true;
        }

        public override bool Redo()
        {
            return Execute(this);
        }

        private void Send(object initiator)
        {
            if (this.Notify)
            {
                MultiplePanelAttributeChangeEventArgs e = new MultiplePanelAttributeChangeEventArgs(this.panels, this.change);
                e.Initiator = initiator;
                this.page.Notify(e);
            }
        }
    }
}
