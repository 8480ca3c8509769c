using System.Collections.ObjectModel;

namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Gives several panels of a page the look of another panel and tells the page's views with
    /// one notice.
    /// </summary>
    public class MultiPanelAppearanceCopyCommand : Command
    {
        private Collection<PanelItem> panels = new Collection<PanelItem>();
        private Collection<Command> commands = new Collection<Command>();
        private Page page;
        private PanelAttributeChangeEventArgs.ChangeFlags change;

        public MultiPanelAppearanceCopyCommand(Collection<PanelItem> panels, Page page, PanelItem refPanel)
            : this(panels, page, PanelAttributeChangeEventArgs.ChangeFlags.Appearance)
        {
            foreach (PanelItem panel in panels)
            {
                Add(new PanelAppearanceCopyCommand(panel, refPanel));
            }
        }

        private MultiPanelAppearanceCopyCommand(Collection<PanelItem> panels, Page page, PanelAttributeChangeEventArgs.ChangeFlags change)
        {
            foreach (PanelItem panel in panels)
            {
                this.panels.Add(panel);
            }
            this.page = page;
            this.change = change;
            this.description = Program.RM.GetString("CommandPanelAppearanceCopyDescription");
        }

        private void Add(Command command)
        {
            command.Notify = false;
            this.commands.Add(command);
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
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
