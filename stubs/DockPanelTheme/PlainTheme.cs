// Stand-in for the DockPanel Suite theme packages, which the package registry does not serve.
// DockPanel Suite 3 shows no pane until DockPanel.Theme is set; this plain theme draws pane
// captions (with a close button) and tabs as flat boxes in the colours of the skin that the
// program gives its dock panel. Docking by drag shows no guide arrows and auto-hidden panes
// show no side tabs.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// Installs one factory per extension point into Extender, so each dock panel that uses this
    /// theme builds its captions, tab strips, splitters, dock windows and indicators from the
    /// nested classes here; Caption and Strip fetch their colours at each paint through SkinOf,
    /// from the theme currently set on the pane's panel.
    /// </summary>
    public class PlainTheme : ThemeBase
    {
        public PlainTheme()
        {
            Skin = new DockPanelSkin();
            Extender.AutoHideStripFactory = new AutoHideStripFactory();
            Extender.AutoHideWindowFactory = new AutoHideWindowFactory();
            Extender.WindowSplitterControlFactory = new WindowSplitterFactory();
            Extender.DockWindowFactory = new DockWindowFactory();
            Extender.DockPaneSplitterControlFactory = new PaneSplitterFactory();
            Extender.DockPaneCaptionFactory = new CaptionFactory();
            Extender.DockPaneStripFactory = new StripFactory();
            Extender.DockIndicatorFactory = new IndicatorFactory();
            Extender.DockOutlineFactory = new OutlineFactory();
            Extender.PaneIndicatorFactory = new PaneIndicatorFactory();
            Extender.PanelIndicatorFactory = new PanelIndicatorFactory();
        }

        /// <summary>The skin whose colours the captions and tabs are drawn in.</summary>
        public new DockPanelSkin Skin
        {
            get { return base.Skin; }
            set { base.Skin = value ?? new DockPanelSkin(); }
        }

        static DockPanelSkin SkinOf(DockPane pane)
        {
            return pane.DockPanel.Theme.Skin ?? new DockPanelSkin();
        }

        static void Fill(Graphics g, Rectangle r, DockPanelGradient gradient)
        {
            if (r.Width <= 0 || r.Height <= 0)
                return;
            using (LinearGradientBrush brush = new LinearGradientBrush(r, gradient.StartColor, gradient.EndColor, gradient.LinearGradientMode))
                g.FillRectangle(brush, r);
        }

        class Caption : DockPaneCaptionBase
        {
            // The close button the library's own captions have: it closes the active content.
            readonly CloseButton close = new CloseButton();

            public Caption(DockPane pane) : base(pane)
            {
                close.Dock = DockStyle.Right;
                close.Width = CloseButton.Size;
                close.Click += delegate { DockPane.CloseActiveContent(); };
                Controls.Add(close);
            }

            protected override int MeasureHeight()
            {
                return Font.Height + 6;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                DockPaneStripToolWindowGradient skin = SkinOf(DockPane).DockPaneStripSkin.ToolWindowGradient;
                TabGradient gradient = DockPane.IsActivated ? skin.ActiveCaptionGradient : skin.InactiveCaptionGradient;
                Fill(e.Graphics, ClientRectangle, gradient);
                Rectangle text = ClientRectangle;
                text.Width -= close.Visible ? close.Width : 0;
                TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, text, gradient.TextColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                close.ForeColor = gradient.TextColor;
            }

            protected override void OnRefreshChanges()
            {
                IDockContent content = DockPane.ActiveContent;
                close.Visible = content != null && content.DockHandler.CloseButtonVisible;
                close.Enabled = content != null && content.DockHandler.CloseButton;
                Invalidate();
            }
        }

        // A cross drawn in black, which the button paints in its fore colour.
        class CloseButton : InertButtonBase
        {
            public const int Size = 15;
            readonly Bitmap image = new Bitmap(Size, Size);

            public CloseButton()
            {
                using (Graphics g = Graphics.FromImage(image))
                using (Pen pen = new Pen(Color.Black, 2))
                {
                    g.DrawLine(pen, 4, 4, Size - 5, Size - 5);
                    g.DrawLine(pen, Size - 5, 4, 4, Size - 5);
                }
            }

            public override Bitmap Image { get { return image; } }
            public override Bitmap HoverImage { get { return null; } }
            public override Bitmap PressImage { get { return null; } }
        }

        class Strip : DockPaneStripBase
        {
            public Strip(DockPane pane) : base(pane) { }

            bool ShowsTabs
            {
                get { return Appearance == DockPane.AppearanceStyle.Document || Tabs.Count > 1; }
            }

            protected override int MeasureHeight()
            {
                return ShowsTabs ? Font.Height + 8 : 0;
            }

            /// <summary>
            /// The body is empty, so a document tab that lies past the strip's right edge is never
            /// scrolled into view, whereas the library's own document strips move their tab offset
            /// to show it.
            /// </summary>
            protected override void EnsureTabVisible(IDockContent content)
            {
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                int x = 0;
                using (Graphics g = CreateGraphics())
                {
                    foreach (Tab t in Tabs)
                    {
                        int width = TextRenderer.MeasureText(g, t.Content.DockHandler.TabText, Font).Width + 12;
                        if (t == tab)
                            return new Rectangle(x, 0, width, Height);
                        x += width;
                    }
                }
                return Rectangle.Empty;
            }

            protected override int HitTest(Point point)
            {
                for (int i = 0; i < Tabs.Count; i++)
                    if (GetTabBounds(Tabs[i]).Contains(point))
                        return i;
                return -1;
            }

            public override GraphicsPath GetOutline(int index)
            {
                GraphicsPath path = new GraphicsPath();
                Rectangle r = index >= 0 && index < Tabs.Count ? GetTabBounds(Tabs[index]) : ClientRectangle;
                path.AddRectangle(RectangleToScreen(r));
                return path;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                DockPaneStripSkin skin = SkinOf(DockPane).DockPaneStripSkin;
                bool document = Appearance == DockPane.AppearanceStyle.Document;
                Fill(e.Graphics, ClientRectangle, document ? skin.DocumentGradient.DockStripGradient : skin.ToolWindowGradient.DockStripGradient);
                if (!ShowsTabs)
                    return;
                foreach (Tab tab in Tabs)
                {
                    bool active = tab.Content == DockPane.ActiveContent;
                    TabGradient gradient = document
                        ? (active ? skin.DocumentGradient.ActiveTabGradient : skin.DocumentGradient.InactiveTabGradient)
                        : (active ? skin.ToolWindowGradient.ActiveTabGradient : skin.ToolWindowGradient.InactiveTabGradient);
                    Rectangle r = GetTabBounds(tab);
                    Fill(e.Graphics, r, gradient);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
                    TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, r, gradient.TextColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }
        }

        class AutoHideStrip : AutoHideStripBase
        {
            public AutoHideStrip(DockPanel panel) : base(panel) { Visible = false; }
            protected override Rectangle GetTabBounds(Tab tab) { return Rectangle.Empty; }
            protected override IDockContent HitTest(Point point) { return null; }
            protected override int MeasureHeight() { return 0; }

            // The strip covers the whole dock panel and relies on a window region to let the
            // panes through; Mono does not clip child windows by region, so this empty strip
            // stays hidden.
            protected override void SetVisibleCore(bool value) { base.SetVisibleCore(false); }
        }

        class AutoHideWindow : DockPanel.AutoHideWindowControl
        {
            public AutoHideWindow(DockPanel panel) : base(panel) { }
        }

        class PlainDockWindow : DockWindow
        {
            public PlainDockWindow(DockPanel panel, DockState state) : base(panel, state) { }
        }

        class Outline : DockOutlineBase
        {
            /// <summary>
            /// Both bodies are empty, so while a pane is dragged no outline of the drop area
            /// appears, whereas the library's default outline shows a shaded rectangle where the
            /// pane would dock.
            /// </summary>
            protected override void OnShow() { }
            protected override void OnClose() { }
        }

        class AutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) { return new AutoHideStrip(panel); }
        }

        class AutoHideWindowFactory : DockPanelExtender.IAutoHideWindowFactory
        {
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) { return new AutoHideWindow(panel); }
        }

        class WindowSplitterFactory : DockPanelExtender.IWindowSplitterControlFactory
        {
            public SplitterBase CreateSplitterControl(ISplitterHost host) { return new SplitterBase(); }
        }

        class DockWindowFactory : DockPanelExtender.IDockWindowFactory
        {
            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState) { return new PlainDockWindow(dockPanel, dockState); }
        }

        class PaneSplitterFactory : DockPanelExtender.IDockPaneSplitterControlFactory
        {
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) { return new DockPane.SplitterControlBase(pane); }
        }

        class CaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
        {
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) { return new Caption(pane); }
        }

        class StripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) { return new Strip(pane); }
        }

        class IndicatorFactory : DockPanelExtender.IDockIndicatorFactory
        {
            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler handler) { return new DockPanel.DockDragHandler.DockIndicator(handler); }
        }

        class OutlineFactory : DockPanelExtender.IDockOutlineFactory
        {
            public DockOutlineBase CreateDockOutline() { return new Outline(); }
        }

        class PaneIndicatorFactory : DockPanelExtender.IPaneIndicatorFactory
        {
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) { return null; }
        }

        class PanelIndicatorFactory : DockPanelExtender.IPanelIndicatorFactory
        {
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) { return null; }
        }
    }
}
