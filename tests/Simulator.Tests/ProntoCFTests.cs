/*
 * Builds a small CF image byte by byte, imports it with the grammar from the test output folder,
 * and checks the resulting node tree and its XML export. It also checks the errors raised for
 * damaged images, and the breakpoint list and its view. SampleImage and Import are shared, and
 * each damaged-image case patches a fresh copy of the sample before importing it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ProntoCF;
using ProntoScriptDebugger;
using ProntoScriptDebugger.Controls;
using Xunit;

namespace Simulator.Tests
{
	public class ProntoCFTests
	{
		/// <summary>
		/// A small CF image laid out by Grammar.xml: a user root with a home activity (label,
		/// script name, one page with a script) and one script library.
		/// </summary>
		internal static byte[] SampleImage()
		{
			// Offsets below are byte positions in this buffer, and every pointer field holds
			// another offset; 0x300 leaves room for the string, script and file data stored from
			// 0x200 on.
			byte[] image = new byte[0x300];
			Action<int, uint> u32 = (at, v) => BitConverter.GetBytes(v).CopyTo(image, at);
			Action<int, ushort> u16 = (at, v) => BitConverter.GetBytes(v).CopyTo(image, at);
			// An object header is a 16-bit class id followed by a mask byte at offset 2.
			Action<int, ushort, byte> header = (at, classId, mask) => { u16(at, classId); image[at + 2] = mask; };
			// A string object has class 100, its length at +4 and a pointer at +8 to its UTF-8
			// bytes, which are copied to dataAt.
			Action<int, int, string> text = (at, dataAt, value) =>
			{
				byte[] bytes = Encoding.UTF8.GetBytes(value);
				header(at, 100, 0); u32(at + 4, (uint) bytes.Length); u32(at + 8, (uint) dataAt);
				bytes.CopyTo(image, dataAt);
			};

			// Root at 0x00: the field at 0x18 points to the activity at 0x40, and the one at 0x34
			// to the library array at 0x100. The export below reads the first as cfHome and the
			// zero field as cfSystem NULL.
			header(0x00, 151, 2); u32(0x18, 0x40); u32(0x34, 0x100);
			// The activity points to the strings at 0x80 and 0x90 and, through +0xC, to the page
			// array at 0xA0.
			header(0x40, 404, 1); u32(0x44, 0x80); u32(0x4C, 0xA0); u32(0x54, 0x90);
			text(0x80, 0x200, "Home");
			text(0x90, 0x208, "HomeAct");
			// An array of one element (count at +6) pointing at the page at 0xB0, whose title is
			// at 0xD0 and whose script is at 0xE0.
			header(0xA0, 101, 0); u16(0xA6, 1); u32(0xA8, 0xB0);
			header(0xB0, 403, 1); u32(0xB4, 0xD0); u32(0xC8, 0xE0);
			text(0xD0, 0x210, "Page1");
			// The script bytes end in a NUL, yet the expected Script text below has none.
			byte[] script = Encoding.UTF8.GetBytes("System.print('hi');\0");
			header(0xE0, 107, 0); u32(0xE4, (uint) script.Length); u32(0xE8, 0x240);
			script.CopyTo(image, 0x240);
			header(0x100, 101, 0); u16(0x106, 1); u32(0x108, 0x120);
			byte[] library = Encoding.UTF8.GetBytes("var lib = 1;");
			// File object: a name pointer to 0x140, the byte length, a data pointer to 0x280 and a
			// 16-bit field.
			header(0x120, 108, 0); u32(0x124, 0x140); u32(0x128, (uint) library.Length); u32(0x12C, 0x280); u16(0x130, 0x101);
			library.CopyTo(image, 0x280);
			text(0x140, 0x220, "lib.js");
			return image;
		}

		internal static CFDocument Import(byte[] image)
		{
			GrammarDefinition grammar = new GrammarDefinition(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Grammar.xml"));
			CFDocument doc = new CFImporter(grammar).FromCF(new MemoryStream(image));
			// Parse builds Root and the nodes from the imported items, and the tests read nothing
			// before it.
			doc.Parse();
			return doc;
		}

		[Fact]
		public void ReadsACFImageIntoATreeAndExportsItAsXml()
		{
			CFDocument doc = Import(SampleImage());

			DocActivity home = (DocActivity) doc.Root.Children[0];
			Assert.Equal("Home Activity", home.TypeLabel);
			Assert.Equal("HomeAct", home.Label);
			DocNode page = home.Pages.Single();
			Assert.Equal("Page1", page.TitleLabel);
			Assert.Equal("System.print('hi');", page.Script);
			DocNode library = doc.Root.Children[1];
			Assert.Equal("lib.js", library.Label);
			Assert.Equal("var lib = 1;", library.Script);
			// GetNode looks a node up by its image offset and returns the same instance as the
			// tree.
			Assert.Same(page, doc.GetNode(0xB0));

			StringBuilder xml = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(xml))
			{
				writer.WriteStartElement("cf");
				foreach (CFItem item in doc.Items)
				{
					CFXExporter.writeItem(item, writer);
				}
				writer.WriteEndElement();
			}
			XmlDocument exported = new XmlDocument();
			exported.LoadXml(xml.ToString());
			// One element per object header, in offset order from 0x00 to 0x140.
			Assert.Equal(new[] { "cfUserRoot", "cfActivity", "cfString", "cfString", "cfArray", "cfPage", "cfString", "cfScript", "cfArray", "cfFile", "cfString" },
				exported.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
			Assert.Equal("cfref://0x00000040", exported.SelectSingleNode("/cf/cfUserRoot/cfHome").InnerText);
			Assert.Equal("NULL", exported.SelectSingleNode("/cf/cfUserRoot/cfSystem").InnerText);
			Assert.Equal("403", exported.SelectSingleNode("/cf/cfPage/ClassId").InnerText);
		}

		[Fact]
		public void BadImagesAreRefused()
		{
			byte[] image = SampleImage();
			// Gives the page a class id the grammar lacks.
			BitConverter.GetBytes((ushort) 999).CopyTo(image, 0xB0);
			Assert.Equal("Unknown object Id #999", Assert.Throws<ApplicationException>(() => Import(image)).Message);

			image = SampleImage();
			BitConverter.GetBytes(0x22u).CopyTo(image, 0x18);
			Assert.StartsWith("Invalid pointer 00000022", Assert.Throws<ApplicationException>(() => Import(image)).Message);

			image = SampleImage();
			// Sets the length of the string at 0x80 to 0x1000, past the end of the 0x300-byte
			// image.
			BitConverter.GetBytes(0x1000u).CopyTo(image, 0x84);
			Assert.StartsWith("Invalid data length", Assert.Throws<ApplicationException>(() => Import(image)).Message);
		}

		[Fact]
		public void BreakpointListAddsRemovesAndLists()
		{
			CFDocument doc = Import(SampleImage());
			DocNode home = doc.Root.Children[0], page = ((DocActivity) home).Pages[0];
			BPList breakpoints = new BPList();
			breakpoints.AddBreakPoint(page, 1);
			breakpoints.AddBreakPoint(home, 3);
			// The same page and line again; the view below lists two rows, not three.
			breakpoints.AddBreakPoint(doc.GetNode(0xB0), 1);

			using (BreakpointListView view = new BreakpointListView())
			{
				view.UpdateData(breakpoints);
				ListView list = view.Controls.OfType<ListView>().Single();
				// Each row reads type label, node label and line.
				Assert.Equal(new[] { "Page Page1 1", "Home Activity Home 3" },
					list.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));

				view.BreakPointRemoveRequested += (sender, e) =>
				{
					breakpoints.RemoveBreakPoint(e.DocNode, e.Line);
					view.UpdateData(breakpoints);
				};
				// Reading Handle creates the native list before the item is selected and the menu
				// item clicked.
				Assert.NotEqual(IntPtr.Zero, list.Handle);
				list.Items[0].Selected = true;
				list.ContextMenuStrip.Items[0].PerformClick();
				Assert.Equal("Home Activity", list.Items.Cast<ListViewItem>().Single().Text);
				// Removing a line that has no breakpoint leaves the list as it is.
				breakpoints.RemoveBreakPoint(page, 7);
				Assert.Single(breakpoints.List);
			}
		}
	}
}
