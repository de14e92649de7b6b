/*
 * Hosts a drawing control (VDC1) in a form with a File menu and a row of buttons, and drives it
 * through the Visio interop model. On load, and from New, it loads a startup document from the
 * executable's folder. Open, Save and Save As share LastOpenedDoc: Open sets it only after a
 * successful load, and Save falls back to Save As while it is empty. The buttons hide side
 * windows, recolour shapes, dock a stencil and subscribe to shape-added events. Mouse moves
 * highlight the shape under the pointer, with LastHitShape remembering which shape to restore.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;


using Microsoft.Office.Interop.Visio;


namespace Generic_DotNET
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		private	 System.Random MyRandom = new Random();
		/// <summary>
		/// Resolved against HomeDir by Doc_ReloadStartupDoc, so an executable in C:\App loads
		/// C:\App\MyStartDoc.vdx.
		/// </summary>
		const string StartDocName = "MyStartDoc.vdx";

		private System.Windows.Forms.Panel pa_Top;
		private System.Windows.Forms.Panel pa_Main;
		private System.Windows.Forms.Button bt_TidyWindows;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mh_File;
		private System.Windows.Forms.MenuItem mi_New;
		private System.Windows.Forms.MenuItem mi_Open;
		private System.Windows.Forms.MenuItem mi_Save;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mi_Quit;
		private System.Windows.Forms.Button bt_OpenBasicShapes;
		private System.Windows.Forms.Button bt_RandomColors;
		private System.Windows.Forms.MenuItem mi_Clear;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.MenuItem mi_SaveAs;
		private System.Windows.Forms.CheckBox ck_TrackMouse;
		private System.Windows.Forms.Label lb_Shape;
		private System.Windows.Forms.Button bt_WatchDrop;
		private AxMicrosoft.Office.Interop.VisOcx.AxDrawingControl VDC1;
		private System.Windows.Forms.Label lb_Mouse;
        /// <summary>
        /// Set once in Form1_Load before the first reload; until then Doc_ReloadStartupDoc would
        /// build its path from null.
        /// </summary>
        private string HomeDir;
        /// <summary>
        /// Empty means there is no target file, which makes Save go through the Save As dialog;
        /// New, Clear and the startup reload reset it.
        /// </summary>
        private string LastOpenedDoc;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// The shape coloured on the previous mouse move, kept so its fill can be reset once the
		/// pointer leaves it.
		/// </summary>
		Microsoft.Office.Interop.Visio.Shape LastHitShape = null;
		/// <summary>
		/// Held in a field so the page carrying the ShapeAdded handler stays referenced by the
		/// form.
		/// </summary>
		Microsoft.Office.Interop.Visio.Page WatchPage = null;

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
			this.bt_WatchDrop = new System.Windows.Forms.Button();
			this.lb_Shape = new System.Windows.Forms.Label();
			this.lb_Mouse = new System.Windows.Forms.Label();
			this.ck_TrackMouse = new System.Windows.Forms.CheckBox();
			this.bt_RandomColors = new System.Windows.Forms.Button();
			this.bt_OpenBasicShapes = new System.Windows.Forms.Button();
			this.bt_TidyWindows = new System.Windows.Forms.Button();
			this.pa_Main = new System.Windows.Forms.Panel();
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
			this.VDC1 = new AxMicrosoft.Office.Interop.VisOcx.AxDrawingControl();
			this.pa_Top.SuspendLayout();
			this.pa_Main.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.VDC1)).BeginInit();
			this.SuspendLayout();
			// 
			// pa_Top
			// 
			this.pa_Top.Controls.Add(this.bt_WatchDrop);
			this.pa_Top.Controls.Add(this.lb_Shape);
			this.pa_Top.Controls.Add(this.lb_Mouse);
			this.pa_Top.Controls.Add(this.ck_TrackMouse);
			this.pa_Top.Controls.Add(this.bt_RandomColors);
			this.pa_Top.Controls.Add(this.bt_OpenBasicShapes);
			this.pa_Top.Controls.Add(this.bt_TidyWindows);
			this.pa_Top.Dock = System.Windows.Forms.DockStyle.Top;
			this.pa_Top.Location = new System.Drawing.Point(0, 0);
			this.pa_Top.Name = "pa_Top";
			this.pa_Top.Size = new System.Drawing.Size(472, 56);
			this.pa_Top.TabIndex = 0;
			// 
			// bt_WatchDrop
			// 
			this.bt_WatchDrop.Location = new System.Drawing.Point(248, 30);
			this.bt_WatchDrop.Name = "bt_WatchDrop";
			this.bt_WatchDrop.Size = new System.Drawing.Size(88, 20);
			this.bt_WatchDrop.TabIndex = 6;
			this.bt_WatchDrop.Text = "Watch Drop";
			this.bt_WatchDrop.Click += new System.EventHandler(this.bt_WatchDrop_Click);
			// 
			// lb_Shape
			// 
			this.lb_Shape.Location = new System.Drawing.Point(352, 32);
			this.lb_Shape.Name = "lb_Shape";
			this.lb_Shape.Size = new System.Drawing.Size(120, 15);
			this.lb_Shape.TabIndex = 5;
			this.lb_Shape.Text = "lb_Shape";
			// 
			// lb_Mouse
			// 
			this.lb_Mouse.Location = new System.Drawing.Point(352, 10);
			this.lb_Mouse.Name = "lb_Mouse";
			this.lb_Mouse.Size = new System.Drawing.Size(120, 16);
			this.lb_Mouse.TabIndex = 4;
			this.lb_Mouse.Text = "lb_Mouse";
			// 
			// ck_TrackMouse
			// 
			this.ck_TrackMouse.Location = new System.Drawing.Point(256, 8);
			this.ck_TrackMouse.Name = "ck_TrackMouse";
			this.ck_TrackMouse.Size = new System.Drawing.Size(88, 16);
			this.ck_TrackMouse.TabIndex = 3;
			this.ck_TrackMouse.Text = "Track Mouse";
			// 
			// bt_RandomColors
			// 
			this.bt_RandomColors.Location = new System.Drawing.Point(168, 8);
			this.bt_RandomColors.Name = "bt_RandomColors";
			this.bt_RandomColors.Size = new System.Drawing.Size(72, 32);
			this.bt_RandomColors.TabIndex = 2;
			this.bt_RandomColors.Text = "Random Colors";
			this.bt_RandomColors.Click += new System.EventHandler(this.bt_RandomColors_Click);
			// 
			// bt_OpenBasicShapes
			// 
			this.bt_OpenBasicShapes.Location = new System.Drawing.Point(88, 8);
			this.bt_OpenBasicShapes.Name = "bt_OpenBasicShapes";
			this.bt_OpenBasicShapes.Size = new System.Drawing.Size(72, 32);
			this.bt_OpenBasicShapes.TabIndex = 1;
			this.bt_OpenBasicShapes.Text = "Open Basic Shapes";
			this.bt_OpenBasicShapes.Click += new System.EventHandler(this.bt_OpenBasicShapes_Click);
			// 
			// bt_TidyWindows
			// 
			this.bt_TidyWindows.Location = new System.Drawing.Point(8, 8);
			this.bt_TidyWindows.Name = "bt_TidyWindows";
			this.bt_TidyWindows.Size = new System.Drawing.Size(72, 32);
			this.bt_TidyWindows.TabIndex = 0;
			this.bt_TidyWindows.Text = "Tidy Windows";
			this.bt_TidyWindows.Click += new System.EventHandler(this.bt_TidyWindows_Click);
			// 
			// pa_Main
			// 
			this.pa_Main.Controls.Add(this.VDC1);
			this.pa_Main.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pa_Main.Location = new System.Drawing.Point(0, 56);
			this.pa_Main.Name = "pa_Main";
			this.pa_Main.Size = new System.Drawing.Size(472, 395);
			this.pa_Main.TabIndex = 1;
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
			// VDC1
			// 
			this.VDC1.ContainingControl = this;
			this.VDC1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.VDC1.Enabled = true;
			this.VDC1.Location = new System.Drawing.Point(0, 0);
			this.VDC1.Name = "VDC1";
			this.VDC1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("VDC1.OcxState")));
			this.VDC1.Size = new System.Drawing.Size(472, 395);
			this.VDC1.TabIndex = 0;
			this.VDC1.MouseMoveEvent += new AxMicrosoft.Office.Interop.VisOcx.EVisOcx_MouseMoveEventHandler(this.VDC1_MouseMoveEvent);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(472, 451);
			this.Controls.Add(this.pa_Main);
			this.Controls.Add(this.pa_Top);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.pa_Top.ResumeLayout(false);
			this.pa_Main.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.VDC1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			System.Windows.Forms.Application.Run(new Form1());
		}

		//------------------------- Inter-Event functions
		private void Form1_Load(object sender, System.EventArgs e)
		{
            string ExePath = System.Windows.Forms.Application.ExecutablePath;

            HomeDir = Path.GetDirectoryName(ExePath);

			try
			{
				Doc_ReloadStartupDoc();
			}
			catch (Exception Ex)
			{
				//only needed for WinForms events
				string Msg = "Form1_Load: " + Ex.Message;
				MessageBox.Show(Msg);
			}

		}

		private void mi_New_Click(object sender, System.EventArgs e)
		{
			try
			{
				Doc_ReloadStartupDoc();

			}
			catch (Exception Ex)
			{
				//only needed for WinForms events
				string Msg = "mi_New_Click: " + Ex.Message;
				MessageBox.Show(Msg);
			}
			LastOpenedDoc = "";
		}

		private void mi_Clear_Click(object sender, System.EventArgs e)
		{
			try
			{
				//get rid of existing shapes
				Doc_Clear();

			}
			catch (Exception Ex)
			{
				//only needed for WinForms events
				string Msg = "mi_Clear_Click: " + Ex.Message;
				MessageBox.Show(Msg);
			}
			LastOpenedDoc = "";
		}

		private void mi_Open_Click(object sender, System.EventArgs e)
		{
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				string FileSpec = openFileDialog1.FileName;
				try
				{
					// Cleared first and set only after the Src assignment returns, so a failed
					// load leaves Save routed to Save As.
					LastOpenedDoc = "";

					VDC1.Src = FileSpec;

					LastOpenedDoc = FileSpec;

					// Src is reset after loading; later saves work through VDC1.Document rather
					// than Src.
					VDC1.Src = "";

				}
				catch (Exception Ex)
				{
					//only needed for WinForms events
					string Msg = "mi_Open_Click" + Ex.Message;
					MessageBox.Show(Msg);
				}
			}
		}

		private void mi_Save_Click(object sender, System.EventArgs e)
		{
			if (LastOpenedDoc != "" )
			{
				try
				{
					VDC1.Document.SaveAs(LastOpenedDoc);
				}
				catch (Exception Ex)
				{
					//only needed for WinForms events
					string Msg = "mi_Save_Click" + Ex.Message;
					MessageBox.Show(Msg);
				}
			}
			else
			{
				// With no known file name, Save behaves as Save As; null arguments are passed
				// because the handler ignores them.
				mi_SaveAs_Click(null, null);
			}
		}


		private void mi_SaveAs_Click(object sender, System.EventArgs e)
		{
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				string FileSpec = saveFileDialog1.FileName;
				try
				{
					VDC1.Document.SaveAs(FileSpec);
					// Remembered only after SaveAs succeeds, so later plain Saves overwrite this
					// file.
					LastOpenedDoc = FileSpec;
				}
				catch (Exception Ex)
				{
					//only needed for WinForms events
					string Msg = "mi_Save_Click" + Ex.Message;
					MessageBox.Show(Msg);
				}
			}
		}

		private void mi_Quit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		
		private void bt_TidyWindows_Click(object sender, System.EventArgs e)
		{
			// Null starts the walk at the application's top-level window list.
			KillNonDrawingWindows(null);
		}


		private void bt_RandomColors_Click(object sender, System.EventArgs e)
		{
			//Fill each shape with a random color 
			int TheColor;
			foreach (Microsoft.Office.Interop.Visio.Shape shp in VDC1.Window.Application.ActivePage.Shapes)
			{
				// Next(15) returns 0 to 14, and the value is written as the fill foreground in
				// internal units.
				TheColor = MyRandom.Next(15);
				Cell TheCell = shp.get_Cells("FillForegnd");
				TheCell.ResultIU = TheColor;
			}
		}

		private void bt_OpenBasicShapes_Click(object sender, System.EventArgs e)
		{
			try
			{
				//opened read-only and docked
				VDC1.Window.Application.Documents.OpenEx("Basic_U.vss",(short)(VisOpenSaveArgs.visOpenRO | VisOpenSaveArgs.visOpenDocked));
			}
			catch(Exception Ex)
			{
				string Msg = "bt_OpenBasicShapes_Click: " + Ex.Message;
				MessageBox.Show(Msg);
			}
		}


		//-------------------- General Functions

		private void KillNonDrawingWindows(Microsoft.Office.Interop.Visio.Window StartWin)
		{
			//Not called from an event-thread - if you mess up, 
			//Visio can get pretty unhappy!
			Microsoft.Office.Interop.Visio.Windows AllWindows;

			if (StartWin != null)
			{
				try
				{
					// If the child collection cannot be read, AllWindows stays null and this
					// window's subtree is not walked.
					AllWindows = StartWin.Windows;
				}
				catch
				{
					AllWindows = null;
				}

				//invisibilize all except ones we wouldn't want hidden
				switch (StartWin.Type)
				{
					// Listed window types are left visible and their child windows are still
					// visited below.
					case (Int16)VisWinTypes.visDrawing:
					case 8:
					case 128:
					case (Int16)VisWinTypes.visStencil:
					case (Int16)VisWinTypes.visDockedStencilBuiltIn:
						//don't touch it...
						break;
					default:
						StartWin.Visible = false;
						// A hidden window's children are never visited, because AllWindows is
						// nulled before the loop.
						AllWindows = null;
						//don't traverse this object's children, as Visio will crash shortly thereafter
						break;
				}
			}
			else
			{
				//initial pass
				AllWindows = VDC1.Document.Application.Windows;
			}

			//Hide them all
			if (AllWindows != null)
			{
				// Each window recurses into the same method, so the walk is depth-first over kept
				// windows only.
				foreach (Microsoft.Office.Interop.Visio.Window ThisWin in AllWindows)
				{
					KillNonDrawingWindows(ThisWin);
				}
			}

		}


		private void Doc_Clear()
		{
			//get rid of all but one page
			Microsoft.Office.Interop.Visio.Document Doc1;
			Doc1 = VDC1.Document;

			// Pages are 1-based and deleted from the end, so indices stay valid; with 3 pages,
			// pages 3 and 2 go and page 1 remains.
			for (int PgCnt = Doc1.Pages.Count; PgCnt > 1; PgCnt--)
			{
				Doc1.Pages[PgCnt].Delete(0);
			}

			//clear the page
			Microsoft.Office.Interop.Visio.Page Pg1;
			Pg1 = Doc1.Pages[1];

			int Cnt1 = Pg1.Shapes.Count;
			// Shapes are deleted from the highest index down for the same reason: deleting index 5
			// of 5 does not shift indices 1 to 4.
			for (int Ix1 = Cnt1; Ix1 > 0; Ix1--)
			{
				Pg1.Shapes[Ix1].Delete();
			}
		}

		private void Doc_ReloadStartupDoc()
		{
			string DocPath = HomeDir + "\\" + StartDocName;
			VDC1.Src = DocPath;
			// Mirrors the Open handler: load by setting Src, then reset it to empty.
			VDC1.Src = "";
			LastOpenedDoc = "";
		}

		private void VDC1_MouseMoveEvent(object sender, AxMicrosoft.Office.Interop.VisOcx.EVisOcx_MouseMoveEvent e)
		{
			try
			{
				if (ck_TrackMouse.Checked)
				{
					//put the mouse coords in the label control
					string Msg;
					// Format "###0.000" always prints three decimals and at least one integer
					// digit, so 0.25 becomes "0.250".
					Msg = "(" + e.x.ToString("###0.000") +
						"," + e.y.ToString("###0.000") + ")";
					this.lb_Mouse.Text = Msg;

					//highlight the shape the mouse is over
					Microsoft.Office.Interop.Visio.Shape FoundShape = null;
					Microsoft.Office.Interop.Visio.Selection Selection1 = null;
					Microsoft.Office.Interop.Visio.Page Pg1 = (Microsoft.Office.Interop.Visio.Page)VDC1.Window.Page;

					// Zero tolerance with front-to-back ordering makes Selection1[1] the topmost
					// shape overlapping the pointer.
					Selection1 = Pg1.get_SpatialSearch(e.x, e.y, (short)VisSpatialRelationCodes.visSpatialOverlap, 0d, (short)VisSpatialRelationFlags.visSpatialFrontToBack);
					if (Selection1.Count >= 1)
					{
						FoundShape = Selection1[1];
						FoundShape.get_Cells("FillForegnd").ResultIU = 2;
					}
					// Restores the previous shape's fill only when the pointer has moved to
					// another shape or to empty page; staying on one shape leaves it highlighted.
					if ((FoundShape != LastHitShape) && (LastHitShape != null))
					{
						LastHitShape.get_Cells("FillForegnd").ResultIU = 1;
					}
					// Becomes null when nothing is under the pointer, so the next move has nothing
					// to restore.
					LastHitShape = FoundShape;
				}
			}
			catch
			{
				//errors cause problems in WinForms events - just ignore them.
			}

		}

		private void bt_WatchDrop_Click(object sender, System.EventArgs e)
		{
			try
			{
				//tell us about every shape added to the page in the window
				WatchPage = (Microsoft.Office.Interop.Visio.Page)VDC1.Window.Page;
				// Each click attaches WatchPage_ShapeAdded to whichever page the control's window
				// shows at that moment.
				WatchPage.ShapeAdded += new EPage_ShapeAddedEventHandler(WatchPage_ShapeAdded);
			}
			catch (Exception Ex)
			{
				//only needed for WinForms events
				string Msg = "bt_WatchDrop_Click: " + Ex.Message;
				MessageBox.Show(Msg);
			}
		}

		private void WatchPage_ShapeAdded(Microsoft.Office.Interop.Visio.Shape AShape)
		{
			// Writes the added shape's name and text into the label, joined by a colon.
			lb_Shape.Text = AShape.Name + ": " + AShape.Text;
		}

	}
}
