/*
 * Mirrors a ButtonItem on the page canvas. The constructor copies the item's image, background
 * color and label onto the widget and subscribes to three events on the item and its action list;
 * Dispose removes those subscriptions. The change handlers ignore changes initiated by this
 * widget's own page frame, refresh the copied appearance and repaint only the widget's
 * invalidation rectangle. DrawForActions paints a row of status icons in the top-right corner,
 * chosen from the item's actions and the user preferences, and takes them from the frame's large
 * or small image list depending on effective zoom and frame width. PerformAppearanceReplace copies
 * another button's look but keeps this widget's label text and symbol.
 */
namespace Zentevik.Pronto.Editor
{
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System;
    using Zentevik.Pronto.Editor.ViewModel;

    //////////////////////////////////////////////////////////////////////////////
    /// This class implements the button widget on the canvas
    //////////////////////////////////////////////////////////////////////////////
    public class ButtonWidget : ItemWidget
    {
        /// <summary>
        /// Page frames narrower than this many pixels get large icons only when the effective zoom
        /// is at least 2 (see UseLargeIcons).
        /// </summary>
        private const int MIN_PAGE_WIDTH_FOR_LARGE_ICONS = 640;
        /// <summary>
        /// Length of the condition array in DrawForActions; its slots are indexed by ActionIconType
        /// values cast to int, so every icon type used there must fall in 0 to 6.
        /// </summary>
        private const int ACTION_ICON_COUNT = 7;
        /// <summary>
        /// The mirrored item, kept so Dispose can unsubscribe and DrawForActions can read its
        /// actions and script state.
        /// </summary>
        private ButtonItem buttonItem;
        /// <summary>
        /// Makes Dispose run its unsubscription and base disposal only once.
        /// </summary>
        private bool disposed;

        //////////////////////////////////////////////////////////////////////////////
        /// Gets the type of the widget.
        //////////////////////////////////////////////////////////////////////////////
        public override WidgetType Type
        {
            get { return (WidgetType.ButtonWidget); }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Constructor.
        //////////////////////////////////////////////////////////////////////////////
        public ButtonWidget(PageFrame pageFrame, ButtonItem buttonItem) : base(pageFrame, buttonItem)
        {
            this.buttonItem = buttonItem;

            // The item's image is optional; when it has none, the widget image is cleared rather
            // than left at its previous value.
            if (buttonItem.Image != null)
            {
                Image = buttonItem.Image.ImageData;
            }
            else
            {
                Image = null;
            }

            BackGroundColor = buttonItem.BackgroundColor;

            Label = buttonItem.Label;

            // These subscriptions give the item a reference back to this widget until Dispose
            // removes them.
            this.buttonItem.ButtonAttributeChanged += new EventHandler<ButtonAttributeChangeEventArgs>(this.buttonItem_ButtonAttributeChanged);
            this.buttonItem.ActionList.ActionListChanged += new EventHandler<ActionListChangeEventArgs>(this.buttonItem_ActionListChanged);
            this.buttonItem.ActionList.ElementStateChanged += new EventHandler<ElementEventArgs>(this.buttonItem_ActionListStateChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                try
                {
                    if (disposing)
                    {
                        // A fresh delegate instance removes the earlier one because delegates
                        // compare equal by target and method.
                        this.buttonItem.ButtonAttributeChanged -= new EventHandler<ButtonAttributeChangeEventArgs>(this.buttonItem_ButtonAttributeChanged);
                        this.buttonItem.ActionList.ActionListChanged -= new EventHandler<ActionListChangeEventArgs>(this.buttonItem_ActionListChanged);
                        this.buttonItem.ActionList.ElementStateChanged -= new EventHandler<ElementEventArgs>(this.buttonItem_ActionListStateChanged);
                    }
                    this.disposed = true;
                }

                finally
                {
                    // Runs even if unsubscribing throws, so the base class is always disposed on
                    // the first call.
                    base.Dispose(disposing);
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Button Item Attribute Changed Event Handler
        //////////////////////////////////////////////////////////////////////////////
        private void buttonItem_ButtonAttributeChanged(object sender, ButtonAttributeChangeEventArgs e)
        {
            Editor.ButtonItem curButtonItem;

            // Changes whose initiator is this widget's own page frame are skipped; only changes
            // from elsewhere are applied here.
            if (e.Initiator == (object)this.pageFrame)
            {
                return;
            }

            // A sender that is not a ButtonItem ends the handler without selecting or repainting
            // the widget.
            curButtonItem = sender as ButtonItem;

            if (curButtonItem == null)
            {
                return;
            }

            // Background and image flags are checked independently, so one event can refresh both.
            if (e.BackColorChanged)
            {
                this.HandleBackgroundChangedEvent((ButtonItem)curButtonItem);
            }

            if (e.ImageChanged)
            {
                this.HandleImageChangedEvent((ButtonItem)curButtonItem);
            }

            // The widget is selected and repainted even when neither flag was set.
            pageFrame.SelectWidget(this);
            this.pageFrame.Invalidate(this.InvalidateRect);
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Button Item Action List Changed Event Handler
        //////////////////////////////////////////////////////////////////////////////
        private void buttonItem_ActionListChanged(object sender, ActionListChangeEventArgs e)
        {
            if (e.Initiator == (object)this.pageFrame)
            {
                return;
            }

            // An action list change only selects and repaints, since the action icons are
            // recomputed on every draw.
            pageFrame.SelectWidget(this);
            this.pageFrame.Invalidate(this.InvalidateRect);
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Button Item Action State Changed Event Handler
        //////////////////////////////////////////////////////////////////////////////
        private void buttonItem_ActionListStateChanged(object sender, ElementEventArgs e)
        {
            // An action state change repaints without selecting the widget.
            if (e.Initiator != (object)this.pageFrame)
            {
                this.pageFrame.Invalidate(this.InvalidateRect);
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Handle ImageChanged Event
        //////////////////////////////////////////////////////////////////////////////
        public void HandleImageChangedEvent(Editor.ButtonItem curButtonItem)
        {
            if (curButtonItem.Image != null)
            {
                Image = curButtonItem.Image.ImageData;
            }
            else
            {
                Image = null;
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Handle BackgroundChanged Event
        //////////////////////////////////////////////////////////////////////////////
        public void HandleBackgroundChangedEvent(Editor.ButtonItem curButtonItem)
        {
            BackGroundColor = curButtonItem.BackgroundColor;
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Draw action icons
        //////////////////////////////////////////////////////////////////////////////
        public override void DrawForActions(Graphics g, float scale)
        {
            UserPreferences userPreferences = UserPreferences.Instance;

            // Icon size comes from the empty-action icon in the current image list, converted to
            // unscaled units; for example a 16-pixel icon at scale 2 gives 8, and a missing icon
            // gives 0.
            int width = this.GetActionIconWidth(scale);
            int height = this.GetActionIconHeight(scale);

            // Nothing is drawn unless the border, less a 4-unit margin, is at least one icon width
            // both tall and wide.
            if ((this.OuterBorderRect.Height - 4) < width ||
                (this.OuterBorderRect.Width - 4) < width)
            {
                return;
            }

            Image image = null;

            // x is the border's right edge shifted by the frame's scroll offset in unscaled units,
            // minus 1; for example Right 200, scroll X -40 and scale 2 give 200 - 20 - 1 = 179.
            int x = this.OuterBorderRect.Right + Convert.ToInt32((1.0f / scale) * pageFrame.AutoScrollPosition.X) - 1;
            // Starting point for the single-icon cases; the multi-icon path resets the cursor to
            // x.
            int rightIconLeft = x - width;
            int y = this.OuterBorderRect.Top + Convert.ToInt32((1.0f / scale) * pageFrame.AutoScrollPosition.Y) + 2;

            bool didDrawIcon = false;

            // A button with an active script shows only the script icon, and its action list is
            // not examined.
            if (this.buttonItem.IsProntoScriptActive)
            {
                if (userPreferences.ShowActionProntoIcon == true)
                {
                    image = GetActionIcon(ActionIconType.ActionIconProntoScript, scale);

                    if (image != null)
                    {
                        Scaling.DrawScaledImage(g, scale, image, rightIconLeft, y, width, height);
                        rightIconLeft--;

                        didDrawIcon = true;
                    }
                }
            }
            else
            {
                bool[] condition;

                Collection<Action> actions = buttonItem.ActionList.GetActions();
                // An empty action list shows only the empty icon, if the preferences allow it.
                if (actions.Count <= 0)
                {
                    if (userPreferences.ShowActionEmptyIcon == true)
                    {
                        image = GetActionIcon(ActionIconType.ActionIconEmpty, scale);
                        if (image != null)
                        {
                            Scaling.DrawScaledImage(g, scale, image, rightIconLeft, y, width, height);
                            rightIconLeft--;

                            didDrawIcon = true;
                        }
                    }
                }
                else
                {
                    // A true slot means the icon with that ActionIconType index is to be drawn;
                    // the preference flag is stored, so a hidden icon type leaves its slot false.
                    condition = new bool[ACTION_ICON_COUNT];

                    for (int n = 0; n < condition.Length; n++)
                    {
                        condition[n] = false;
                    }

                    // A single IR, serial or function action sets the function icon, and other
                    // single action types set nothing here; two or more actions set the macro icon
                    // instead.
                    if (actions.Count == 1)
                    {
                        switch (actions[0].Type)
                        {
                            case ActionType.IR:
                            case ActionType.Serial:
                            case ActionType.Function:
                                condition[(int)ActionIconType.ActionIconFunction] = userPreferences.ShowActionFunctionIcon;
                                break;
                        }
                    }
                    else
                    {
                        condition[(int)ActionIconType.ActionIconMacro] = userPreferences.ShowActionMacroIcon;
                    }

                    // Jump, channel-macro and invalid actions add their icons whatever the count;
                    // repeats just set the same slot again.
                    for (int i = 0; i < actions.Count; i++)
                    {
                        switch (actions[i].Type)
                        {
                            case ActionType.Jump:
                                condition[(int)ActionIconType.ActionIconJump] = userPreferences.ShowActionJumpIcon;
                                break;

                            case ActionType.ChannelMacro:
                                condition[(int)ActionIconType.ActionIconChannel] = userPreferences.ShowActionChannelIcon;
                                break;
                        }

                        if (actions[i].Valid == false)
                        {
                            condition[(int)ActionIconType.ActionIconWarning] = userPreferences.ShowActionWarningIcon;
                        }
                    }

                    // Caps the row at what fits in the border width less 4; for example width 60
                    // with 16-unit icons allows 56 / 16 = 3 icons.
                    int maxIcons = (this.OuterBorderRect.Width - 4) / width;

                    rightIconLeft = x;
                    // Slots are visited in ascending index and drawn right to left, so the
                    // lowest-indexed icon sits rightmost; j walks the slots and k counts icons
                    // actually drawn.
                    for (int j = 0, k = 0; j < condition.Length && k < maxIcons; j++)
                    {
                        if (condition[j] == true)
                        {
                            image = GetActionIcon((ActionIconType)j, scale);
                            // An icon missing from the image list is skipped without using up one
                            // of the maxIcons places.
                            if (image == null)
                            {
                                continue;
                            }

                            // Each icon moves the cursor one width left, then one unit more for a
                            // white separator at its left edge, one icon width high.
                            rightIconLeft -= width;
                            Scaling.DrawScaledImage(g, scale, image, rightIconLeft, y, width, height);
                            rightIconLeft--;

                            Scaling.DrawScaledLine(g, scale, Pens.White, rightIconLeft, y, rightIconLeft, y + width - 1);

                            k++;

                            didDrawIcon = true;
                        }
                    }
                }
            }

            if (didDrawIcon == true)
            {
                // The white frame runs from the final cursor to x, starting one unit above y and
                // width + 1 high; for example two 16-unit icons from x = 179 end the cursor at
                // 145, giving a frame 34 wide.
                Scaling.DrawScaledRectangle(g, scale, Pens.White, rightIconLeft, (y - 1), (x - rightIconLeft), (width + 1));
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Perform Appearance Replace
        //////////////////////////////////////////////////////////////////////////////
        public void PerformAppearanceReplace(ButtonItem sourceButton)
        {
            if (sourceButton.Image != null)
            {
                Image = sourceButton.Image.ImageData;
            }
            else
            {
                Image = null;
            }
            BackGroundColor = sourceButton.BackgroundColor;
            Size = sourceButton.Dimension;

            // Text and symbol are saved before Label.Copy and restored afterward, so only the
            // source label's other properties are taken over.
            string labelText = Label.Text;
            char labelSymbol = Label.Symbol;

            Label.Copy(sourceButton.Label);

            Label.Text = labelText;
            Label.Symbol = labelSymbol;

            PerformAppearanceReplace();
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Get Action Icon
        //////////////////////////////////////////////////////////////////////////////
        private Image GetActionIcon(ActionIconType actionIconType, float scale)
        {
            Image image = null;

            if (UseLargeIcons(scale) == true)
            {
                // The enum value indexes the image list directly, so both lists must hold their
                // icons in ActionIconType order.
                image = this.pageFrame.ImageListLarge.Images[(int)actionIconType];
            }
            else
            {
                image = this.pageFrame.ImageListSmall.Images[(int)actionIconType];
            }

            return (image);
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Calculate icon width
        //////////////////////////////////////////////////////////////////////////////
        private int GetActionIconWidth(float scale)
        {
            int iconWidth = 0;

            Image actionIcon = this.GetActionIcon(ActionIconType.ActionIconEmpty, scale);
            if (actionIcon != null)
            {
                iconWidth = Convert.ToInt32(actionIcon.Width * (1.0f / scale));
            }

            return (iconWidth);
        }

        //////////////////////////////////////////////////////////////////////////////
        /// Calculate icon height
        //////////////////////////////////////////////////////////////////////////////
        private int GetActionIconHeight(float scale)
        {
            int iconHeight = 0;

            Image actionIcon = this.GetActionIcon(ActionIconType.ActionIconEmpty, scale);
            if (actionIcon != null)
            {
                iconHeight = Convert.ToInt32(actionIcon.Height * (1.0f / scale));
            }

            return (iconHeight);
        }

        //////////////////////////////////////////////////////////////////////////////    
        /// Use Large Icons
        //////////////////////////////////////////////////////////////////////////////
        private bool UseLargeIcons(float scale)
        {
            bool useLargeIcons = true;

            // Effective zoom is scale times the frame's zoom factor; for example scale 1.5 gives
            // small icons in a 500-pixel-wide frame but large ones in an 800-pixel-wide frame.
            float actualScale = scale * this.pageFrame.ZoomFactor;
            if (actualScale < 1.0f ||
               (this.pageFrame.Width < MIN_PAGE_WIDTH_FOR_LARGE_ICONS && actualScale < 2.0f))
            {
                useLargeIcons = false;
            }

            return (useLargeIcons);
        }
    }
}
