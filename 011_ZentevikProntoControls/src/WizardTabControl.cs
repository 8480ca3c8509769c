/*
 * A wizard-style tab control that lays out CustomTabButton children as a row of overlapping
 * rounded buttons along the top, with CustomTabPage children beneath them, and paints both shapes
 * itself. Adding a button or page hooks its paint event, and for pages its title-change event, to
 * handlers here; removing it unhooks them, and both re-run layout and repaint. UpdateLayout
 * recomputes sizes and positions whenever the button height, the control size or the set of
 * children changes. On every paint, the handlers rebuild a pair of GraphicsPaths in one of two
 * shared two-slot arrays, set the child's Region from one path, and fill and stroke with brushes
 * and a pen cached lazily from the color properties. The Wzd methods step Selection one page at a
 * time, treating it as running from 1 to TabPageCount.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace Zentevik.Pronto.Controls
{
    [System.ComponentModel.ToolboxItem(true)]
    public class WizardTabControl : CustomTabControl
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            // The cached brushes and pen are released here only when components is non-null;
            // assigning null goes through each property setter, which disposes the object it held.
            if (disposing && (components != null))
            {
                components.Dispose();
                ActiveTabFillColorBrush = null;
                InactiveTabFillColorBrush = null;
                TabBorderColorPen = null;
            }
            base.Dispose(disposing);
        }

        #region Disable Inherited Property
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WizardTabControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "WizardTabControl";
            this.ResumeLayout(false);

        }
        #endregion Disable Inherited Property
       
        #region Class Specific Behavior

        /// <summary>
        /// Pixel height of every tab button; half of it is the corner radius of both button and
        /// page shapes and the page's vertical offset.
        /// </summary>
        private Int32 tabButtonHeight;

        /// <summary>Height of the Tab Button of the Wizard</summary>
        /// <devdoc>By changing this value, can increase or decrease the height of the Tab Button</devdoc>
        [System.ComponentModel.Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [RefreshProperties(RefreshProperties.All)]
        public Int32 TabButtonHeight
        {
            get
            {
                return tabButtonHeight;
            }
            set
            {
                // Layout is redone at once; while no pages exist UpdateLayout returns immediately,
                // so the constructor's assignment only stores the value.
                this.tabButtonHeight = value;
                this.UpdateLayout();
            }
        }

        /// <summary>
        /// Redirects reads and writes straight to base.Size, but carries designer attributes so the
        /// property shows in the property grid and is serialized.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public System.Drawing.Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size=value;
            }
        }

        private Color activeTabFillColor;

        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ActiveTabFillColor
        {
            get
            {
                return this.activeTabFillColor;
            }
            set
            {
                // Dropping the cached brush makes the next getter call build one in the new color;
                // the setter does not itself repaint.
                this.activeTabFillColor = value;
                this.ActiveTabFillColorBrush = null;
            }
        }

        private SolidBrush activeTabFillColorBrush;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        public SolidBrush ActiveTabFillColorBrush
        {
            get
            {
                // Built on first read from ActiveTabFillColor and kept until the color changes or
                // Dispose clears it.
                if (this.activeTabFillColorBrush == null)
                {
                    this.activeTabFillColorBrush = new SolidBrush(this.ActiveTabFillColor);
                }
                return this.activeTabFillColorBrush;
            }
            set
            {
                // Assigning the instance already held returns early, so the brush in use is not
                // disposed under the caller.
                if (this.activeTabFillColorBrush == value)
                {
                    return;
                }
                // The old brush is disposed before the new one is stored; a brush assigned from
                // outside is therefore owned and later disposed by this control.
                if (this.activeTabFillColorBrush != null)
                {
                    this.activeTabFillColorBrush.Dispose();
                    this.activeTabFillColorBrush = null;
                }
                this.activeTabFillColorBrush = value;
            }
        }

        private Color inactiveTabFillColor;
        
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color InactiveTabFillColor
        {
            get
            {
                return this.inactiveTabFillColor;
            }
            set
            {
                // Same pattern as the active color: the brush is rebuilt lazily at the next paint
                // that reads it.
                this.inactiveTabFillColor = value;
                this.InactiveTabFillColorBrush = null;
            }
        }

        private SolidBrush inactiveTabFillColorBrush;
        
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SolidBrush InactiveTabFillColorBrush
        {
            get
            {
                if (this.inactiveTabFillColorBrush == null)
                {
                    // Lazily created from InactiveTabFillColor, used for buttons that are not
                    // selected.
                    this.inactiveTabFillColorBrush = new SolidBrush(this.InactiveTabFillColor);
                }
                return this.inactiveTabFillColorBrush;
            }
            set
            {
                // Same-instance assignment is ignored; otherwise the previous brush is disposed
                // before the new one replaces it.
                if (this.inactiveTabFillColorBrush == value)
                {
                    return;
                }
                if (this.inactiveTabFillColorBrush != null)
                {
                    this.inactiveTabFillColorBrush.Dispose();
                    this.inactiveTabFillColorBrush = null;
                }
                this.inactiveTabFillColorBrush = value;
            }
        }

        private Color tabBorderColor;

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [RefreshProperties(RefreshProperties.All)]
        public Color TabBorderColor
        {
            get
            {
                return this.tabBorderColor;
            }
            set
            {
                this.tabBorderColor = value;
                // Clearing the cached pen makes the getter rebuild it with the new color on its
                // next use.
                this.tabBorderColorPen = null;
            }
        }

        private Pen tabBorderColorPen;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        public Pen TabBorderColorPen
        {
            get
            {
                if (this.tabBorderColorPen == null)
                {
                    // The border pen is 2 pixels wide and is shared by the page border and every
                    // button outline.
                    this.tabBorderColorPen = new Pen(this.TabBorderColor,2);
                }
                return this.tabBorderColorPen;
            }
            set
            {
                // An identical pen assignment returns early; a different one disposes the old pen
                // first.
                if (this.tabBorderColorPen == value)
                {
                    return;
                }
                if (this.tabBorderColorPen != null)
                {
                    this.tabBorderColorPen.Dispose();
                    this.tabBorderColorPen=null;
                }
                this.tabBorderColorPen=value;
            }
        }

         #region Private Variable Declaration
        /// <summary>
        /// Slot 0 holds the interior path and slot 1 the border path; both arrays are shared by all
        /// children and rebuilt on each paint, so they describe only the most recently painted
        /// child.
        /// </summary>
        private GraphicsPath[] graphicsButtonPathList=new GraphicsPath[2];
        private GraphicsPath[] graphicsPagePathList=new GraphicsPath[2];
        #endregion Private Variable Declaration

        // Constructor
        
        /// <summary>Initializes a new instance of the <see cref="WizardTabControl"/> class. </summary>
        /// <devdoc>Initializing all commonly used variables and styles</devdoc>
        public WizardTabControl():base()
        {
            // The add and remove handlers are attached before any child exists, so every button or
            // page added later gets wired to the paint handlers.
            this.ControlAdded += new ControlEventHandler(this.WizardTabControl_ControlAdded);
            this.ControlRemoved += new ControlEventHandler(this.WizardTabControl_ControlRemoved);
            this.InitializeComponent();
            // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer does all drawing in
            // the paint pass into an off-screen buffer; UpdateStyles applies the changed styles.
            this.SetStyle(ControlStyles.UserPaint,true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint,true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer,true);
            this.UpdateStyles();
            // Defaults are set through the properties, so the color setters also reset any cached
            // brush or pen.
            this.TabButtonHeight=40;
            this.BackColor=Color.Transparent;
            this.TabBorderColor=Color.LightGray;
            this.ActiveTabFillColor=Color.Gold;
            this.InactiveTabFillColor=Color.Gray;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Relayout comes before Refresh so the synchronous repaint builds its paths from the
            // new child sizes.
            this.UpdateLayout();
            this.Refresh();
        }

        // Methods to draw right shape to TabPage and TabButton

        /// <summary>Creates Graphics Path for CustomTabPage </summary>
        /// <param name="tabPage">Tab page to create the path for</param>
        /// <devdoc> 
        ///    Method to create graphics path for TabPage
        /// </devdoc>
        private void CreatePageGraphicsPath(CustomTabPage tabPage)
        {
            // Paths from the previous paint are disposed before new ones replace them; the slot
            // checks cover the first call, when both slots are still empty.
            if(this.graphicsPagePathList!=null)
            {
                if(this.graphicsPagePathList[0]!=null)
                {
                    this.graphicsPagePathList[0].Dispose();
                }
                if(this.graphicsPagePathList[1]!=null)
                {
                    this.graphicsPagePathList[1].Dispose();
                }
            }

            GraphicsPath interiorPath=new GraphicsPath();
            GraphicsPath borderPath=new GraphicsPath();
            Int32 tabWidth=tabPage.Width;
            Int32 tabHeight=tabPage.Height;
            // With the default height of 40 the radius is 20 pixels.
            Int32 radius=this.TabButtonHeight/2;
            interiorPath.StartFigure();
            // Traced for a 300 x 200 page with radius 20: down the left edge to (0,200), along the
            // bottom to (300,200), up the right edge to (300,2), an arc in the box
            // (259,-20,39,40), a line at y = 20 from x 280 to 20, then an arc in (0,-20,40,40)
            // before closing.
            interiorPath.AddLine(0,0,0,tabHeight);
            interiorPath.AddLine(0,tabHeight,tabWidth,tabHeight);
            interiorPath.AddLine(tabWidth,tabHeight,tabWidth,2);
            interiorPath.AddArc(tabWidth-radius*2-1,-radius,radius*2-1,radius*2,0,90);
            interiorPath.AddLine(tabWidth-radius,radius,radius,radius);
            interiorPath.AddArc(0,-radius,radius*2,radius*2,90,180);
            interiorPath.CloseFigure();

            // The border is an open three-sided path (left, bottom, right) with no top edge, inset
            // 1 to 2 pixels from the bottom and right so the 2-pixel pen stays inside the page.
            borderPath.AddLine(0,1,0,tabHeight-2);
            borderPath.AddLine(0,tabHeight-2,tabWidth-2,tabHeight-2);
            borderPath.AddLine(tabWidth-1,tabHeight-2,tabWidth-1,1);
          
            // PaintTabPage uses slot 0 for both the page Region and the fill, and slot 1 only for
            // the stroke.
            this.graphicsPagePathList[0]=interiorPath;
            this.graphicsPagePathList[1]=borderPath;
        }

        /// <summary>Creates Graphics Path for Tab Button </summary>
        /// <param name="tabButton">ButtonTab/TabButton</param>
        /// <devdoc> 
        ///    Method to create graphics path for TabButton
        /// </devdoc>
        private void CreateButtonGraphicPath(CustomTabButton tabButton)
        {
            // Previous button paths are disposed first, as in CreatePageGraphicsPath.
            if(this.graphicsButtonPathList!=null)
            {
                if(this.graphicsButtonPathList[0]!=null)
                {
                    this.graphicsButtonPathList[0].Dispose();
                }
                if(this.graphicsButtonPathList[1]!=null)
                {
                    this.graphicsButtonPathList[1].Dispose();
                }
            }
            Int32 tabWidth=tabButton.Width;
            Int32 tabHeight=tabButton.Height;
            Int32 radius=this.TabButtonHeight/2;

            GraphicsPath interiorPath=new GraphicsPath();
            GraphicsPath borderPath=new GraphicsPath();

            interiorPath.StartFigure();
            borderPath.StartFigure();

            // The border starts at the top right, runs left to x = radius, then sweeps -180
            // degrees from the top through the left to the bottom, making a convex left end; with
            // radius 20 the arc box is (0,0,40,40).
            borderPath.AddLine(tabWidth,0,radius,0);
            interiorPath.AddLine(tabWidth-radius,0,radius+1,0);
            borderPath.AddArc(0,0,radius*2,radius*2,-90,-180);
            
            // For the button whose GetTabButtonIndex is 1, the interior's left arc is moved 2
            // pixels right; every other button draws it at x = 0.
            if(this.GetTabButtonIndex(tabButton) == 1)
            {
                interiorPath.AddArc(2,0,radius*2,radius*2,-90,-180);
            }
            else
            {
                interiorPath.AddArc(0,0,radius*2,radius*2,-90,-180);
            }

            borderPath.AddLine(radius,tabHeight,tabWidth,tabHeight);
            // The interior's bottom edge sits one pixel higher and 2 pixels further left than the
            // border's.
            interiorPath.AddLine(radius-2,tabHeight-1,tabWidth-radius-2,tabHeight-1);

            // For the button whose index equals TabPageCount, only the interior gets a slightly
            // smaller closing arc; the border has no right arc, so CloseFigure joins its bottom
            // right straight back to the start.
            if(this.GetTabButtonIndex(tabButton) == this.TabPageCount)
            {
                interiorPath.AddArc(tabWidth-radius*2-2,0,radius*2-1,radius*2-1,90,-180);
            }
            else
            {
                // The other buttons get an arc from the bottom through the left to the top of a
                // box at the right end, a concave notch. With width 600 and 3 pages, button 1 is
                // 240 wide, and its notch spans x 200 to 220, where button 2's convex left end
                // lies.
                borderPath.AddArc((Single)(tabWidth-radius*2),0,(Single)(radius*2),(Single)(radius*2),90,180);
                interiorPath.AddArc((Single)(tabWidth-radius*2),0,(Single)(radius*2),(Single)(radius*2),90,180);
            }
            borderPath.CloseFigure();
            // The interior in slot 0 is filled and stroked; the border in slot 1 becomes the
            // button's Region.
            this.graphicsButtonPathList[0]=interiorPath;
            this.graphicsButtonPathList[1]=borderPath;
        }

        
        /// <summary>Method perform the position and size changes for TabButton and TabPage </summary>        
        /// <devdoc> 
        ///    Changing Size of TabButton and TabPage and Positioning them nicely
        /// </devdoc>
        private void UpdateLayout()
        {
            CustomTabPage TabPage=null;
            CustomTabButton TabButton=null;
            if(this.TabPageCount == 0)
            {
                return;
            }

            // Width per tab as a float, for example 600 / 3 = 200.
            Single tabButtonWidth=(Single)this.Width/(Single)this.TabPageCount;
            Int32 counter=0;
            // Controls is walked in its current order; counter advances only for buttons, so each
            // button's position follows its place in the collection.
            foreach(Control control in this.Controls)
            {
                if(control is CustomTabPage)
                {
                    TabPage=control as CustomTabPage;
                    TabPage.CurvatureRadius=this.TabButtonHeight;
                    // Pages start at half the button height, so the lower half of the buttons
                    // overlaps the top of the page.
                    TabPage.Location=new Point(0,this.TabButtonHeight/2);
                    // To avoid clipping of the Border Line
                    if(this.TabPageCount!=0) 
                    {
                        // Integer division followed by multiplication rounds the width down to a
                        // multiple of the page count, for example 601 / 3 * 3 = 600, which matches
                        // the span of the buttons.
                        TabPage.Size=new Size((this.Width/this.TabPageCount)*this.TabPageCount,(this.Height-(this.TabButtonHeight/2)));
                    }
                    else
                    {
                        TabPage.Size=new Size(this.Width,(this.Height-(this.TabButtonHeight/2)));
                    }
                }
                else if(control is CustomTabButton)
                {
                    TabButton=control as CustomTabButton;
                    // When nothing is selected by the time the first button is reached, Selection
                    // becomes 1.
                    if((this.SelectedTabButton == null) && (counter == 0))
                    {
                        this.Selection=1;
                    }
                    // The button reached when counter equals TabPageCount - 1 is marked last and
                    // sized exactly to tabButtonWidth. Every other button is TabButtonHeight
                    // wider, so its notched right end meets the next button's rounded left end.
                    if((this.TabPageCount-1) == counter)
                    {
                        TabButton.LastTabButton=true;
                        TabButton.Size=new Size((Int32)tabButtonWidth,this.TabButtonHeight);
                    }
                    else
                    {
                        TabButton.LastTabButton=false;
                        TabButton.Size=new Size((Int32)tabButtonWidth+TabButtonHeight,this.TabButtonHeight);
                    }
                    // X positions are the truncated products counter * tabButtonWidth, for example
                    // 0, 200 and 400.
                    TabButton.Location=new Point((Int32)(counter*tabButtonWidth),0);
                    counter++;
                }
            }
        }

        #region Paint Methods for Page and Tab Button
        private void PaintTabPage(System.Object sender, PaintEventArgs e)
        {
           // The page paths are rebuilt from the page's current size. Each paint then replaces the
           // page's Region, fills with the page's own brush and strokes the open border with the
           // shared pen.
           CustomTabPage TabPage = sender as CustomTabPage;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            this.CreatePageGraphicsPath(TabPage);
            TabPage.Region=new Region(this.graphicsPagePathList[0]);
            e.Graphics.FillPath(TabPage.PageFillColorBrush,this.graphicsPagePathList[0]);
            e.Graphics.DrawPath(this.TabBorderColorPen,this.graphicsPagePathList[1]);
        }

        private void PaintTabButton(System.Object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode=SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint=System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            CustomTabButton TabButton = sender as CustomTabButton;
            this.CreateButtonGraphicPath(TabButton);
            // Text sits at the left, centred vertically, and a long title ends in an ellipsis
            // where it is trimmed.
            StringFormat drawFormat=new StringFormat();
            drawFormat.Alignment=StringAlignment.Near;
            drawFormat.LineAlignment=StringAlignment.Center;
            drawFormat.Trimming=StringTrimming.EllipsisCharacter;
            // The text box starts 20 pixels in to clear the rounded left end; because it keeps the
            // full button width, its right edge lies 20 pixels past the button.
            Rectangle rect=new Rectangle(20,0,TabButton.Bounds.Width,TabButton.Bounds.Height);
            TabButton.Region=new Region(this.graphicsButtonPathList[1]);                
            // Selected buttons use the active brush with black text, all others the inactive brush
            // with dim gray text; both are outlined with the interior path.
            if(TabButton.Selected)
            {
                e.Graphics.FillPath(this.ActiveTabFillColorBrush,this.graphicsButtonPathList[0]);
                e.Graphics.DrawPath(this.TabBorderColorPen,this.graphicsButtonPathList[0]);
                e.Graphics.DrawString(TabButton.TabButtonTitle,SystemFonts.CaptionFont,Brushes.Black,rect,drawFormat);
            }
            else
            {
                e.Graphics.FillPath(this.InactiveTabFillColorBrush,this.graphicsButtonPathList[0]);
                e.Graphics.DrawPath(this.TabBorderColorPen,this.graphicsButtonPathList[0]);
                e.Graphics.DrawString(TabButton.TabButtonTitle,SystemFonts.CaptionFont,Brushes.DimGray,rect,drawFormat);
            }
        }
        #endregion Paint Methods for Page and Tab Button

        /// <summary>User Event event handler </summary>
        /// <remarks>Changing the tab button's title.</remarks>
        /// <devdoc> 
        ///    On tab page's title change, update the title of the matching tab button
        /// </devdoc>
        private void customTabPage_CustomTabPageTitleChanged(System.Object sender, TitleChangeEventArgs tce)
        {
            // The sender is matched to its button through GetTabButton; if no button matches, the
            // title change is ignored.
            CustomTabPage Page = sender as CustomTabPage;
            CustomTabButton TabButton = this.GetTabButton(Page);
            if(TabButton != null)
            {
                TabButton.TabButtonTitle=tce.TitleText;
            }
        }

        /// <summary>Control Added Event Handler</summary>
        /// <param name="sender">Control raising the event</param>
        /// <param name="e">Holds the added control</param>
        /// <devdoc> 
        ///   Method invoked when a control is added to this control.
        ///   [set the paint settings for Tab Button and Tab Page]
        /// </devdoc>
        private void WizardTabControl_ControlAdded(Object sender, ControlEventArgs e)
        {
            CustomTabButton TabButton=null;
            CustomTabPage TabPage=null;
            if(e.Control is CustomTabButton)
            {
                TabButton=e.Control as CustomTabButton;
                TabButton.paintButton+=new CustomTabButton.ButtonPaintEventHandler(this.PaintTabButton);
                // Buttons are taken out of the keyboard tab order.
                TabButton.TabStop=false;
            }
            if(e.Control is CustomTabPage)
            {
                TabPage=e.Control as CustomTabPage;
                TabPage.paintPage+=new CustomTabPage.PagePaintEventHandler(this.PaintTabPage);
                TabPage.CustomTabPageTitleChanged+=new EventHandler<TitleChangeEventArgs>(this.customTabPage_CustomTabPageTitleChanged);
                // Each page is sent behind its siblings, so the buttons that overlap its top half
                // are drawn above it.
                TabPage.SendToBack();
            }
            // Runs for every added control, not only buttons and pages.
            this.UpdateLayout();
            this.Refresh();
        }

        /// <summary>Mouse Click Event Handler</summary>
        /// <devdoc>
        ///    Setting focus on TabControl
        /// </devdoc>
        protected override void CustomTabControl_MouseClick(Object sender, MouseEventArgs e)
        {
            // The base handler is not called; a click only moves focus to this control.
            this.Focus();
        }


        /// <summary>Control Removed Event Handler</summary>
        /// <param name="sender">Control raising the event</param>
        /// <param name="e">Holds the removed control</param>
        /// <devdoc> 
        ///    Method invoked when a control is removed from this control.
        ///    [Removes the paint settings from Tab Button and Tab Page]
        /// </devdoc>
        private void WizardTabControl_ControlRemoved(System.Object sender, ControlEventArgs e)
        {
            CustomTabButton TabButton=null;
            CustomTabPage TabPage=null;
            if(e.Control is CustomTabButton)
            {
                TabButton=e.Control as CustomTabButton;
                // Removing a new delegate with the same target and method matches the one added in
                // ControlAdded, because delegates are compared by equality.
                TabButton.paintButton-=new CustomTabButton.ButtonPaintEventHandler(this.PaintTabButton);
            }
            if(e.Control is CustomTabPage)
            {
                TabPage=e.Control as CustomTabPage;
                TabPage.paintPage-=new CustomTabPage.PagePaintEventHandler(this.PaintTabPage);
                TabPage.CustomTabPageTitleChanged-=new EventHandler<TitleChangeEventArgs>(this.customTabPage_CustomTabPageTitleChanged);
            }
            this.UpdateLayout();
            this.Refresh();
        }
        /// <summary>Can User Select Next Page</summary>
        public Boolean CanSelectNextWzdPage()
        {
            // Selection is compared to TabPageCount, so with 3 pages the answer is false once
            // Selection reaches 3.
            if(this.Selection >= this.TabPageCount)
            {
                return false;
            }
            return true;
        }

        /// <summary>Can User Select Previous Page</summary>
        public Boolean CanSelectPreviousWzdPage()
        {
            // There is no earlier page once Selection is 1 or lower.
            if(this.Selection <= 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>Select Next Page</summary>
        public void SelectNextWzdPage()
        {
            // At the last page this throws a general Exception; calling CanSelectNextWzdPage first
            // avoids it.
            if(this.Selection == this.TabPageCount)
            {
                throw new Exception("No Next Page available for Navigation");
            }
            this.Selection=this.Selection+1;
        }

        /// <summary>Select Previous Page</summary>
        public void SelectPreviousWzdPage()
        {
            // At the first page this throws; CanSelectPreviousWzdPage tests the same limit
            // beforehand.
            if(this.Selection == 1)
            {
                throw new Exception("No Next Page available for Navigation");
            }
            this.Selection=this.Selection-1;            
        }
        #endregion Class Specific Behavior
    }
}
