/*
 * Hosts a Visio drawing control in a form, with a list of shapes beside it that can be dragged
 * onto the drawing. On load the form opens a startup drawing from the executable's folder. The
 * File menu reloads, clears, opens and saves the control's document, and LastOpenedDoc decides
 * whether Save needs to ask for a file name. One button fills the list with the master shapes of a
 * docked read-only stencil, and another adds two entries whose shape XML is read from text files.
 * The mouse handlers turn a sideways press-and-move on the list into a copy drag carrying either a
 * master or that XML, and a further button hides Visio windows except those of a few kept types.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace brabeNix
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pa_Top;
		private System.Windows.Forms.Panel pa_Main;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button bt_TidyWindows;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mh_File;
		private System.Windows.Forms.MenuItem mi_New;
		private System.Windows.Forms.MenuItem mi_Open;
		private System.Windows.Forms.MenuItem mi_Save;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mi_Quit;
		private System.Windows.Forms.MenuItem mi_Clear;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.MenuItem mi_SaveAs;
		private System.Windows.Forms.Panel pa_LowerLeft;
		private System.Windows.Forms.Panel pa_LowerRight;
		private AxMicrosoft.Office.Interop.VisOcx.AxDrawingControl VDC1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button bt_PopulateList;
		private System.Windows.Forms.Button bt_AddVDXShapesToList;

		/// <summary>
		/// File name of the drawing loaded at start and by File New; it is looked up in the folder
		/// of the executable.
		/// </summary>
		const string StartDocName = "MyStartDoc.vdx";



		/// <summary>
		/// Text files in the executable's folder; the whole contents of each become the drag data
		/// for one of the two sample list entries.
		/// </summary>
		const string MinimalSampleVDXShape_FileName      = "MinimalSampleVDXShape.txt";
		const string AnotherSampleVDXShape_FileName      = "AnotherSampleVDXShape.txt";


		/// <summary>
		/// List entries for the two samples; the drag handler compares the chosen entry against
		/// these exact strings to decide whether to drag XML or a stencil master.
		/// </summary>
		const string MinimalSampleVDXShape_ListName      = "zzz Minimal Sample VDX Shape";
		const string AnotherSampleVDXShape_ListName      = "zzz Another Sample VDX Shape";

		/// <summary>
		/// Clipboard format name under which the sample XML streams are placed in the drag data.
		/// </summary>
		const string cfVisioVDXShape                     = "VISIO XML Shapes";

		// further window types that stay visible when tidying windows
		const Microsoft.Office.Interop.Visio.VisWinTypes KeepWinType_8   = (Microsoft.Office.Interop.Visio.VisWinTypes) 8;
		const Microsoft.Office.Interop.Visio.VisWinTypes KeepWinType_128 = (Microsoft.Office.Interop.Visio.VisWinTypes) 128;

		/// <summary>
		/// Folder of the executable, set on load; every file this form reads by name is resolved
		/// against it.
		/// </summary>
		private string HomeDir;
		/// <summary>
		/// Path that Save writes to; empty means Save falls through to Save As. It is set only
		/// after a load or save succeeds, and New, Clear and reloads reset it.
		/// </summary>
		private string LastOpenedDoc;
		/// <summary>
		/// Stencil whose masters fill the list; Populate List sets it, and the drag handler uses it
		/// to fetch a master by its list name.
		/// </summary>
		private Microsoft.Office.Interop.Visio.Document StencilDoc = null;

		private System.Random MyRandom = new System.Random();    // this is a pseudorandom sequence generator.
		/// <summary>
		/// Point of the last left press, in listBox1 coordinates; the drag test measures movement
		/// from it, and the dragged item is the one under it.
		/// </summary>
		int	MouseDownX;
		int MouseDownY;
		/// <summary>
		/// 1 between a left press and either its release or the start of a drag, otherwise 0.
		/// </summary>
		int DragState = 0;

		/// <summary>
		/// Streams over the sample bytes, built by Add VDX Shapes and handed over as drag data.
		/// </summary>
		System.IO.MemoryStream MinimalSampleVDXShape_MemStr;
		System.IO.MemoryStream AnotherSampleVDXShape_MemStr;
		byte[] MinimalSampleVDXShape_Bytes;
		byte[] AnotherSampleVDXShape_Bytes;


		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.pa_Top = new System.Windows.Forms.Panel();
			this.bt_AddVDXShapesToList = new System.Windows.Forms.Button();
			this.bt_PopulateList = new System.Windows.Forms.Button();
			this.bt_TidyWindows = new System.Windows.Forms.Button();
			this.pa_Main = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.pa_LowerRight = new System.Windows.Forms.Panel();
			this.VDC1 = new AxMicrosoft.Office.Interop.VisOcx.AxDrawingControl();
			this.pa_LowerLeft = new System.Windows.Forms.Panel();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mh_File = new System.Windows.Forms.MenuItem();
			this.mi_New = new System.Windows.Forms.MenuItem();
			this.mi_Clear = new System.Windows.Forms.MenuItem();
			this.mi_Open = new System.Windows.Forms.MenuItem();
			this.mi_Save = new System.Windows.Forms.MenuItem();
			this.mi_SaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mi_Quit = new System.Windows.Forms.MenuItem();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.pa_Top.SuspendLayout();
			this.pa_Main.SuspendLayout();
			this.pa_LowerRight.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.VDC1)).BeginInit();
			this.pa_LowerLeft.SuspendLayout();
			this.SuspendLayout();
			// 
			// pa_Top
			// 
			this.pa_Top.Controls.Add(this.bt_AddVDXShapesToList);
			this.pa_Top.Controls.Add(this.bt_PopulateList);
			this.pa_Top.Controls.Add(this.bt_TidyWindows);
			this.pa_Top.Dock = System.Windows.Forms.DockStyle.Top;
			this.pa_Top.Location = new System.Drawing.Point(0, 0);
			this.pa_Top.Name = "pa_Top";
			this.pa_Top.Size = new System.Drawing.Size(824, 72);
			this.pa_Top.TabIndex = 0;
			// 
			// bt_AddVDXShapesToList
			// 
			this.bt_AddVDXShapesToList.Location = new System.Drawing.Point(96, 16);
			this.bt_AddVDXShapesToList.Name = "bt_AddVDXShapesToList";
			this.bt_AddVDXShapesToList.Size = new System.Drawing.Size(96, 40);
			this.bt_AddVDXShapesToList.TabIndex = 4;
			this.bt_AddVDXShapesToList.Text = "Add VDX Shapes to List";
			this.bt_AddVDXShapesToList.Click += new System.EventHandler(this.bt_AddVDXShapesToList_Click);
			// 
			// bt_PopulateList
			// 
			this.bt_PopulateList.Location = new System.Drawing.Point(16, 16);
			this.bt_PopulateList.Name = "bt_PopulateList";
			this.bt_PopulateList.Size = new System.Drawing.Size(64, 40);
			this.bt_PopulateList.TabIndex = 3;
			this.bt_PopulateList.Text = "Populate List";
			this.bt_PopulateList.Click += new System.EventHandler(this.bt_PopulateList_Click);
			// 
			// bt_TidyWindows
			// 
			this.bt_TidyWindows.Location = new System.Drawing.Point(216, 16);
			this.bt_TidyWindows.Name = "bt_TidyWindows";
			this.bt_TidyWindows.Size = new System.Drawing.Size(72, 40);
			this.bt_TidyWindows.TabIndex = 0;
			this.bt_TidyWindows.Text = "Tidy Windows";
			this.bt_TidyWindows.Click += new System.EventHandler(this.bt_TidyWindows_Click);
			// 
			// pa_Main
			// 
			this.pa_Main.Controls.Add(this.splitter1);
			this.pa_Main.Controls.Add(this.pa_LowerRight);
			this.pa_Main.Controls.Add(this.pa_LowerLeft);
			this.pa_Main.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pa_Main.Location = new System.Drawing.Point(0, 72);
			this.pa_Main.Name = "pa_Main";
			this.pa_Main.Size = new System.Drawing.Size(824, 446);
			this.pa_Main.TabIndex = 1;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(216, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 446);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// pa_LowerRight
			// 
			this.pa_LowerRight.Controls.Add(this.VDC1);
			this.pa_LowerRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pa_LowerRight.Location = new System.Drawing.Point(216, 0);
			this.pa_LowerRight.Name = "pa_LowerRight";
			this.pa_LowerRight.Size = new System.Drawing.Size(608, 446);
			this.pa_LowerRight.TabIndex = 2;
			// 
			// VDC1
			// 
			this.VDC1.ContainingControl = this;
			this.VDC1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.VDC1.Enabled = true;
			this.VDC1.Location = new System.Drawing.Point(0, 0);
			this.VDC1.Name = "VDC1";
			this.VDC1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("VDC1.OcxState")));
			this.VDC1.Size = new System.Drawing.Size(608, 446);
			this.VDC1.TabIndex = 1;
			// 
			// pa_LowerLeft
			// 
			this.pa_LowerLeft.Controls.Add(this.listBox1);
			this.pa_LowerLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.pa_LowerLeft.Location = new System.Drawing.Point(0, 0);
			this.pa_LowerLeft.Name = "pa_LowerLeft";
			this.pa_LowerLeft.Size = new System.Drawing.Size(216, 446);
			this.pa_LowerLeft.TabIndex = 1;
			// 
			// listBox1
			// 
			this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox1.Location = new System.Drawing.Point(0, 0);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(216, 446);
			this.listBox1.TabIndex = 0;
			this.listBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDown);
			this.listBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseUp);
			this.listBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseMove);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mh_File});
			// 
			// mh_File
			// 
			this.mh_File.Index = 0;
			this.mh_File.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mi_New,
																					this.mi_Clear,
																					this.mi_Open,
																					this.mi_Save,
																					this.mi_SaveAs,
																					this.menuItem5,
																					this.mi_Quit});
			this.mh_File.Text = "&File";
			// 
			// mi_New
			// 
			this.mi_New.Index = 0;
			this.mi_New.Text = "&New (Reload Startup Doc)";
			this.mi_New.Click += new System.EventHandler(this.mi_New_Click);
			// 
			// mi_Clear
			// 
			this.mi_Clear.Index = 1;
			this.mi_Clear.Text = "&Clear Doc";
			this.mi_Clear.Click += new System.EventHandler(this.mi_Clear_Click);
			// 
			// mi_Open
			// 
			this.mi_Open.Index = 2;
			this.mi_Open.Text = "&Open...";
			this.mi_Open.Click += new System.EventHandler(this.mi_Open_Click);
			// 
			// mi_Save
			// 
			this.mi_Save.Index = 3;
			this.mi_Save.Text = "&Save...";
			this.mi_Save.Click += new System.EventHandler(this.mi_Save_Click);
			// 
			// mi_SaveAs
			// 
			this.mi_SaveAs.Index = 4;
			this.mi_SaveAs.Text = "Save &As...";
			this.mi_SaveAs.Click += new System.EventHandler(this.mi_SaveAs_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "-";
			// 
			// mi_Quit
			// 
			this.mi_Quit.Index = 6;
			this.mi_Quit.Text = "&Quit";
			this.mi_Quit.Click += new System.EventHandler(this.mi_Quit_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.DefaultExt = "vsd";
			this.openFileDialog1.ShowReadOnly = true;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(824, 518);
			this.Controls.Add(this.pa_Main);
			this.Controls.Add(this.pa_Top);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.pa_Top.ResumeLayout(false);
			this.pa_Main.ResumeLayout(false);
			this.pa_LowerRight.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.VDC1)).EndInit();
			this.pa_LowerLeft.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			string ExecPath = Application.ExecutablePath;
			// Set before the startup load, which builds its path from HomeDir.
			HomeDir = System.IO.Path.GetDirectoryName(ExecPath);
			try
			{
				Doc_ReloadStartupDoc();
			}
			catch (Exception ex)
			{
				string msg = "Form1_Load: " + ex.Message;
				MessageBox.Show(msg);
			}
			StencilDoc = null;
		}

		private void mi_New_Click(object sender, System.EventArgs e)
		{
			try
			{
				Doc_ReloadStartupDoc();
			}
			catch (Exception ex)
			{
				string msg = "mi_New_Click: " + ex.Message;
				MessageBox.Show(msg);
			}
			// Reset here as well, so a failed reload still leaves Save asking for a name.
			LastOpenedDoc = "";
		}

		private void mi_Clear_Click(object sender, System.EventArgs e)
		{
			try
			{
				Doc_Clear();
			}
			catch (Exception ex)
			{
				string msg = "mi_Clear_Click: " + ex.Message;
				MessageBox.Show(msg);
			}
			// After clearing, the document counts as unnamed, so the next Save asks for a file
			// name.
			LastOpenedDoc = "";
		}
		private void mi_Open_Click(object sender, System.EventArgs e)
		{
			// Show the dialog and get result.
			DialogResult result = openFileDialog1.ShowDialog();
			if (result == DialogResult.OK) 
			{
				string myFile = openFileDialog1.FileName;
				try
				{
					// The file is loaded by assigning Src, and LastOpenedDoc is set only after
					// that assignment returns, so a failed load leaves it empty and Save falls
					// through to Save As.
					LastOpenedDoc = "";
					VDC1.Src = myFile;
					LastOpenedDoc = myFile;
					VDC1.Src = "";
				}
				catch (Exception ex)
				{
					string msg = "mi_Open_Click" + ex.Message;
					MessageBox.Show(msg);
				}
			}
		}

		private void mi_Save_Click(object sender, System.EventArgs e)
		{
			// A known path is overwritten directly; otherwise the Save As handler runs with null
			// sender and args, which it does not read.
			if (LastOpenedDoc != "")
			{
				try
				{
					VDC1.Document.SaveAs(LastOpenedDoc);
				}
				catch (Exception ex)
				{
					string msg = "mi_Save_Click" + ex.Message;
					MessageBox.Show(msg);
				}
			}
			else
			{
				mi_SaveAs_Click(null, null);
			}
		}

		private void mi_SaveAs_Click(object sender, EventArgs e)
		{
			DialogResult result = saveFileDialog1.ShowDialog();
			if (result == DialogResult.OK) 
			{
				string myFile = saveFileDialog1.FileName;
				try
				{
					// The path is remembered only after SaveAs returns, so later Saves reuse it; a
					// failed save keeps the previous path.
					VDC1.Document.SaveAs(myFile);
					LastOpenedDoc = myFile;
				}
				catch (Exception ex)
				{
					string msg = "mi_Save_Click" + ex.Message;
					MessageBox.Show(msg);
				}
			}
		}

		private void mi_Quit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void bt_TidyWindows_Click(object sender, System.EventArgs e)
		{
			// Null starts the walk at the application's top-level windows.
			KillNonDrawingWindows(null);
		}

		/// <summary>
		/// Walks Visio windows depth first. Given a window, it reads that window's child windows
		/// (none if reading them fails), then either keeps the window and visits its children or
		/// hides it and skips them. Given null, it visits the application's window collection
		/// without checking any type.
		/// </summary>
		void KillNonDrawingWindows(Microsoft.Office.Interop.Visio.Window StartWin)
		{
			Microsoft.Office.Interop.Visio.Windows WinCont;
			if (StartWin != null)
			{
				try
				{
					WinCont = StartWin.Windows;
				}
				catch
				{
					WinCont = null;
				}
				// Drawing, stencil, docked stencil and the two numbered window types stay visible
				// and their child windows are visited. Any other window is hidden, and its children
				// are not visited.
				switch ((Microsoft.Office.Interop.Visio.VisWinTypes) StartWin.Type)
				{
					case Microsoft.Office.Interop.Visio.VisWinTypes.visDrawing    :
						break;
					case Microsoft.Office.Interop.Visio.VisWinTypes.visStencil    :
						break;
					case KeepWinType_8   :
						break;
					case KeepWinType_128 :
						break;
					case Microsoft.Office.Interop.Visio.VisWinTypes.visDockedStencilBuiltIn :
						break;
					default:
						StartWin.Visible = false;
						WinCont = null;
						break;
				}
			}
			else
			{
				WinCont = VDC1.Document.Application.Windows;
			}
			if (WinCont != null)
			{
				foreach (Microsoft.Office.Interop.Visio.Window thisWin in WinCont)
				{
					KillNonDrawingWindows(thisWin);
				}
			}
		}

		private void Doc_Clear()
		{
			Microsoft.Office.Interop.Visio.Document myDoc;
			Microsoft.Office.Interop.Visio.Page myPage;
			Microsoft.Office.Interop.Visio.Shape myShape;
			int pagenum;
			int shapenum;
			myDoc = VDC1.Document;
			// Pages are 1-based; deleting from the last page down to page 2 keeps each remaining
			// index valid. With 3 pages, pages 3 and 2 go and page 1 stays.
			for (pagenum = myDoc.Pages.Count; pagenum>1 ; pagenum--)
			{
				myDoc.Pages[pagenum].Delete(0);
			}
			myPage = myDoc.Pages[1];
			// Shapes on the remaining page are removed from the highest index down for the same
			// reason, leaving one empty page.
			for (shapenum = myPage.Shapes.Count; shapenum >0 ;shapenum--)
			{
				myShape = myPage.Shapes[shapenum];
				myShape.Delete();
			}
		}

		private void Doc_ReloadStartupDoc()
		{
			string StartupDoc;

			// Built from HomeDir, so Form1_Load must have set it first.
			StartupDoc = HomeDir + "\\" + StartDocName;
			// Assigning Src loads the file into the control; Src is then set back to empty and the
			// document counts as unnamed.
			VDC1.Src = StartupDoc;
			VDC1.Src = "";
			LastOpenedDoc = "";
		}

		private void bt_PopulateList_Click(object sender, System.EventArgs e)
		{
			string Msg;

			try
			{
				try
				{
					// Indexing Documents by name throws when the stencil is not open; that is
					// caught and turned into null, so the stencil is opened instead.
					StencilDoc = VDC1.Window.Application.Documents["Basic_U.vss"];
				}
				catch
				{
					StencilDoc = null;
				}
				if (StencilDoc == null)
				{
					// Opened read-only and docked; the two flags are combined bitwise and passed
					// as a short.
					StencilDoc = VDC1.Window.Application.Documents.OpenEx("Basic_U.vss", (short)(Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenRO | Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenDocked));
				}
				// The list is rebuilt on each click, which also drops any sample entries added
				// earlier.
				listBox1.Items.Clear();
				foreach (Microsoft.Office.Interop.Visio.Master m in StencilDoc.Masters)
				{
					listBox1.Items.Add(m.Name);
				}
				// With Sorted on, entries added later, such as the samples, are inserted in sorted
				// order.
				listBox1.Sorted = true;
			}
			catch (Exception ex)
			{
				Msg = "bt_PopulateList_Click: " + ex.Message;
				MessageBox.Show(Msg);
			}

		}


		private void listBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a left press arms a drag.
			if (e.Button == MouseButtons.Left)
			{
				MouseDownX = e.X;
				MouseDownY = e.Y;
				DragState = 1;
			}
		}

		private void listBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DragState = 0;
		}

		private void listBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.DataObject dataToDrag = null;
			int index;
			string aName;
			Microsoft.Office.Interop.Visio.Master myMaster;
			DragDropEffects Effects;
			bool OKToDrag;

			OKToDrag = false;
			if (DragState == 1)		// about to drag an item
			{
				// A drag starts when the pointer has moved more than 3 pixels sideways and less
				// than 3 vertically. For example, a press at (10,20) followed by a move to
				// (14,21) starts a drag, but a move to (14,23) does not.
				if (((Math.Abs(MouseDownX - e.X)) > 3) && ((Math.Abs(MouseDownY - e.Y)) < 3))
					OKToDrag = true;
			}
			if (OKToDrag)
			{
				// Reset first so further moves during this drag do not start another.
				DragState = 0;
				try
				{
					dataToDrag = null;
					// The item is taken at the press point, not at the current pointer position.
					index = listBox1.IndexFromPoint(MouseDownX, MouseDownY);
					aName = listBox1.Items[index].ToString();
					// Sample entries drag their XML stream under the custom format; any other name
					// is looked up as a master of StencilDoc, and the master object itself is the
					// drag data.
					if (aName == MinimalSampleVDXShape_ListName)
					{
						dataToDrag = new System.Windows.Forms.DataObject();
						dataToDrag.SetData(cfVisioVDXShape, MinimalSampleVDXShape_MemStr);
					}
					else if (aName == AnotherSampleVDXShape_ListName)
					{
						dataToDrag = new System.Windows.Forms.DataObject();
						dataToDrag.SetData(cfVisioVDXShape, AnotherSampleVDXShape_MemStr);
					}
					else
					{
						myMaster = StencilDoc.Masters[aName];
						dataToDrag = new System.Windows.Forms.DataObject(myMaster);
					}
					// DoDragDrop returns when the drop ends; any exception in this block, such as
					// no item under the press point or an unknown master name, ends the attempt
					// silently.
					Effects = DoDragDrop(dataToDrag, DragDropEffects.Copy);
				}
				catch (Exception ex)
				{
				}
			}
	}

		private void bt_AddVDXShapesToList_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Each file is read whole into a byte array sized from its length, then its list
				// name is added and a memory stream is wrapped around the bytes. A failure on the
				// first file skips the second, a failure on the second leaves the first already
				// listed, and each click adds both names again.
				string MinimalShape = HomeDir + "\\" + MinimalSampleVDXShape_FileName;
				System.IO.FileStream myFile = new System.IO.FileStream(MinimalShape, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				int len = (int) myFile.Length;
				MinimalSampleVDXShape_Bytes = new Byte[len];
				len = myFile.Read(MinimalSampleVDXShape_Bytes, 0, len);
				myFile.Close();
				myFile = null;
				listBox1.Items.Add(MinimalSampleVDXShape_ListName);	
				MinimalSampleVDXShape_MemStr = new System.IO.MemoryStream(MinimalSampleVDXShape_Bytes);
				
				string AnotherShape = HomeDir + "\\" + AnotherSampleVDXShape_FileName;
				myFile = new System.IO.FileStream(AnotherShape, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				len = (int) myFile.Length;
				AnotherSampleVDXShape_Bytes = new Byte[len];
				len = myFile.Read(AnotherSampleVDXShape_Bytes, 0, len);
				myFile.Close();
				myFile = null;
				listBox1.Items.Add(AnotherSampleVDXShape_ListName);	
				AnotherSampleVDXShape_MemStr = new System.IO.MemoryStream(AnotherSampleVDXShape_Bytes);
			}
			catch (Exception ex)
			{
				MessageBox.Show("bt_AddVDXShapesToList_Click: " + ex.Message);
			}
		}
	}
}
