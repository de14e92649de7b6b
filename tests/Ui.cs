using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using AxMicrosoft.Office.Interop.VisOcx;
using Microsoft.Office.Interop.Visio;

/// <summary>
/// Drives a program's Form1 as a user would: its controls by their field names, its modal windows
/// answered by a timer, and drags by the X pointer.
/// </summary>
public class Ui : IDisposable
{
	public readonly Form Form;
	/// <summary>
	/// Each modal window that opened: its type name and, for a message box, its text.
	/// </summary>
	public readonly List<string> Modals = new List<string>();

	/// <summary>
	/// A new empty folder for this test's files.
	/// </summary>
	public readonly string Folder = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

	public Ui(Type form)
	{
		Form = (Form)Activator.CreateInstance(form);
		Form.StartPosition = FormStartPosition.Manual;
		Form.Location = new System.Drawing.Point(0, 0);
		Form.Show();
		Pump(200);
	}

	public string Write(string name, string text)
	{
		System.IO.File.WriteAllText(System.IO.Path.Combine(Folder, name), text);
		return System.IO.Path.Combine(Folder, name);
	}

	public T Get<T>(string name)
	{
		return (T)Form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
	}

	public AxDrawingControl Vdc { get { return Get<AxDrawingControl>("VDC1"); } }

	public Page Page { get { return (Page)Vdc.Window.Page; } }

	public static string[] Texts(Page page)
	{
		return page.Shapes.Cast<Shape>().Select(s => s.Text).ToArray();
	}

	public static string[] Texts(string vdx)
	{
		XNamespace ns = "http://schemas.microsoft.com/visio/2003/core";
		return XDocument.Load(vdx).Descendants(ns + "Page").First().Descendants(ns + "Shape").Select(s => (string)s.Element(ns + "Text") ?? "").ToArray();
	}

	/// <summary>
	/// Clicks a menu item or button; a file dialog that opens is given the path (null: Cancel),
	/// a message box is closed.
	/// </summary>
	public void Click(string name, string path = null)
	{
		// the dialogs list only the file's own folder, so that they are ready when answered
		foreach (string dialog in new[] { "openFileDialog1", "saveFileDialog1" })
			Get<FileDialog>(dialog).InitialDirectory = path == null ? Folder : System.IO.Path.GetDirectoryName(path);
		Timer timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) =>
		{
			foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
			{
				Control[] all = f.Controls.Cast<Control>().ToArray();
				Modals.Add(f.GetType().Name + " " + f.Text + " " + string.Join(" ", f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(fi => fi.GetValue(f) as string)));
				Label fileName = all.OfType<Label>().FirstOrDefault(c => c.Text == "File name:");
				if (fileName != null && path != null)
					all.OfType<ComboBox>().OrderBy(c => Math.Abs(c.Top - fileName.Top)).First().Text = path;
				string[] answers = path != null ? new[] { "Open", "Save", "OK" } : new[] { "Cancel", "OK" };
				all.OfType<Button>().First(b => answers.Contains(b.Text)).PerformClick();
			}
		};
		timer.Start();
		object control = Form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		if (control is MenuItem)
			((MenuItem)control).PerformClick();
		else
			((Button)control).PerformClick();
		timer.Stop();
		Pump(50);
	}

	/// <summary>
	/// Moves the pointer over the drawing to page coordinates, as the control reports it.
	/// </summary>
	public void MoveTo(double x, double y)
	{
		Delegate moved = (Delegate)typeof(AxDrawingControl).GetField("MouseMoveEvent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Vdc);
		if (moved != null)
			moved.DynamicInvoke(Vdc, new EVisOcx_MouseMoveEvent(x, y));
	}

	/// <summary>
	/// Drops data on the middle of the drawing control, as the end of a drag does.
	/// </summary>
	public void Drop(object data)
	{
		System.Drawing.Point at = Vdc.PointToScreen(new System.Drawing.Point(Vdc.Width / 2, Vdc.Height / 2));
		typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Vdc, new object[] { new DragEventArgs(new DataObject(data), 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.Copy) });
	}

	/// <summary>
	/// Presses the left button at one point of the screen, moves in steps to another and lets go.
	/// </summary>
	public void Drag(System.Drawing.Point from, System.Drawing.Point to)
	{
		List<string> args = new List<string> { "mousemove", from.X + " " + from.Y, "mousedown 1" };
		for (int i = 1; i <= 10; i++)
			args.Add("sleep 0.05 mousemove " + (from.X + (to.X - from.X) * i / 10) + " " + (from.Y + (to.Y - from.Y) * i / 10));
		args.Add("sleep 0.2 mouseup 1");
		Process xdo = Process.Start(new ProcessStartInfo("xdotool", string.Join(" ", args)) { UseShellExecute = false });
		Stopwatch clock = Stopwatch.StartNew();
		while (!xdo.HasExited && clock.ElapsedMilliseconds < 10000)
			Pump(10);
		Pump(300);
	}

	public static void Pump(int ms)
	{
		Stopwatch clock = Stopwatch.StartNew();
		do
		{
			System.Windows.Forms.Application.DoEvents();
			System.Threading.Thread.Sleep(5);
		} while (clock.ElapsedMilliseconds < ms);
	}

	public void Dispose()
	{
		Form.Dispose();
		System.IO.Directory.Delete(Folder, true);
	}
}
