using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Visio;
using Xunit;

/// <summary>
/// What both programs share: the start-up drawing.
/// </summary>
public class ProgramTests
{
	public static IEnumerable<object[]> Programs = new[] { new object[] { typeof(Generic_DotNET.Form1) }, new object[] { typeof(brabeNix.Form1) } };

	[Theory, MemberData(nameof(Programs))]
	public void Start_ShowsTheStartupDrawing(Type form)
	{
		string startDoc = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "MyStartDoc.vdx");
		using (Ui ui = new Ui(form))
		{
			Assert.NotEmpty(Ui.Texts(startDoc));
			Assert.Equal(Ui.Texts(startDoc), Ui.Texts(ui.Page));
			Assert.Empty(ui.Modals);
		}
	}
}
