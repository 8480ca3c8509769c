using System;
using System.Collections.ObjectModel;
using System.Drawing;

using Zentevik.Pronto.Common;


namespace Zentevik.Pronto.Editor
{

    /// <summary>
    /// This is the base class is used as a Command for changing an item's label with multiple selected items. 
    /// Most of the derived classes of this class are used to undo or redo item label changes.
    /// It is seldomly used to change item labels with multiple selected items.
    /// </summary>
    public class MultiSelectItemLabelBaseCommand : Command 
    {
        /// <summary>
        /// Used to create a MultiSelectItemLabelBaseCommand that changes an attribute of a label.
        /// </summary>
        /// <param name="items">The collection of items for which the label is changed.</param>
        /// <param name="change">This determines the attribute that will change.</param>
        /// <param name="page">The page to which the item belongs.</param>
        public MultiSelectItemLabelBaseCommand(Collection<Item> items, LabelEventArgs.LabelChange change, Page page)
        {
            // Only asserted; a null page would first fail when Execute, Undo or Redo touches it.
            Log.Assert(items != null, "The reference to the items collection cannot be a null reference");
            Log.Assert(page != null, "The reference to the page cannot be a null reference");

            // Exactly one of the child lists is created, the one matching the kind of change;
            // every other list stays null, and Execute, Undo and Redo rely on this to pick their
            // branch.
            switch(change)
            {
                // AllNew replaces the whole label, so it uses the general label command list.
                case LabelEventArgs.LabelChange.AllNew:
                    this.labelCommands = new Collection<ItemLabelCommand>();
                    break;
                case LabelEventArgs.LabelChange.TextChanged:
                    this.labelTextCommands = new Collection<ItemLabelTextCommand>();
                    break;
                // FontChanged serves both the font-name and the font-size subclasses, since both
                // go through the same font command.
                case LabelEventArgs.LabelChange.FontChanged:
                    this.labelFontCommands = new Collection<ItemLabelFontCommand>();
                    break;
                case LabelEventArgs.LabelChange.BoldChanged:
                    this.labelBoldCommands = new Collection<ItemLabelBoldCommand>();
                    break;
                case LabelEventArgs.LabelChange.ItalicChanged:
                    this.labelItalicCommands = new Collection<ItemLabelItalicCommand>();
                    break;
                case LabelEventArgs.LabelChange.AlignmentChanged:
                    this.labelAlignmentCommands = new Collection<ItemLabelAlignmentCommand>();
                    break;
                case LabelEventArgs.LabelChange.ColorChanged:
                    this.labelColorCommands = new Collection<ItemLabelColorCommand>();
                    break;
                case LabelEventArgs.LabelChange.SymbolUsageChanged:
                    this.labelUsesSymbolCommands = new Collection<ItemLabelUseSymbolCommand>();
                    break;
            }

            // The stored kind of change selects both the list to run and the LabelEventArgs sent
            // to listeners.
            this.change = change;
            this.items = new Collection<Item>();
            // The items are copied so the notification lists the selection as it was when the
            // command was built.
            for (int i = 0; i < items.Count; i++)
            {
                this.items.Add(items[i]);
            }

            this.page = page;
            // The localised undo-history text is shared by every label change kind.
            this.description = Program.RM.GetString("CommandMultiSelectItemLabelDescription");
        }

        /// <summary>
        /// Clears the collection and disposes the command objects.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first.
            if ( !disposed )
            {
                if ( disposing )
                {
                    // Each list is checked for null because only the one matching the change kind
                    // was ever created.
                    if ( labelCommands != null )
                    {
                        for( int i = 0; i < labelCommands.Count; i++ )
                        {
                            labelCommands[i].Dispose();
                        }
                        labelCommands.Clear();
                    }
                    if ( labelTextCommands != null )
                    {
                        for( int i = 0; i < labelTextCommands.Count; i++ )
                        {
                            labelTextCommands[i].Dispose();
                        }
                        labelTextCommands.Clear();
                    }
                    if ( labelFontCommands != null )
                    {
                        for( int i = 0; i < labelFontCommands.Count; i++ )
                        {
                            labelFontCommands[i].Dispose();
                        }
                        labelFontCommands.Clear();
                    }
                    if ( labelBoldCommands != null )
                    {
                        for( int i = 0; i < labelBoldCommands.Count; i++ )
                        {
                            labelBoldCommands[i].Dispose();
                        }
                        labelBoldCommands.Clear();
                    }
                    if ( labelItalicCommands != null )
                    {
                        for( int i = 0; i < labelItalicCommands.Count; i++ )
                        {
                            labelItalicCommands[i].Dispose();
                        }
                        labelItalicCommands.Clear();
                    }
                    if ( labelAlignmentCommands != null )
                    {
                        for( int i = 0; i < labelAlignmentCommands.Count; i++ )
                        {
                            labelAlignmentCommands[i].Dispose();
                        }
                        labelAlignmentCommands.Clear();
                    }
                    if ( labelColorCommands != null )
                    {
                        for( int i = 0; i < labelColorCommands.Count; i++ )
                        {
                            labelColorCommands[i].Dispose();
                        }
                        labelColorCommands.Clear();
                    }
                    if ( labelUsesSymbolCommands != null )
                    {
                        for( int i = 0; i < labelUsesSymbolCommands.Count; i++ )
                        {
                            labelUsesSymbolCommands[i].Dispose();
                        }
                        labelUsesSymbolCommands.Clear();
                    }
                    // Only the page reference is dropped; the items belong to the page and are not
                    // disposed here.
                    this.page = null;
                    if ( this.items != null )
                    {
                        this.items.Clear();
                    }
                }
                
                base.Dispose (disposing);
                disposed = true;
            }
        }

        /// <summary>
        /// Executes this command creating a notification in the process. The notification's changedEventType will be ItemAttributeChangeEventArgs.ChangeFlags.Label.
        /// This command check's the initiator variable of this instance. If this variable is false then this instance does not issue a notification.
        /// This flag should be turned off if the command is a part of a larger group of commands that create a more high level notification. This is useful when
        /// an operation like File->Open or BatchConversion occurs. This flag is useful to suppress the internal notification generated by each command during these operations.
        /// This flag should never be turned off if there the source of the operation is direct user initiated.
        /// </summary>
        /// <param name="initiator">The reference to the object initiating this command.</param>
        /// <returns>Returns a true value if the execution succeeded or a false value if it failed.</returns>
        public override bool Execute(object initiator)
        {
            // Page notifications are held back while the children run, so listeners see one
            // combined label event at the end instead of one per item.
            page.SuppressNotifications = true;
            try
            {
            switch(change)
            {
                // Every branch returns false when its list is null, which happens only if the
                // stored change kind and the created list do not match.
                case LabelEventArgs.LabelChange.AllNew:
                    if ( labelCommands == null )
                    {
                        return false;
                    }
                    // Children run in list order; the first failure ends the whole command and
                    // leaves the earlier items changed.
                    for(int i =0; i<labelCommands.Count; i++)
                    {
                        if ( !labelCommands[i].Execute(initiator) )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.TextChanged:
                    if ( labelTextCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelTextCommands.Count; i++)
                    {
                        if ( !labelTextCommands[i].Execute(initiator) )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.FontChanged:
                    if ( labelFontCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelFontCommands.Count; i++)
                    {
                        if ( !labelFontCommands[i].Execute(initiator) )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.BoldChanged:
                    if ( labelBoldCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelBoldCommands.Count; i++)
                    {
                        if ( !labelBoldCommands[i].Execute(initiator) )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.ItalicChanged:
                    if ( labelItalicCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelItalicCommands.Count; i++)
                    {
                        if ( !labelItalicCommands[i].Execute(initiator) )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.AlignmentChanged:
                    if ( labelAlignmentCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelAlignmentCommands.Count; i++)
                    {
                        if ( !labelAlignmentCommands[i].Execute(initiator) )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.ColorChanged:
                    if ( labelColorCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelColorCommands.Count; i++)
                    {
                        if ( !labelColorCommands[i].Execute(initiator) )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.SymbolUsageChanged:
                    if ( labelUsesSymbolCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelUsesSymbolCommands.Count; i++)
                    {
                        if ( !labelUsesSymbolCommands[i].Execute(initiator) )
                        {
                            return false;
                        }
                    }
                    break;
            }
            }
            finally
            {
                // Page notifications are switched back on once the children have run or one has failed.
                page.SuppressNotifications = false;
            }
            // A single event covers the whole selection, with the label sub-event telling
            // listeners which attribute changed.
            if (Notify)
            {
                LabelEventArgs ev = new LabelEventArgs(change);
                ev.Initiator = initiator;
                // The item-level event carries the Label flag; the nested LabelEventArgs narrows
                // it to the exact label attribute.
                MultipleItemAttributeChangeEventArgs ie = new MultipleItemAttributeChangeEventArgs( items, ItemAttributeChangeEventArgs.ChangeFlags.Label);
                ie.Initiator = initiator;
                ie.LabelEventArgs = ev;
                page.Notify(ie);
            }
            return true;
        }

        /// <summary>
        /// Undoes the previous execution of the command by creating a notification in the process. The notification's changedEventType will be ItemAttributeChangeEventArgs.ChangeFlags.Label.
        /// </summary>
        /// <returns>Returns a true value if the  undo operation succeeded or a false value if it failed.</returns>
        public override bool Undo()
        {
            // Notifications are suppressed during undo for the same reason as in Execute.
            page.SuppressNotifications = true;
            try
            {
            switch(change)
            {
                // Undo walks the children in the same forward order as Execute, which is enough
                // because each child restores only its own item.
                case LabelEventArgs.LabelChange.AllNew:
                    if ( labelCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelCommands.Count; i++)
                    {
                        if ( !labelCommands[i].Undo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.TextChanged:
                    if ( labelTextCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelTextCommands.Count; i++)
                    {
                        if ( !labelTextCommands[i].Undo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.FontChanged:
                    if ( labelFontCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelFontCommands.Count; i++)
                    {
                        if ( !labelFontCommands[i].Undo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.BoldChanged:
                    if ( labelBoldCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelBoldCommands.Count; i++)
                    {
                        if ( !labelBoldCommands[i].Undo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.ItalicChanged:
                    if ( labelItalicCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelItalicCommands.Count; i++)
                    {
                        if ( !labelItalicCommands[i].Undo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.AlignmentChanged:
                    if ( labelAlignmentCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelAlignmentCommands.Count; i++)
                    {
                        if ( !labelAlignmentCommands[i].Undo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.ColorChanged:
                    if ( labelColorCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelColorCommands.Count; i++)
                    {
                        if ( !labelColorCommands[i].Undo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.SymbolUsageChanged:
                    if ( labelUsesSymbolCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelUsesSymbolCommands.Count; i++)
                    {
                        if ( !labelUsesSymbolCommands[i].Undo() )
                        {
                            return false;
                        }
                    }
                    break;
            }
            }
            finally
            {
                // Suppression is lifted once every child has been undone or one has failed.
                page.SuppressNotifications = false;
            }
            if (Notify)
            {
                LabelEventArgs ev = new LabelEventArgs(change);
                // On undo the command itself is the initiator of both the nested event and the
                // outer event.
                ev.Initiator = this;
                MultipleItemAttributeChangeEventArgs ie = new MultipleItemAttributeChangeEventArgs( items, ItemAttributeChangeEventArgs.ChangeFlags.Label);
                ie.Initiator = this;
                ie.LabelEventArgs = ev;
                page.Notify(ie);
            }
            return true;
        }

        /// <summary>
        /// Re-does the previous execution of the command. A notification is generated in the process. The notification's changedEventType will be ItemAttributeChangeEventArgs.ChangeFlags.Label.
        /// </summary>
        /// <returns>Returns a true value if the re-do operation succeeded or a false value if it failed.</returns>
        public override bool Redo()
        {
            // Redo mirrors Execute: notifications are held back, the children are redone in order,
            // and one event is sent at the end.
            page.SuppressNotifications = true;
            try
            {
            switch(change)
            {
                case LabelEventArgs.LabelChange.AllNew:
                    if ( labelCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelCommands.Count; i++)
                    {
                        if ( !labelCommands[i].Redo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.TextChanged:
                    if ( labelTextCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelTextCommands.Count; i++)
                    {
                        if ( !labelTextCommands[i].Redo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.FontChanged:
                    if ( labelFontCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelFontCommands.Count; i++)
                    {
                        if ( !labelFontCommands[i].Redo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.BoldChanged:
                    if ( labelBoldCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelBoldCommands.Count; i++)
                    {
                        if ( !labelBoldCommands[i].Redo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.ItalicChanged:
                    if ( labelItalicCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelItalicCommands.Count; i++)
                    {
                        if ( !labelItalicCommands[i].Redo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.AlignmentChanged:
                    if ( labelAlignmentCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelAlignmentCommands.Count; i++)
                    {
                        if ( !labelAlignmentCommands[i].Redo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.ColorChanged:
                    if ( labelColorCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelColorCommands.Count; i++)
                    {
                        if ( !labelColorCommands[i].Redo() )
                        {
                            return false;
                        }
                    }
                    break;
                case LabelEventArgs.LabelChange.SymbolUsageChanged:
                    if ( labelUsesSymbolCommands == null )
                    {
                        return false;
                    }
                    for(int i =0; i<labelUsesSymbolCommands.Count; i++)
                    {
                        if ( !labelUsesSymbolCommands[i].Redo() )
                        {
                            return false;
                        }
                    }
                    break;
            }
            }
            finally
            {
                page.SuppressNotifications = false;
            }
            if (Notify)
            {
                // The outer event and the nested event both name this command as initiator.
                LabelEventArgs ev = new LabelEventArgs(change);
                ev.Initiator = this;
                MultipleItemAttributeChangeEventArgs ie = new MultipleItemAttributeChangeEventArgs( items, ItemAttributeChangeEventArgs.ChangeFlags.Label);
                ie.Initiator = this;
                ie.LabelEventArgs = ev;
                page.Notify(ie);
            }
            return true;
        }

        // A reference to the page for which this command is created
        private Collection<Item> items;
        private Page page;
        /// <summary>
        /// These lists are protected so the derived constructors can fill the one list the base
        /// constructor created for their change kind.
        /// </summary>
        protected Collection<ItemLabelCommand> labelCommands;
        protected Collection<ItemLabelTextCommand> labelTextCommands;
        protected Collection<ItemLabelFontCommand> labelFontCommands;
        protected Collection<ItemLabelBoldCommand> labelBoldCommands;
        protected Collection<ItemLabelItalicCommand> labelItalicCommands;
        protected Collection<ItemLabelAlignmentCommand> labelAlignmentCommands;
        protected Collection<ItemLabelColorCommand> labelColorCommands;
        protected Collection<ItemLabelUseSymbolCommand> labelUsesSymbolCommands;
        private LabelEventArgs.LabelChange change;
    }




    /// <summary>
    /// This class is used as a Command for changing an item's label with multiple selected items. 
    /// </summary>
    public class MultiSelectItemLabelCommand : MultiSelectItemLabelBaseCommand 
    {
        /// <summary>
        /// Used to create a MultiSelectItemLabelCommand that changes all the attributes of an item's label.
        /// </summary>
        /// <param name="items">The items whose labels are to be changed.</param>
        /// <param name="label">The label attribures to apply to all the label attributes.</param>
        /// <param name="page">The page from which this notification is generated. It is used to get a reference to the ChangedEventHanlder.</param>
        public MultiSelectItemLabelCommand(Collection<Item> items, Label label, Page page) : base( items, LabelEventArgs.LabelChange.AllNew, page )
        {
            // The base constructor has already created labelCommands for AllNew, so it is non-null
            // here; every item gets the same label.
            for(int i=0; i<items.Count; i++)
            {
                ItemLabelCommand labelCommand = new ItemLabelCommand(items[i], label);
                // The child is silenced; the base command sends the single combined notification.
                labelCommand.Notify = false;
                this.labelCommands.Add(labelCommand);
            }
        }
    }




    /// <summary>
    /// This class is used as a Command for changing an item's label text with multiple selected items. 
    /// </summary>
    public class MultiSelectItemLabelTextCommand : MultiSelectItemLabelBaseCommand 
    {
        /// <summary>
        /// Used to create a MultiSelectItemLabelTextCommand that changes the label text of an item.
        /// </summary>
        /// <param name="items">The items whose labels are to be changed.</param>
        /// <param name="text">The new label text.</param>
        /// <param name="symbol">The new label symbol.</param>
        /// <param name="page">The page from which this notification is generated. It is used to get a reference to the ChangedEventHanlder.</param>
        public MultiSelectItemLabelTextCommand(Collection<Item> items, String text, char symbol, Page page) : base( items, LabelEventArgs.LabelChange.TextChanged, page )
        {
            // Every item gets the same text and symbol.
            for(int i=0; i<items.Count; i++)
            {
                ItemLabelTextCommand labelCommand = new ItemLabelTextCommand(items[i], text, symbol);
                labelCommand.Notify = false;
                this.labelTextCommands.Add(labelCommand);
            }
        }
    }





    /// <summary>
    /// This class is used as a Command for changing an item's label font with multiple selected items. 
    /// </summary>
    public class MultiSelectItemLabelFontNameCommand : MultiSelectItemLabelBaseCommand 
    {
        /// <summary>
        /// Used to create a MultiSelectItemLabelFontNameCommand that changes the label fontname of an item.
        /// </summary>
        /// <param name="items">The items whose label font are to be changed.</param>
        /// <param name="fontName">The new label fontname.</param>
        /// <param name="page">The page from which this notification is generated. It is used to get a reference to the ChangedEventHanlder.</param>
        public MultiSelectItemLabelFontNameCommand(Collection<Item> items, String fontName, Page page) : base( items, LabelEventArgs.LabelChange.FontChanged, page )
        {
            for(int i=0; i<items.Count; i++)
            {
                // Each item keeps its own current font size and only the name changes; the size is
                // read now, when the command is built, not when it runs.
                ItemLabelFontCommand labelCommand = new ItemLabelFontCommand(items[i], fontName, items[i].Label.FontSize);
                labelCommand.Notify = false;
                this.labelFontCommands.Add(labelCommand);
            }
        }
    }



    /// <summary>
    /// This class is used as a Command for changing an item's label font size with multiple selected items. 
    /// </summary>
    public class MultiSelectItemLabelFontSizeCommand : MultiSelectItemLabelBaseCommand 
    {
        /// <summary>
        /// Used to create a MultiSelectItemLabelFontSizeCommand that changes the label font size of an item.
        /// </summary>
        /// <param name="items">The items whose label font are to be changed.</param>
        /// <param name="fontSize">The new label font size.</param>
        /// <param name="page">The page from which this notification is generated. It is used to get a reference to the ChangedEventHanlder.</param>
        public MultiSelectItemLabelFontSizeCommand(Collection<Item> items, UInt32 fontSize, Page page) : base( items, LabelEventArgs.LabelChange.FontChanged, page )
        {
            for(int i=0; i<items.Count; i++)
            {
                // Each item keeps its own font name, read when the command is built, and only the
                // size changes.
                ItemLabelFontCommand labelCommand = new ItemLabelFontCommand(items[i], items[i].Label.FontName, fontSize);
                labelCommand.Notify = false;
                this.labelFontCommands.Add(labelCommand);
            }
        }
    }

    /// <summary>
    /// This class is used as a Command for changing an item's label's bold property with multiple selected items. 
    /// </summary>
    public class MultiSelectItemLabelBoldCommand : MultiSelectItemLabelBaseCommand 
    {
        /// <summary>
        /// Used to create a MultiSelectItemLabelBoldCommand that changes the label bold attribute of an item.
        /// </summary>
        /// <param name="items">The items whose label attribute are to be changed.</param>
        /// <param name="bold">The new labels bold attribute.</param>
        /// <param name="page">The page from which this notification is generated. It is used to get a reference to the ChangedEventHanlder.</param>
        public MultiSelectItemLabelBoldCommand(Collection<Item> items, bool bold, Page page) : base( items, LabelEventArgs.LabelChange.BoldChanged, page )
        {
            for(int i=0; i<items.Count; i++)
            {
                // One child per item, all set to the same bold value.
                ItemLabelBoldCommand labelCommand = new ItemLabelBoldCommand(items[i], bold);
                labelCommand.Notify = false;
                this.labelBoldCommands.Add(labelCommand);
            }
        }
    }




    /// <summary>
    /// This class is used as a Command for changing an item's label's italic property with multiple selected items. 
    /// </summary>
    public class MultiSelectItemLabelItalicCommand : MultiSelectItemLabelBaseCommand 
    {
        /// <summary>
        /// Used to create a MultiSelectItemLabelItalicCommand that changes the label italic attribute of an item.
        /// </summary>
        /// <param name="items">The items whose label attribute are to be changed.</param>
        /// <param name="italic">The new labels italic attribute.</param>
        /// <param name="page">The page from which this notification is generated. It is used to get a reference to the ChangedEventHanlder.</param>
        public MultiSelectItemLabelItalicCommand(Collection<Item> items, bool italic, Page page) : base( items, LabelEventArgs.LabelChange.ItalicChanged, page )
        {
            for(int i=0; i<items.Count; i++)
            {
                // One child per item, all set to the same italic value.
                ItemLabelItalicCommand labelCommand = new ItemLabelItalicCommand(items[i], italic);
                labelCommand.Notify = false;
                this.labelItalicCommands.Add(labelCommand);
            }
        }
    }


    /// <summary>
    /// This class is used as a Command for changing an item's label's alignment property with multiple selected items. 
    /// </summary>
    public class MultiSelectItemLabelAlignmentCommand : MultiSelectItemLabelBaseCommand 
    {
        /// <summary>
        /// Used to create a MultiSelectItemLabelAlignmentCommand that changes the label alignment attribute of an item.
        /// </summary>
        /// <param name="items">The items whose label attribute are to be changed.</param>
        /// <param name="alignment">The new label's alignment attribute.</param>
        /// <param name="page">The page from which this notification is generated. It is used to get a reference to the ChangedEventHanlder.</param>
        public MultiSelectItemLabelAlignmentCommand(Collection<Item> items, TextAlignment alignment, Page page) : base( items, LabelEventArgs.LabelChange.AlignmentChanged, page )
        {
            for(int i=0; i<items.Count; i++)
            {
                // One child per item, all given the same alignment.
                ItemLabelAlignmentCommand labelCommand = new ItemLabelAlignmentCommand(items[i], alignment);
                labelCommand.Notify = false;
                this.labelAlignmentCommands.Add(labelCommand);
            }
        }
    }


    /// <summary>
    /// This class is used as a Command for changing an item's label's font color with multiple selected items. 
    /// </summary>
    public class MultiSelectItemLabelColorCommand : MultiSelectItemLabelBaseCommand 
    {
        /// <summary>
        /// Used to create a MultiSelectItemLabelColorCommand that changes the label color font attribute of an item.
        /// </summary>
        /// <param name="items">The items whose label attribute are to be changed.</param>
        /// <param name="color">The new label's color attribute.</param>
        /// <param name="page">The page from which this notification is generated. It is used to get a reference to the ChangedEventHanlder.</param>
        public MultiSelectItemLabelColorCommand(Collection<Item> items, Color color, Page page) : base( items, LabelEventArgs.LabelChange.ColorChanged, page )
        {
            for(int i=0; i<items.Count; i++)
            {
                // One child per item, all given the same label colour.
                ItemLabelColorCommand labelCommand = new ItemLabelColorCommand(items[i], color);
                labelCommand.Notify = false;
                this.labelColorCommands.Add(labelCommand);
            }
        }
    }



    /// <summary>
    /// This class is used as a Command for changing an item's label's symbol usage with multiple selected items. 
    /// </summary>
    public class MutltiSelectItemLabelUseSymbolCommand : MultiSelectItemLabelBaseCommand 
    {
        /// <summary>
        /// Used to create a MutltiSelectItemLabelUseSymbolCommand that changes the label symbol attribute of one or more items.
        /// </summary>
        /// <param name="items">The items whose label attribute are to be changed.</param>
        /// <param name="usesymbol">The new label's usesymbol attribute.</param>
        /// <param name="page">The page from which this notification is generated. It is used to get a reference to the ChangedEventHanlder.</param>
        public MutltiSelectItemLabelUseSymbolCommand(Collection<Item> items, bool usesymbol, Page page) : base( items, LabelEventArgs.LabelChange.SymbolUsageChanged, page )
        {
            for(int i=0; i<items.Count; i++)
            {
                // One child per item, all set to the same symbol-usage flag.
                ItemLabelUseSymbolCommand labelCommand = new ItemLabelUseSymbolCommand(items[i], usesymbol);
                labelCommand.Notify = false;
                this.labelUsesSymbolCommands.Add(labelCommand);
            }
        }
    }


}
