/*
 * Exercises the editor's custom WinForms controls, each added to one shown form, by calling their
 * protected key, mouse, focus and paint handlers through reflection instead of sending window
 * messages. xUnit builds a new instance for every test, so the constructor shows a fresh form and
 * Dispose releases it. Host adds controls to that form. Call finds a handler by name and argument
 * count and invokes it. Key and ClickItem build on Call to replay a command key or a full mouse
 * click. Decoded gives the tests bitmaps that have been through PNG encoding, and GalleryObject
 * wraps one as a gallery item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zentevik.Pronto.Common;
using Zentevik.Pronto.Controls;

namespace Controls.Tests
{
    // The controls as the editor hosts them: in a shown form, under Xvfb. Keys and mouse presses
    // go through the same protected handlers the window messages reach.
    public class ControlsTests : IDisposable
    {
        /// <summary>
        /// Shared parent for every control a test hosts; disposing the form in Dispose also
        /// disposes the controls added to it.
        /// </summary>
        readonly Form form = new Form();

        /// <summary>
        /// The form is shown before anything is added, so each control Host adds becomes a visible
        /// child with a real handle and layout, as it would inside the editor.
        /// </summary>
        public ControlsTests() { form.Show(); }
        public void Dispose() { form.Dispose(); }

        /// <summary>
        /// Returns the control with its own static type, so a test can create, host and keep it in
        /// one expression.
        /// </summary>
        T Host<T>(T control) where T : Control { form.Controls.Add(control); return control; }

        /// <summary>
        /// Takes the first instance method, public or not and declared or inherited, whose name and
        /// parameter count match, so overloads of the same arity are not told apart; First throws
        /// when nothing matches.
        /// </summary>
        static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == method && x.GetParameters().Length == args.Length);
            // An exception thrown inside the invoked handler reaches the test wrapped in
            // TargetInvocationException.
            return m.Invoke(target, args);
        }

        /// <summary>
        /// Returns whether the control's ProcessCmdKey reported the key as handled.
        /// </summary>
        static bool Key(Control c, Keys keys)
        {
            // Only the key-code bits go into the message's wParam, while the full value with
            // modifiers is passed as keyData; for Control|C, wParam is 0x43 and keyData keeps the
            // Control flag.
            Message msg = Message.Create(c.Handle, 0x100, (IntPtr)(int)(keys & Keys.KeyCode), IntPtr.Zero);
            return (bool)Call(c, "ProcessCmdKey", msg, keys);
        }

        // A mouse click on an item of an open drop-down, as the drop-down window receives it.
        static void ClickItem(ToolStripItem item)
        {
            // Item bounds are in the owner's coordinates, so the centre computed from them falls
            // on the item inside the drop-down.
            ToolStrip owner = item.Owner;
            Point centre = new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2);
            // The move comes first so the strip treats the item as the one under the pointer
            // before the press and release, in the order a real pointer produces them.
            Call(owner, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, centre.X, centre.Y, 0));
            Call(owner, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, centre.X, centre.Y, 0));
            Call(owner, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, centre.X, centre.Y, 0));
        }

        /// <summary>
        /// Depth-first walk that yields each child before its descendants, so controls nested at
        /// any depth are found.
        /// </summary>
        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control inner in All(c)) yield return inner;
            }
        }

        /// <summary>
        /// Paints a solid w by h image and reloads it from an in-memory PNG, so the result is a
        /// bitmap decoded from encoded data rather than the one drawn on; the stream stays open
        /// because a Bitmap built from a stream needs it for its whole life.
        /// </summary>
        static Bitmap Decoded(Color color, int w, int h)
        {
            var bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
            var stream = new MemoryStream();
            bmp.Save(stream, ImageFormat.Png);
            // Rewinds so the decoder reads from the start of what Save wrote.
            stream.Position = 0;
            return new Bitmap(stream);
        }

        /// <summary>
        /// Minimal gallery item: a label that is also the tooltip, and one 40 by 30 red image
        /// returned for the normal, hover and drag pictures.
        /// </summary>
        class GalleryObject : IGalleryObject
        {
            readonly ImageSource image = new ImageSource();
            public GalleryObject(string label) { Label = label; image.FromBitmap(Decoded(Color.Red, 40, 30)); }
            public string Label { get; private set; }
            public string ToolTipText { get { return Label; } }
            public ImageSource NormalImage { get { return image; } }
            public ImageSource HoverImage { get { return image; } }
            public Bitmap DragImage(int zoom) { return (Bitmap)image; }
        }

        [Fact]
        public void SplashShowsStatusAndClosesWhenTheOperationNotifiesAndTheTimeIsUp()
        {
            string seen = null;
            // With a 300 ms display time and work that signals completion immediately, Display
            // should return after about 300 ms; the lower bound of 250 allows for timer slack, and
            // the upper bound catches a splash that never closes.
            SplashForm.DefaultDisplayTime = 300;
            SplashForm.Instance.Register(false, notify =>
            {
                SplashForm.Instance.SetStatusInfo("Loading gallery...");
                // The label is read while the registered work is still running, which shows that
                // SetStatusInfo has already updated it by then.
                seen = SplashForm.Instance.Controls["labelStatus"].Text;
                notify();
            }, 0);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The elapsed time is read after Display returns, so it covers the whole time the
            // splash was up.
            SplashForm.Instance.Display();
            Assert.Equal("Loading gallery...", seen);
            Assert.InRange(clock.ElapsedMilliseconds, 250, 10000);
        }

        [Fact]
        public void GalleryMovesTheSelectionWithTheArrowKeysAndStartsADragFromAnItem()
        {
            GalleryControl gallery = Host(new GalleryControl { Size = new Size(400, 300) });
            var objects = new Collection<IGalleryObject>();
            var order = new Collection<int>();
            for (int i = 0; i < 6; i++) { objects.Add(new GalleryObject("item" + i)); order.Add(i); }
            var selections = new List<int>();
            IGalleryObject dragged = null;
            gallery.SelectionChanged += (s, e) => selections.Add(e.ItemIndex);
            gallery.GalleryItemDragged += (s, e) => dragged = e.galleryObject;

            // Showing the items with one already selected raises SelectionChanged, which is why
            // the expected list starts with 2 before the arrow key adds 3.
            gallery.ShowGalleryItems(objects, order, 0, 2, true);
            // The item is picked by its index in the sorted order, not by its position among the
            // child controls.
            GalleryItemControl third = All(gallery).OfType<GalleryItemControl>().First(c => c.SortedListIndex == 2);
            // Right moves the selection one item forward, from 2 to 3, although the key goes to
            // the item control rather than to the gallery.
            Call(third, "OnKeyDown", new KeyEventArgs(Keys.Right));
            Assert.Equal(3, gallery.SelectionIndex);
            Assert.Equal(new[] { 2, 3 }, selections);

            // A press at (10,10) and a move to (40,40) with the left button held, 30 pixels each
            // way, is far beyond click jitter, so a drag starts; it carries item 2, the item
            // pressed, even though the selection is now 3.
            Call(third, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
            Call(third, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 40, 40, 0));
            Assert.Same(objects[2], dragged);
        }

        [Fact]
        public void ImagePreviewZoomsTheImageInsideItsMargins()
        {
            ImagePreviewControl preview = Host(new ImagePreviewControl { Size = new Size(100, 100) });
            preview.DrawMode = ImagePreviewControl.EnumDrawMode.ZoomImageWithMargins;
            // A 400 by 400 blue image in a 100 by 100 control fills a centred square smaller than
            // the control, so the centre and x=11 are blue while x=6 lies in the margin.
            preview.Image = Decoded(Color.Blue, 400, 400);
            var shot = new Bitmap(100, 100);
            // DrawToBitmap renders the control as it paints, so the pixels checked are what its
            // paint code produced.
            preview.DrawToBitmap(shot, new Rectangle(0, 0, 100, 100));
            Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(50, 50).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(11, 50).ToArgb());
            Assert.NotEqual(Color.Blue.ToArgb(), shot.GetPixel(6, 50).ToArgb());
        }

        [Fact]
        public void CheckedBoxesRefuseLettersAndOutOfRangeAddresses()
        {
            NumericTextBoxControl number = Host(new NumericTextBoxControl());
            var letter = new KeyPressEventArgs('a');
            var digit = new KeyPressEventArgs('7');
            // Handled on the event args means the box swallowed the key; the letter is refused and
            // the digit is left for normal input.
            Call(number, "OnKeyPress", letter);
            Call(number, "OnKeyPress", digit);
            Assert.True(letter.Handled);
            Assert.False(digit.Handled);

            IPTextBoxControl address = Host(new IPTextBoxControl { Size = new Size(150, 24) });
            // A part above 255 makes the whole address be rejected, leaving all four parts at
            // zero.
            address.Text = "192.168.1.300";
            Assert.Equal("0.0.0.0", address.Text);
            address.Text = "10.0.0.1";
            TextBox second = (TextBox)address.Controls["Box2"];
            second.Text = "300";
            Call(second, "OnLeave", EventArgs.Empty);
            Assert.Equal("10.255.0.1", address.Text);
        }

        [Fact]
        public void ADigitTypedOverAFullSelectedPartStaysInThatPart()
        {
            IPTextBoxControl address = Host(new IPTextBoxControl { Size = new Size(150, 24) });
            address.Text = "192.168.1.10";
            TextBox first = (TextBox)address.Controls["Box1"];
            // Entering the first part is what makes its text, 192, fully selected when the digit
            // arrives.
            Call(first, "OnEnter", EventArgs.Empty);
            var digit = new KeyPressEventArgs('1');
            // Only the handler runs, not the native edit, so the text cannot change here; the
            // check is that the digit is not handled, which means it is kept for this part instead
            // of being passed on.
            Call(first, "OnKeyPress", digit);

            Assert.False(digit.Handled);
            Assert.Equal("192.168.1.10", address.Text);
        }

        [Fact]
        public void ColourPickerTakesTheClickedColour()
        {
            var strip = Host(new ToolStrip());
            var picker = new ToolStripColorPickerControl();
            // The init pair is called the way designer code brackets a component's setup, before
            // the item is used.
            picker.BeginInit(); picker.EndInit();
            strip.Items.Add(picker);
            Color? changed = null;
            picker.ColorChanged += (s, e) => changed = picker.SelectedColor;
            picker.ShowDropDown();
            // Picks a swatch whose colour differs from the current one, so clicking it must raise
            // ColorChanged.
            ToolStripItem swatch = picker.DropDownItems.OfType<ColorButtonControl>().First(b => b.ForeColor != picker.SelectedColor);
            ClickItem(swatch);
            // The event and the property both report the clicked swatch's ForeColor, which is the
            // colour a swatch carries.
            Assert.Equal(swatch.ForeColor, changed);
            Assert.Equal(swatch.ForeColor, picker.SelectedColor);
        }

        [Fact]
        public void ToolDropDownSelectsTheClickedToolAndShowsItsImage()
        {
            var strip = Host(new ToolStrip());
            var tools = new ToolsDropDown();
            // All settings go in between BeginInit and EndInit, the order designer code uses: four
            // tools in a 2 by 2 grid.
            tools.BeginInit();
            for (int i = 0; i < 4; i++) tools.Items.Add(new IconButton { Image = new Bitmap(16, 16), ToolTipText = "tool" + i });
            tools.ColumnCount = 2; tools.RowCount = 2; tools.TitleToolTip = "Align";
            tools.EndInit();
            strip.Items.Add(tools);
            ToolsDropDownEventArgs raised = null;
            tools.SelectedIndexChanged += (s, e) => raised = e;
            tools.ShowDropDown();
            // Clicking the item at index 2 selects it, copies its image onto the button and sets
            // the tooltip to the title, a newline, then the tool's tip in brackets: Align and
            // tool2 give the expected text.
            ClickItem(tools.DropDownItems[2]);
            Assert.NotNull(raised);
            Assert.Equal(2, tools.SelectionIndex);
            Assert.Same(tools.DropDownItems[2].Image, tools.Image);
            Assert.Equal("Align\n(tool2)", tools.ToolTipText);
        }

        [Fact]
        public void SymbolKeyboardHandsOnTheClickedSymbol()
        {
            SymbolKeyboard keyboard = Host(new SymbolKeyboard());
            var set = new StringCollection();
            // Each KEYBOARD entry starts a new keyboard, giving two; entries use symbol:tooltip,
            // and the backslash-u text in the second entry is handed on as the single character it
            // escapes.
            set.AddRange(new[] { "KEYBOARD", "A:Letter A", "\\u00A9:Copyright", "KEYBOARD", "1" });
            keyboard.SymbolSet = set;
            string symbol = null;
            keyboard.SymbolClicked += (s, e) => symbol = e.CurrentSymbol;
            Control key = keyboard.Controls.Find("radioButton4", true).Single();
            // Only the click handler runs; the symbol passed on is the unescaped character, not
            // the six characters of the escape text.
            Call(key, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.Equal(2, keyboard.KeyboardCount);
            Assert.Equal("\u00A9", symbol);
        }

        [Fact]
        public void TestIrButtonStartsOnPressAndStopsOnRelease()
        {
            TestIrButton button = Host(new TestIrButton());
            var calls = new List<string>();
            // Both delegates return true; the press must run StartIr and the release StopIr, once
            // each and in that order.
            button.StartIr = (s, e) => { calls.Add("start"); return true; };
            button.StopIr = (s, e) => { calls.Add("stop"); return true; };
            Call(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Call(button, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.Equal(new[] { "start", "stop" }, calls);
        }

        [Fact]
        public void GridCopiesTheCurrentCellAndPastesIntoTheCellBeingEdited()
        {
            CustomDataGridView grid = Host(new CustomDataGridView { Size = new Size(300, 150) });
            grid.Columns.Add("a", "A");
            grid.Rows.Add("first");
            grid.Rows.Add("");
            // Ctrl+C with a cell current but not being edited puts that cell's value on the
            // clipboard and reports the key handled.
            grid.CurrentCell = grid.Rows[0].Cells[0];
            Assert.True(Key(grid, Keys.Control | Keys.C));
            Assert.Equal("first", Clipboard.GetText());

            grid.CurrentCell = grid.Rows[1].Cells[0];
            // BeginEdit(true) opens the cell's editor with its text selected, so the paste goes
            // into the editing control; EndEdit then commits it to the cell's Value.
            grid.BeginEdit(true);
            Assert.True(Key(grid, Keys.Control | Keys.V));
            grid.EndEdit();
            Assert.Equal("first", grid.Rows[1].Cells[0].Value);
        }

        [Fact]
        public void TextBoxesHandCtrlZAndCtrlYToTheirOwner()
        {
            // The same check runs over four different text boxes; each one's HandleUndoRedo event
            // is reached by name through reflection, so the loop needs no shared type for it.
            var boxes = new Control[] { new TextBoxControl(), new NumericTextBoxControl(), new IPTextBoxControl(), new ProntoScriptTextBox() };
            foreach (Control box in boxes)
            {
                Host(box);
                var operations = new List<string>();
                EventHandler<UndoRedoEventArgs> handler = (s, e) => operations.Add(e.curOperation);
                box.GetType().GetEvent("HandleUndoRedo").AddEventHandler(box, handler);
                // Each key must be reported handled and produce exactly one notice, Undo for
                // Ctrl+Z and then Redo for Ctrl+Y.
                Assert.True(Key(box, Keys.Control | Keys.Z));
                Assert.True(Key(box, Keys.Control | Keys.Y));
                Assert.Equal(new[] { "Undo", "Redo" }, operations);
            }
        }

        [Fact]
        public void WizardGivesEachPageAButtonThatSelectsItAndFollowsItsTitle()
        {
            WizardTabControl wizard = Host(new WizardTabControl { Size = new Size(400, 300) });
            var pages = new[] { new CustomTabPage { Text = "One" }, new CustomTabPage { Text = "Two" } };
            // Adding pages through Controls is enough for the wizard to count them; the first page
            // is selected and shown, with Selection counted from 1.
            foreach (CustomTabPage page in pages) wizard.Controls.Add(page);
            Assert.Equal(2, wizard.TabPageCount);
            Assert.Equal(1, wizard.Selection);
            Assert.True(pages[0].Visible);
            Assert.False(pages[1].Visible);

            // Clicking the second page's button selects and shows it and hides the first; as it is
            // the last of two pages, no next page can be selected.
            Call(wizard.GetTabButton(pages[1]), "OnClick", EventArgs.Empty);
            Assert.Equal(2, wizard.Selection);
            Assert.True(pages[1].Visible);
            Assert.False(pages[0].Visible);
            Assert.False(wizard.CanSelectNextWzdPage());

            // Renaming a page changes its button's title straight away.
            pages[1].Text = "Second";
            Assert.Equal("Second", wizard.GetTabButton(pages[1]).TabButtonTitle);
        }
    }
}
