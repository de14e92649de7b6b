/*
 * Drives brabeNix.Form1 through Ui as a user would. Buttons fill listBox1 and hide windows, and
 * real pointer drags carry list items onto the drawing control. The tests then check the list, the
 * page's shapes and the window states, each test on a fresh form.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using Xunit;

public class BrabeNixTests
{
	static readonly string[] Masters = { "Circle", "Ellipse", "Rectangle", "Square" };

	static string[] Items(Ui ui)
	{
		return ui.Get<ListBox>("listBox1").Items.Cast<string>().ToArray();
	}

	// Drags from a point of the list to the middle of the drawing, slightly downwards as a hand does.
	static void DragToDrawing(Ui ui, Point inList)
	{
		ListBox list = ui.Get<ListBox>("listBox1");
		ui.Drag(list.PointToScreen(inList), ui.Vdc.PointToScreen(new Point(ui.Vdc.Width / 2, inList.Y + 20)));
	}

	static Point Item(Ui ui, string name)
	{
		ListBox list = ui.Get<ListBox>("listBox1");
		Rectangle r = list.GetItemRectangle(list.Items.IndexOf(name));
		// Twenty pixels in from the left and half-way down the item's row, so that the press lands
		// on that item.
		return new Point(r.X + 20, r.Y + r.Height / 2);
	}

	[Fact]
	public void PopulateList_ListsTheMastersSorted_AndDocksTheStencil()
	{
		using (Ui ui = new Ui(typeof(brabeNix.Form1)))
		{
			ui.Click("bt_PopulateList");
			// Clicked twice so that the asserts below prove a second click neither repeats list
			// entries nor docks a second stencil.
			ui.Click("bt_PopulateList");
			Assert.Equal(Masters, Items(ui));
			Assert.Single(ui.Vdc.Window.Windows.Cast<Window>(), w => w.Type == (short)VisWinTypes.visDockedStencilBuiltIn);
			Assert.Empty(ui.Modals);
		}
	}

	[Fact]
	public void AddVDXShapes_AddsBothSamples_AfterTheMasters()
	{
		using (Ui ui = new Ui(typeof(brabeNix.Form1)))
		{
			ui.Click("bt_PopulateList");
			ui.Click("bt_AddVDXShapesToList");
			Assert.Equal(Masters.Concat(new[] { "zzz Another Sample VDX Shape", "zzz Minimal Sample VDX Shape" }), Items(ui));
			Assert.Empty(ui.Modals);
		}
	}

	[Fact]
	public void DragFromTheList_AddsMastersAndSamples()
	{
		using (Ui ui = new Ui(typeof(brabeNix.Form1)))
		{
			ui.Click("bt_PopulateList");
			ui.Click("bt_AddVDXShapesToList");
			foreach (string item in new[] { "Square", "zzz Another Sample VDX Shape", "zzz Another Sample VDX Shape", "zzz Minimal Sample VDX Shape" })
				DragToDrawing(ui, Item(ui, item));
			// Skips the two shapes the start-up drawing already has. Each drop gets the next ID
			// after the highest one on the page.
			Shape[] added = ui.Page.Shapes.Cast<Shape>().Skip(2).ToArray();
			// The second copy of the same sample clashes by name and gets its ID, 5, appended. The
			// minimal sample has no name, so it reads as Sheet.6.
			Assert.Equal(new[] { "Square", "Another Sample", "Another Sample.5", "Sheet.6" }, added.Select(s => s.Name));
			Assert.Equal(new[] { "", "Another", "Another", "" }, added.Select(s => s.Text));
			// Every drag ends at the control's horizontal middle, so all four shapes share one
			// PinX.
			Assert.Single(added.Select(s => s.get_Cells("PinX").ResultIU).Distinct());
			Assert.Empty(ui.Modals);
		}
	}

	[Fact]
	public void DragFromBelowTheLastItem_DragsNothing()
	{
		using (Ui ui = new Ui(typeof(brabeNix.Form1)))
		{
			ui.Click("bt_PopulateList");
			Rectangle last = ui.Get<ListBox>("listBox1").GetItemRectangle(Masters.Length - 1);
			// Thirty pixels below the last item's row no item is hit, so the page keeps only its
			// two start-up shapes.
			DragToDrawing(ui, new Point(last.X + 20, last.Bottom + 30));
			Assert.Equal(2, ui.Page.Shapes.Count);
			Assert.Empty(ui.Modals);
		}
	}

	[Fact]
	public void TidyWindows_HidesTheAnchoredWindow_AndKeepsDrawingAndStencil()
	{
		using (Ui ui = new Ui(typeof(brabeNix.Form1)))
		{
			ui.Click("bt_PopulateList");
			ui.Click("bt_TidyWindows");
			Window[] children = ui.Vdc.Window.Windows.Cast<Window>().ToArray();
			// The anchored window is hidden, and the stencil docked by PopulateList is still
			// shown.
			Assert.Equal(new[] { false, true }, children.Select(w => w.Visible));
			Assert.Equal((short)VisWinTypes.visDockedStencilBuiltIn, children[1].Type);
			Assert.True(ui.Vdc.Window.Visible);
		}
	}
}
