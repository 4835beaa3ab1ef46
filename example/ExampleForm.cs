/*
 * Builds a demo window that puts the library's controls together: a header bar docked at the top,
 * and under it a panel that holds a list view, a tool strip and a drop-down button. Each column's
 * type goes in the header's Tag. On load the list restores its saved layout and is then grouped by
 * the due-date column. On closing, the layout is written back under the same configuration key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Allador.Windows.Controls.Example
{
	/*----------------------------------------------------
	Shows the controls on one form the way a program uses
	them.  The list keeps its layout in the registry
	between runs.
	----------------------------------------------------*/
	public class ExampleForm : Form
	{
		/// <summary>
		/// The key is relative. CConfigurationManager puts "Software\\" in front of it and opens it
		/// in the current user's hive.
		/// </summary>
		private const string m_sConfigKey = "Allador\\Controls Example";
		private CListView m_ListView;

		public ExampleForm()
		{
			Text = "Controls example";
			Size = new Size(500, 350);

			m_ListView = new CListView { Name = "TasksListView", View = View.Details, Dock = DockStyle.Fill };
			m_ListView.Columns.Add(new ColumnHeader { Text = "Task", Width = 160 });
			// The int Tag makes the hours sort as numbers: ascending gives 1, 2, 6, 12, where text
			// order would give 1, 12, 2, 6.
			m_ListView.Columns.Add(new ColumnHeader { Text = "Hours", Tag = typeof(int) });
			m_ListView.Columns.Add(new ColumnHeader { Text = "Due", Tag = typeof(DateTime), Width = 120 });
			// Two of the due dates are shared by two items each, so GroupBy(2) in OnLoad makes two
			// groups of two items.
			m_ListView.Items.Add(new ListViewItem(new string[] { "Write report", "6", new DateTime(2026, 1, 15).ToShortDateString() }));
			m_ListView.Items.Add(new ListViewItem(new string[] { "Plan meeting", "2", new DateTime(2026, 1, 15).ToShortDateString() }));
			m_ListView.Items.Add(new ListViewItem(new string[] { "Order parts", "12", new DateTime(2026, 1, 9).ToShortDateString() }));
			m_ListView.Items.Add(new ListViewItem(new string[] { "Call supplier", "1", new DateTime(2026, 1, 9).ToShortDateString() }));

			CToolStrip toolStrip = new CToolStrip { RenderMode = ToolStripRenderMode.System };
			toolStrip.Items.Add(new CToolStripCheckBox { Text = "Done" });
			CDropDownButton dropDownButton = new CDropDownButton { Text = "Actions", Dock = DockStyle.Bottom };

			// Docking runs from the last control added to the first, so the filling control comes first
			CPanel panel = new CPanel { Dock = DockStyle.Fill };
			panel.Controls.AddRange(new Control[] { m_ListView, toolStrip, dropDownButton });

			// A 16 by 16 bitmap holding a filled circle serves as the header bar's icon. The
			// circle is inset by one pixel on each side, so it stays inside the bitmap.
			Bitmap image = new Bitmap(16, 16);
			using(Graphics g = Graphics.FromImage(image))
			{
				g.FillEllipse(Brushes.SteelBlue, 1, 1, 14, 14);
			}
			CHeaderBar headerBar = new CHeaderBar { Text = "Tasks", Image = image, Renderer = RenderStyle.Outlook2007, Dock = DockStyle.Top, Height = 32 };
			Controls.AddRange(new Control[] { panel, headerBar });
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_ListView.LoadSettings(m_sConfigKey);
			// GroupBy runs after LoadSettings and makes column 2 the sort column, so the saved
			// sort column gives way to the due date on every start.
			m_ListView.GroupBy(2);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Settings are written before the base method raises FormClosing, so the layout is
			// saved even if a handler cancels the close.
			m_ListView.SaveSettings(m_sConfigKey);
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Windows Forms needs its UI thread in a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new ExampleForm());
		}
	}
}
