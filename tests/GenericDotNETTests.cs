/*
 * Drives Generic_DotNET.Form1 through Ui, each test on a fresh form. The tests cover opening the
 * basic stencil docked, watching drops, random fills, mouse tracking over the drawing and tidying
 * windows. Shape indexes here are 1-based, as in the object model.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using Xunit;

public class GenericDotNETTests
{
	static Window[] Windows(Ui ui, VisWinTypes type)
	{
		return ui.Vdc.Window.Windows.Cast<Window>().Where(w => w.Type == (short)type).ToArray();
	}

	static double Fill(Ui ui, int shape)
	{
		return ui.Page.Shapes[shape].get_Cells("FillForegnd").ResultIU;
	}

	[Fact]
	public void OpenBasicShapes_DocksTheStencil()
	{
		using (Ui ui = new Ui(typeof(Generic_DotNET.Form1)))
		{
			ui.Click("bt_OpenBasicShapes");
			// A second click must not dock another window, which Single checks below.
			ui.Click("bt_OpenBasicShapes");
			Assert.True(Windows(ui, VisWinTypes.visDockedStencilBuiltIn).Single().Visible);
			Assert.Equal(new[] { "Rectangle", "Square", "Ellipse", "Circle" }, ui.Vdc.Window.Application.Documents["Basic_U.vss"].Masters.Cast<Master>().Select(m => m.Name));
			Assert.Empty(ui.Modals);
		}
	}

	[Fact]
	public void WatchDrop_ShowsTheDroppedShape_OnlyOnceWatched()
	{
		using (Ui ui = new Ui(typeof(Generic_DotNET.Form1)))
		{
			ui.Click("bt_OpenBasicShapes");
			Master square = ui.Vdc.Window.Application.Documents["Basic_U.vss"].Masters["Square"];
			// Before bt_WatchDrop nothing reacts to a drop, so the label keeps its initial text.
			ui.Drop(square);
			Assert.Equal("lb_Shape", ui.Get<Label>("lb_Shape").Text);
			ui.Click("bt_WatchDrop");
			ui.Drop(square);
			// The last shape is the second drop. The first Square drop already took the name, so
			// this one is renamed to Square. plus its ID.
			Shape dropped = ui.Page.Shapes[ui.Page.Shapes.Count];
			Assert.StartsWith("Square.", dropped.Name);
			Assert.Equal(dropped.Name + ": ", ui.Get<Label>("lb_Shape").Text);
		}
	}

	[Fact]
	public void RandomColors_FillsEveryShapeFromThePalette()
	{
		using (Ui ui = new Ui(typeof(Generic_DotNET.Form1)))
		{
			// Ten clicks, each collecting every shape's fill index. All indexes must lie in 0 to
			// 14, and more than three distinct values must turn up.
			var fills = Enumerable.Range(0, 10).SelectMany(i =>
			{
				ui.Click("bt_RandomColors");
				return ui.Page.Shapes.Cast<Shape>().Select(s => s.get_Cells("FillForegnd").ResultIU).ToList();
			}).ToList();
			Assert.All(fills, f => Assert.InRange(f, 0, 14));
			Assert.True(fills.Distinct().Count() > 3);
		}
	}

	[Fact]
	public void TrackMouse_ShowsThePointer_AndMarksTheShapeUnderIt()
	{
		using (Ui ui = new Ui(typeof(Generic_DotNET.Form1)))
		{
			Label mouse = ui.Get<Label>("lb_Mouse");
			Shape first = ui.Page.Shapes[1], second = ui.Page.Shapes[2];
			double[] fills = { Fill(ui, 1), Fill(ui, 2) };
			// MoveTo calls the control's MouseMoveEvent handlers directly. With tracking off,
			// neither the label nor the fills may change.
			ui.MoveTo(second.get_Cells("PinX").ResultIU, second.get_Cells("PinY").ResultIU);
			Assert.Equal("lb_Mouse", mouse.Text);
			Assert.Equal(fills, new[] { Fill(ui, 1), Fill(ui, 2) });
			ui.Get<CheckBox>("ck_TrackMouse").Checked = true;
			ui.MoveTo(second.get_Cells("PinX").ResultIU, second.get_Cells("PinY").ResultIU);
			Assert.Equal(fills[0], Fill(ui, 1));
			// With tracking on, the shape under the pointer gets fill 2 while the other keeps its
			// fill.
			Assert.Equal(2, Fill(ui, 2));
			ui.MoveTo(first.get_Cells("PinX").ResultIU, first.get_Cells("PinY").ResultIU);
			// Moving onto the first shape marks it with 2 and sets the second back to 1.
			Assert.Equal(new[] { 2d, 1d }, new[] { Fill(ui, 1), Fill(ui, 2) });
			// A point on neither shape resets both fills to 1, and the label shows the point with
			// three decimals.
			ui.MoveTo(0.5, 0.25);
			Assert.Equal("(0.500,0.250)", mouse.Text);
			Assert.Equal(new[] { 1d, 1d }, new[] { Fill(ui, 1), Fill(ui, 2) });
		}
	}

	[Fact]
	public void TidyWindows_HidesTheAnchoredWindow_AndKeepsDrawingAndStencil()
	{
		using (Ui ui = new Ui(typeof(Generic_DotNET.Form1)))
		{
			ui.Click("bt_OpenBasicShapes");
			ui.Click("bt_TidyWindows");
			Assert.False(Windows(ui, VisWinTypes.visAnchorBarBuiltIn).Single().Visible);
			Assert.True(Windows(ui, VisWinTypes.visDockedStencilBuiltIn).Single().Visible);
			Assert.True(ui.Vdc.Window.Visible);
		}
	}
}
