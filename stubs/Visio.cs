// Stand-in for the drawing host's object model (Microsoft.Office.Interop.Visio). The host is a whole
// drawing program that can't be had here, so this plain replacement keeps each document as VDX XML:
// pages, shapes and masters wrap their elements, every change edits the XML and SaveAs writes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Visio
{
	public enum VisWinTypes { visDrawing = 1, visStencil = 2, visAnchorBarBuiltIn = 6, visDockedStencilBuiltIn = 7 }
	public enum VisOpenSaveArgs { visOpenRO = 2, visOpenDocked = 4 }
	public enum VisSpatialRelationCodes { visSpatialOverlap = 1 }
	public enum VisSpatialRelationFlags { visSpatialFrontToBack = 1 }

	public delegate void EPage_ShapeAddedEventHandler(Shape Shape);

	internal static class Vdx
	{
		internal static readonly XNamespace Ns = "http://schemas.microsoft.com/visio/2003/core";

		// One wrapper for each element, kept on it, so the same shape is always the same object.
		internal static T Wrap<T>(XElement el, Func<XElement, T> make) where T : class
		{
			T w = el.Annotation<T>();
			if (w == null)
			{
				w = make(el);
				el.AddAnnotation(w);
			}
			return w;
		}

		internal static IEnumerable<XElement> Children(XElement el, string list, string item)
		{
			XElement l = el == null ? null : el.Element(Ns + list);
			return l == null ? Enumerable.Empty<XElement>() : l.Elements(Ns + item);
		}

		internal static string Name(XElement el)
		{
			return (string)el.Attribute("Name") ?? (string)el.Attribute("NameU");
		}
	}

	/// <summary>
	/// A 1-based list, as the host's collections are.
	/// </summary>
	public class Items<T> : IEnumerable
	{
		internal readonly List<T> List;

		internal Items(IEnumerable<T> items)
		{
			List = items.ToList();
		}

		public int Count { get { return List.Count; } }

		public T this[int index] { get { return List[index - 1]; } }

		public IEnumerator GetEnumerator()
		{
			return List.GetEnumerator();
		}
	}

	public class Application
	{
		internal readonly Action Repaint;
		internal readonly Window Drawing;
		internal readonly List<Document> Opened = new List<Document>();
		internal Document Document;

		internal Application(Action repaint)
		{
			Repaint = repaint;
			Drawing = new Window(this, VisWinTypes.visDrawing, "Drawing", null);
			Drawing.Children.Add(new Window(this, VisWinTypes.visAnchorBarBuiltIn, "Pan & Zoom", null));
		}

		public Page ActivePage { get { return (Page)Drawing.Page; } }

		public Documents Documents { get { return new Documents(this); } }

		public Windows Windows { get { return new Windows(new[] { Drawing }); } }
	}

	public class Documents : Items<Document>
	{
		readonly Application app;

		internal Documents(Application app) : base(new[] { app.Document }.Concat(app.Opened))
		{
			this.app = app;
		}

		public Document this[string name]
		{
			get
			{
				Document doc = List.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
				if (doc == null)
					throw new ArgumentException("No open document is named " + name);
				return doc;
			}
		}

		public Document OpenEx(string name, short flags)
		{
			Document doc = List.FirstOrDefault(d => string.Equals(d.Name, Path.GetFileName(name), StringComparison.OrdinalIgnoreCase));
			if (doc == null)
			{
				// a bare name is the host's own content, which lies beside this assembly
				string path = Path.GetDirectoryName(name) == "" ? Path.Combine(Path.GetDirectoryName(typeof(Document).Assembly.Location), name) : name;
				doc = Document.Load(path, app);
				app.Opened.Add(doc);
				if ((flags & (short)VisOpenSaveArgs.visOpenDocked) != 0)
					app.Drawing.Children.Add(new Window(app, VisWinTypes.visDockedStencilBuiltIn, doc.Name, doc));
				app.Repaint();
			}
			return doc;
		}
	}

	public class Document
	{
		internal readonly XDocument Xml;
		internal string Name;

		internal Document(XDocument xml, string path, Application app)
		{
			if (xml.Root == null || xml.Root.Name != Vdx.Ns + "VisioDocument")
				throw new InvalidDataException(path + " is not a VDX document.");
			Xml = xml;
			Name = System.IO.Path.GetFileName(path);
			Application = app;
		}

		internal static Document Load(string path, Application app)
		{
			return new Document(XDocument.Load(path), path, app);
		}

		internal static Document Blank(Application app)
		{
			return new Document(new XDocument(new XElement(Vdx.Ns + "VisioDocument", new XElement(Vdx.Ns + "Pages",
				new XElement(Vdx.Ns + "Page", new XAttribute("ID", 0), new XAttribute("NameU", "Page-1"))))), "Drawing1.vdx", app);
		}

		public Application Application { get; private set; }

		public Pages Pages { get { return new Pages(Vdx.Children(Xml.Root, "Pages", "Page").Select(Page.Of)); } }

		public Masters Masters { get { return new Masters(Vdx.Children(Xml.Root, "Masters", "Master").Select(Master.Of)); } }

		public void SaveAs(string path)
		{
			Xml.Save(path);
			Name = System.IO.Path.GetFileName(path);
		}
	}

	public class Pages : Items<Page>
	{
		internal Pages(IEnumerable<Page> pages) : base(pages) { }
	}

	public class Page
	{
		internal readonly XElement El;

		Page(XElement el)
		{
			El = el;
		}

		internal static Page Of(XElement el)
		{
			return Vdx.Wrap(el, e => new Page(e));
		}

		public event EPage_ShapeAddedEventHandler ShapeAdded;

		public Shapes Shapes { get { return new Shapes(Vdx.Children(El, "Shapes", "Shape").Select(Shape.Of)); } }

		internal double Width { get { return new Cell(El.Element(Vdx.Ns + "PageSheet"), "PageProps", "PageWidth").Read() ?? 8.5; } }

		internal double Height { get { return new Cell(El.Element(Vdx.Ns + "PageSheet"), "PageProps", "PageHeight").Read() ?? 11; } }

		/// <summary>
		/// The flags argument is ignored in this stub; in Visio it says whether the remaining pages
		/// are renumbered.
		/// </summary>
		public void Delete(short flags)
		{
			El.Remove();
		}

		/// <summary>
		/// Relation and flags are ignored in this stub. It returns every shape whose box, widened
		/// by the tolerance, holds the point, in reverse document order, while Visio applies the
		/// given relation and ordering flags.
		/// </summary>
		public Selection get_SpatialSearch(double x, double y, short relation, double tolerance, short flags)
		{
			return new Selection(Shapes.List.Where(s => s.Holds(x, y, tolerance)).Reverse());
		}

		/// <summary>
		/// Copies shapes onto this page centred at (x, y), each with a new ID, as a drop does.
		/// </summary>
		internal void Drop(IEnumerable<XElement> shapes, string name, double x, double y)
		{
			XElement list = El.Element(Vdx.Ns + "Shapes");
			if (list == null)
			{
				list = new XElement(Vdx.Ns + "Shapes");
				XElement sheet = El.Element(Vdx.Ns + "PageSheet");
				if (sheet != null) sheet.AddAfterSelf(list); else El.AddFirst(list);
			}
			foreach (XElement from in shapes.ToList())
			{
				XElement el = new XElement(from);
				int id = El.Descendants(Vdx.Ns + "Shape").Select(s => (int?)s.Attribute("ID") ?? 0).DefaultIfEmpty(0).Max() + 1;
				el.SetAttributeValue("ID", id);
				string newName = name ?? Vdx.Name(from);
				if (newName != null)
				{
					if (Shapes.List.Any(s => s.Name == newName))
						newName += "." + id;
					el.SetAttributeValue("Name", newName);
					el.SetAttributeValue("NameU", newName);
				}
				new Cell(el, "XForm", "PinX").ResultIU = x;
				new Cell(el, "XForm", "PinY").ResultIU = y;
				list.Add(el);
				if (ShapeAdded != null)
					ShapeAdded(Shape.Of(el));
			}
		}
	}

	public class Shapes : Items<Shape>
	{
		internal Shapes(IEnumerable<Shape> shapes) : base(shapes) { }
	}

	public class Selection : Items<Shape>
	{
		internal Selection(IEnumerable<Shape> shapes) : base(shapes) { }
	}

	public class Shape
	{
		internal readonly XElement El;

		Shape(XElement el)
		{
			El = el;
		}

		internal static Shape Of(XElement el)
		{
			return Vdx.Wrap(el, e => new Shape(e));
		}

		public string Name { get { return Vdx.Name(El) ?? "Sheet." + (string)El.Attribute("ID"); } }

		public string Text
		{
			get
			{
				XElement text = El.Element(Vdx.Ns + "Text");
				return text == null ? "" : text.Value;
			}
		}

		/// <summary>
		/// Any name not starting with Fill is looked up in XForm, and a missing cell reads as 0;
		/// Visio raises an error for a cell name it does not know.
		/// </summary>
		public Cell get_Cells(string name)
		{
			return new Cell(El, name.StartsWith("Fill") ? "Fill" : "XForm", name);
		}

		public void Delete()
		{
			El.Remove();
		}

		internal double Num(string name)
		{
			return get_Cells(name).ResultIU;
		}

		internal bool Holds(double x, double y, double tolerance)
		{
			return Math.Abs(x - Num("PinX")) <= Num("Width") / 2 + tolerance && Math.Abs(y - Num("PinY")) <= Num("Height") / 2 + tolerance;
		}
	}

	/// <summary>
	/// One cell of a shape sheet: the element of that name in its section.
	/// </summary>
	public class Cell
	{
		readonly XElement sheet;
		readonly string section;
		readonly string name;

		internal Cell(XElement sheet, string section, string name)
		{
			this.sheet = sheet;
			this.section = section;
			this.name = name;
		}

		internal XElement Element
		{
			get
			{
				XElement sect = sheet == null ? null : sheet.Element(Vdx.Ns + section);
				return sect == null ? null : sect.Element(Vdx.Ns + name);
			}
		}

		internal double? Read()
		{
			double value;
			XElement cell = Element;
			if (cell != null && double.TryParse(cell.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				return value;
			return null;
		}

		/// <summary>
		/// Only a plain number in the element is read, and setting writes the number as text. Visio
		/// evaluates the cell's formula and converts units, whereas a formula or unit here reads as
		/// 0.
		/// </summary>
		public double ResultIU
		{
			get { return Read() ?? 0; }
			set
			{
				XElement sect = sheet.Element(Vdx.Ns + section);
				if (sect == null)
					sheet.Add(sect = new XElement(Vdx.Ns + section));
				XElement cell = sect.Element(Vdx.Ns + name);
				if (cell == null)
					sect.Add(cell = new XElement(Vdx.Ns + name));
				cell.Value = value.ToString(CultureInfo.InvariantCulture);
			}
		}
	}

	public class Masters : Items<Master>
	{
		internal Masters(IEnumerable<Master> masters) : base(masters) { }

		public Master this[string name]
		{
			get
			{
				Master master = List.FirstOrDefault(m => m.Name == name);
				if (master == null)
					throw new ArgumentException("No master is named " + name);
				return master;
			}
		}
	}

	public class Master
	{
		internal readonly XElement El;

		Master(XElement el)
		{
			El = el;
		}

		internal static Master Of(XElement el)
		{
			return Vdx.Wrap(el, e => new Master(e));
		}

		public string Name { get { return Vdx.Name(El); } }
	}

	public class Windows : Items<Window>
	{
		internal Windows(IEnumerable<Window> windows) : base(windows) { }
	}

	public class Window
	{
		internal readonly List<Window> Children = new List<Window>();
		internal readonly string Caption;
		internal readonly Document Document;
		bool visible = true;

		internal Window(Application app, VisWinTypes type, string caption, Document doc)
		{
			Application = app;
			Type = (short)type;
			Caption = caption;
			Document = doc;
		}

		public Application Application { get; private set; }

		public short Type { get; private set; }

		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				Application.Repaint();
			}
		}

		public Windows Windows { get { return new Windows(Children); } }

		/// <summary>
		/// The drawing window shows the first page of the control's document.
		/// </summary>
		public object Page
		{
			get
			{
				Pages pages = Application.Document.Pages;
				// Visio's window shows whichever page is active, not always the first.
				return Type == (short)VisWinTypes.visDrawing && pages.Count > 0 ? pages[1] : null;
			}
		}
	}
}
