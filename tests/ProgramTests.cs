/*
 * Runs each File-menu test once for each program's Form1, checking the drawing the control shows
 * and the files written. A test writes its VDX into the Ui's own folder and picks it through the
 * file dialog that Ui.Click answers. Modals tells whether a dialog or message box opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using Xunit;

/// <summary>
/// What both programs share: the start-up drawing and the File menu.
/// </summary>
public class ProgramTests
{
	public static IEnumerable<object[]> Programs = new[] { new object[] { typeof(Generic_DotNET.Form1) }, new object[] { typeof(brabeNix.Form1) } };

	/// <summary>
	/// The first page has two shapes with fills 3 and 4, and the second page has one text-only
	/// shape. The DocumentProperties element is kept only when the whole document is saved.
	/// </summary>
	const string TwoPages = @"<VisioDocument xmlns='http://schemas.microsoft.com/visio/2003/core'>
	<DocumentProperties><Creator>tester</Creator></DocumentProperties>
	<Pages>
		<Page ID='0' NameU='One'><Shapes>
			<Shape ID='1' NameU='A'><XForm><PinX>2</PinX><PinY>2</PinY><Width>1</Width><Height>1</Height></XForm><Fill><FillForegnd>3</FillForegnd></Fill><Text>a</Text></Shape>
			<Shape ID='2' NameU='B'><XForm><PinX>5</PinX><PinY>5</PinY><Width>1</Width><Height>1</Height></XForm><Fill><FillForegnd>4</FillForegnd></Fill><Text>b</Text></Shape>
		</Shapes></Page>
		<Page ID='1' NameU='Two'><Shapes><Shape ID='1'><Text>c</Text></Shape></Shapes></Page>
	</Pages>
</VisioDocument>";

	static double[] Fills(Page page)
	{
		return page.Shapes.Cast<Shape>().Select(s => s.get_Cells("FillForegnd").ResultIU).ToArray();
	}

	[Theory, MemberData(nameof(Programs))]
	public void Start_ShowsTheStartupDrawing(Type form)
	{
		string startDoc = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "MyStartDoc.vdx");
		using (Ui ui = new Ui(form))
		{
			// The start-up drawing must have shapes, or the comparison below would also pass on an
			// empty page.
			Assert.NotEmpty(Ui.Texts(startDoc));
			Assert.Equal(Ui.Texts(startDoc), Ui.Texts(ui.Page));
			Assert.Empty(ui.Modals);
		}
	}

	[Theory, MemberData(nameof(Programs))]
	public void OpenSaveAndSaveAs_KeepTheDrawing(Type form)
	{
		using (Ui ui = new Ui(form))
		{
			string path = ui.Write("two.vdx", TwoPages), copy = Path.Combine(ui.Folder, "copy.vdx");
			ui.Click("mi_Open", path);
			Assert.Equal(new[] { "a", "b" }, Ui.Texts(ui.Page));
			// Changed through the object model rather than the UI, so only a save can carry the
			// new fill into the files checked below.
			ui.Page.Shapes[2].get_Cells("FillForegnd").ResultIU = 6;
			ui.Modals.Clear();
			ui.Click("mi_Save");
			// Saving an opened drawing writes back to its path without any dialog.
			Assert.Empty(ui.Modals);
			ui.Click("mi_SaveAs", copy);
			// New replaces the drawing, so each open below has to load the saved file again.
			ui.Click("mi_New");
			foreach (string saved in new[] { path, copy })
			{
				ui.Click("mi_Open", saved);
				Assert.Equal(2, ui.Vdc.Document.Pages.Count);
				Assert.Equal(new[] { "a", "b" }, Ui.Texts(ui.Page));
				Assert.Equal(new[] { 3d, 6d }, Fills(ui.Page));
				Assert.Equal(new[] { "c" }, Ui.Texts(ui.Vdc.Document.Pages[2]));
				Assert.Contains("<Creator>tester</Creator>", File.ReadAllText(saved));
			}
		}
	}

	[Theory, MemberData(nameof(Programs))]
	public void OpenOfNoDrawing_ShowsTheError_AndSaveAsksForAName(Type form)
	{
		using (Ui ui = new Ui(form))
		{
			ui.Click("mi_Open", ui.Write("two.vdx", TwoPages));
			ui.Modals.Clear();
			ui.Click("mi_Open", ui.Write("notes.vdx", "no drawing here"));
			// Modals[0] is the open dialog. The second entry is the message box, whose text names
			// the failing handler.
			Assert.Contains("mi_Open_Click", ui.Modals[1]);
			ui.Modals.Clear();
			ui.Click("mi_Save");
			// After the failed open, Save asks for a name instead of writing to two.vdx.
			Assert.StartsWith("DialogForm Save", ui.Modals.Single());
		}
	}

	[Theory, MemberData(nameof(Programs))]
	public void ClearDoc_LeavesOneEmptyPage_AndSaveAsksForAName(Type form)
	{
		using (Ui ui = new Ui(form))
		{
			string path = ui.Write("two.vdx", TwoPages);
			ui.Click("mi_Open", path);
			ui.Click("mi_Clear");
			Assert.Equal(1, ui.Vdc.Document.Pages.Count);
			Assert.Equal(0, ui.Page.Shapes.Count);
			ui.Modals.Clear();
			ui.Click("mi_Save");
			Assert.StartsWith("DialogForm Save", ui.Modals.Single());
			// Clearing leaves the file on disk exactly as it was written.
			Assert.Equal(TwoPages, File.ReadAllText(path));
		}
	}

	[Theory, MemberData(nameof(Programs))]
	public void New_ReloadsTheStartupDrawing_AndQuitCloses(Type form)
	{
		using (Ui ui = new Ui(form))
		{
			string[] start = Ui.Texts(ui.Page);
			ui.Click("mi_Open", ui.Write("two.vdx", TwoPages));
			ui.Click("mi_New");
			Assert.Equal(start, Ui.Texts(ui.Page));
			ui.Modals.Clear();
			ui.Click("mi_Save");
			Assert.StartsWith("DialogForm Save", ui.Modals.Single());
			// Quit must close the form, which leaves it disposed.
			ui.Click("mi_Quit");
			Assert.True(ui.Form.IsDisposed);
		}
	}
}
