namespace Zentevik.Pronto.Editor
{
    /// <summary>
    /// Gives an item label the look (font, style, size, colour, alignment) of another label,
    /// keeping its text.
    /// The new label is built from the item's label when the command is made; each call swaps it
    /// with the item's label, so it serves as execute, undo and redo.
    /// </summary>
    public class ItemLabelAppearanceCommand : Command
    {
        private Item item;
        private Label label;

        public ItemLabelAppearanceCommand(Item item, Label reference)
        {
            this.item = item;
            this.label = new Label(item.Label);
            this.label.FontName = reference.FontName;
            this.label.FontStyle = reference.FontStyle;
            this.label.FontSize = reference.FontSize;
            this.label.TextColor = reference.TextColor;
            this.label.TextAlignment = reference.TextAlignment;
            this.description = Program.RM.GetString("CommandItemLabelDescription");
        }

        protected override void Dispose(bool disposing)
        {
            this.item = null;
            this.label = null;
            base.Dispose(disposing);
        }

        public override bool Execute(object initiator)
        {
            this.item.SuppressNotifications = true;
            Label previous = this.item.Label;
            this.label.Parent = this.item;
            this.item.Label = this.label;
            this.label = previous;
            this.item.SuppressNotifications = false;
            if (this.Notify)
            {
                ItemAttributeChangeEventArgs e = new ItemAttributeChangeEventArgs(ItemAttributeChangeEventArgs.ChangeFlags.Label);
                e.LabelEventArgs = new LabelEventArgs(LabelEventArgs.LabelChange.AppearanceChanged);
                e.LabelEventArgs.Initiator = initiator;
                e.Initiator = initiator;
                this.item.Notify(e);
            }
            return true;
        }

        public override bool Undo()
        {
            return Execute(this);
        }

        public override bool Redo()
        {
            return Execute(this);
        }
    }
}
