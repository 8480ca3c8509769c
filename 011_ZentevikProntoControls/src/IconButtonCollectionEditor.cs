/*
 * Caps the icon buttons that the designer's collection editor can add to a ToolsDropDown at its
 * RowCount times ColumnCount. EditValue reads the grid size and current item count from the edited
 * control before the editor opens, and CreateInstance and DestroyInstance then keep that count in
 * step as items are added or removed.
 */
namespace Zentevik.Pronto.Controls
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;

    /// <summary>
    /// Inherits collectioneditor.
    /// </summary>
    internal class IconButtonCollectionEditor : CollectionEditor
    {
        private int rows, cols;
        private int buttoncount;

        public IconButtonCollectionEditor(Type type) : base(type) { }


        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(IconButton) };
        }

        protected override bool CanRemoveInstance(object value)
        {
            if (value.GetType() == typeof(IconButton))
                return true;
            return false;
        }

        protected override object CreateInstance(Type itemType)
        {
            ToolsDropDown instance = this.Context.Instance as ToolsDropDown;
            //item count has to checked
            buttoncount = Math.Max(buttoncount, instance.DropDown.Items.Count);

            // With 2 rows and 3 columns, a count of 6 still passes this check and becomes 7, and
            // only from 7 onward is null returned.
            if (buttoncount > (rows * cols))
            {
                return null;
            }
            else
            {
                buttoncount++;
                return base.CreateInstance(itemType);
            }

        }

        protected override void DestroyInstance(object instance)
        {
            buttoncount--;
            base.DestroyInstance(instance);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (value.GetType() != typeof(IconButton))
            {
                ToolsDropDown instance = context.Instance as ToolsDropDown;
                rows = instance.RowCount;
                cols = instance.ColumnCount;
                buttoncount = instance.DropDown.Items.Count;

                return base.EditValue(context, provider, value);
            }
            else
                return value;
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }
    }
}
