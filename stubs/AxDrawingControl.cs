// Stand-in for the drawing host's ActiveX control (AxMicrosoft.Office.Interop.VisOcx). The host
// can't be had here; this plain control shows the first page of its VDX document, its docked
// stencils and anchored windows, raises the mouse-move event and takes dropped masters and shapes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Interop.Visio;

namespace AxMicrosoft.Office.Interop.VisOcx
{
	public delegate void EVisOcx_MouseMoveEventHandler(object sender, EVisOcx_MouseMoveEvent e);

	/// <summary>
	/// Carries only the pointer's x and y here; the real control's interop event class also carries
	/// the button and key state.
	/// </summary>
	public class EVisOcx_MouseMoveEvent
	{
		public double x;
		public double y;

		public EVisOcx_MouseMoveEvent(double x, double y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public class AxDrawingControl : Control, ISupportInitialize
	{
		const string ShapesFormat = "VISIO XML Shapes";
		const int StripWidth = 120;
		const int RowHeight = 18;

		// the standard colour indexes of FillForegnd
		static readonly Color[] Palette = {
			Color.Black, Color.White, Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Magenta, Color.Cyan,
			Color.Maroon, Color.Green, Color.Navy, Color.Olive, Color.Purple, Color.Teal, Color.Silver, Color.Gray };

		readonly Microsoft.Office.Interop.Visio.Application app;
		string src = "";
		Master pressed;

		public AxDrawingControl()
		{
			app = new Microsoft.Office.Interop.Visio.Application(Invalidate);
			Show(Microsoft.Office.Interop.Visio.Document.Blank(app));
			AllowDrop = true;
			DoubleBuffered = true;
		}

		public event EVisOcx_MouseMoveEventHandler MouseMoveEvent;

		public Control ContainingControl { get; set; }

		/// <summary>
		/// Only stored here and never applied, unlike AxHost, whose OcxState restores the control's
		/// saved properties.
		/// </summary>
		public AxHost.State OcxState { get; set; }

		public Microsoft.Office.Interop.Visio.Document Document { get { return app.Document; } }

		public Microsoft.Office.Interop.Visio.Window Window { get { return app.Drawing; } }

		/// <summary>
		/// Setting a path loads that file as the document; "" only clears the property.
		/// </summary>
		public string Src
		{
			get { return src; }
			set
			{
				if (value != "")
					Show(Microsoft.Office.Interop.Visio.Document.Load(value, app));
				src = value;
			}
		}

		void ISupportInitialize.BeginInit() { }

		void ISupportInitialize.EndInit() { }

		void Show(Microsoft.Office.Interop.Visio.Document doc)
		{
			app.Document = doc;
			doc.Xml.Changed += (s, e) => Invalidate();
			Invalidate();
		}

		// The page fitted into the control right of the stencil strip, and its pixels per inch.
		RectangleF PageRect(Page page, out float scale)
		{
			float left = Docked().Any() ? StripWidth : 0;
			float w = (float)page.Width, h = (float)page.Height;
			scale = Math.Max(0.01f, Math.Min((ClientSize.Width - left - 20) / w, (ClientSize.Height - 20) / h));
			return new RectangleF(left + (ClientSize.Width - left - w * scale) / 2, (ClientSize.Height - h * scale) / 2, w * scale, h * scale);
		}

		IEnumerable<Microsoft.Office.Interop.Visio.Window> Docked()
		{
			return app.Drawing.Children.Where(w => w.Visible && w.Type == (short)VisWinTypes.visDockedStencilBuiltIn);
		}

		// The strip's rows: each docked stencil's caption, then its masters.
		IEnumerable<KeyValuePair<Rectangle, object>> StripRows()
		{
			int top = 0;
			foreach (Microsoft.Office.Interop.Visio.Window w in Docked())
			{
				yield return new KeyValuePair<Rectangle, object>(new Rectangle(0, top, StripWidth, RowHeight), w.Caption);
				foreach (Master m in w.Document.Masters)
					yield return new KeyValuePair<Rectangle, object>(new Rectangle(0, top += RowHeight, StripWidth, RowHeight), m);
				top += RowHeight;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(Color.DarkGray);
			StringFormat centred = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
			Page page = app.ActivePage;
			if (page != null)
			{
				float scale;
				RectangleF pr = PageRect(page, out scale);
				g.FillRectangle(Brushes.White, pr);
				g.DrawRectangle(Pens.Black, pr.X, pr.Y, pr.Width, pr.Height);
				// Every shape is drawn as its bounding box with a fill and its text, whatever its
				// geometry; the real control renders each shape as drawn.
				foreach (Shape s in page.Shapes)
				{
					float w = (float)s.Num("Width") * scale, h = (float)s.Num("Height") * scale;
					RectangleF r = new RectangleF(pr.X + (float)s.Num("PinX") * scale - w / 2, pr.Bottom - (float)s.Num("PinY") * scale - h / 2, w, h);
					using (Brush fill = new SolidBrush(FillColor(s)))
						g.FillRectangle(fill, r);
					g.DrawRectangle(Pens.Black, r.X, r.Y, r.Width, r.Height);
					g.DrawString(s.Text, Font, Brushes.Black, r, centred);
				}
			}
			foreach (KeyValuePair<Rectangle, object> row in StripRows())
			{
				g.FillRectangle(row.Value is Master ? Brushes.WhiteSmoke : Brushes.LightSteelBlue, row.Key);
				g.DrawString(row.Value is Master ? ((Master)row.Value).Name : (string)row.Value, Font, Brushes.Black, row.Key);
			}
			int top = 0;
			foreach (Microsoft.Office.Interop.Visio.Window w in app.Drawing.Children.Where(w => w.Visible && w.Type == (short)VisWinTypes.visAnchorBarBuiltIn))
			{
				Rectangle box = new Rectangle(ClientSize.Width - 110, top += 4, 100, 70);
				g.FillRectangle(Brushes.White, box);
				g.FillRectangle(Brushes.LightSteelBlue, box.X, box.Y, box.Width, RowHeight);
				g.DrawRectangle(Pens.Black, box);
				g.DrawString(w.Caption, Font, Brushes.Black, box.X + 2, box.Y + 2);
				top += box.Height;
			}
		}

		static Color FillColor(Shape s)
		{
			Cell fill = s.get_Cells("FillForegnd");
			if (fill.Element != null && fill.Element.Value.StartsWith("#"))
				return ColorTranslator.FromHtml(fill.Element.Value);
			int index = (int)(fill.Read() ?? 1);
			return index >= 0 && index < Palette.Length ? Palette[index] : Color.White;
		}

		// Page coordinates (inches, y upwards) of a point on the control, or null off the page.
		PointF? ToPage(Point p)
		{
			Page page = app.ActivePage;
			if (page == null)
				return null;
			float scale;
			RectangleF pr = PageRect(page, out scale);
			if (!pr.Contains(p))
				return null;
			return new PointF((p.X - pr.X) / scale, (pr.Bottom - p.Y) / scale);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			pressed = StripRows().Where(r => r.Key.Contains(e.Location)).Select(r => r.Value as Master).FirstOrDefault();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			pressed = null;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (pressed != null && e.Button == MouseButtons.Left)
			{
				// dragging a master from the docked stencil, as a user drops a shape
				Master m = pressed;
				pressed = null;
				DoDragDrop(new DataObject(m), DragDropEffects.Copy);
				return;
			}
			PointF? p = ToPage(e.Location);
			if (p != null && MouseMoveEvent != null)
				MouseMoveEvent(this, new EVisOcx_MouseMoveEvent(p.Value.X, p.Value.Y));
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			bool ours = e.Data.GetDataPresent(typeof(Master)) || e.Data.GetDataPresent(ShapesFormat);
			e.Effect = ours && ToPage(PointToClient(new Point(e.X, e.Y))) != null ? DragDropEffects.Copy : DragDropEffects.None;
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			OnDragOver(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			PointF? p = ToPage(PointToClient(new Point(e.X, e.Y)));
			Master master = e.Data.GetData(typeof(Master)) as Master;
			MemoryStream stream = e.Data.GetData(ShapesFormat) as MemoryStream;
			if (p == null)
				return;
			if (master != null)
				app.ActivePage.Drop(Vdx.Children(master.El, "Shapes", "Shape"), master.Name, p.Value.X, p.Value.Y);
			else if (stream != null)
			{
				// the whole stream, wherever an earlier drag left its position
				XDocument xml = XDocument.Load(new MemoryStream(stream.ToArray()));
				Page from = new Microsoft.Office.Interop.Visio.Document(xml, ShapesFormat, app).Pages[1];
				app.ActivePage.Drop(Vdx.Children(from.El, "Shapes", "Shape"), null, p.Value.X, p.Value.Y);
			}
		}
	}
}
