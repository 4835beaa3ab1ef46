using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Allador.Windows.Controls
{
	/*----------------------------------------------------------
	This is a listview control that you can use to have sortable
	columns.  The implementation is done in the ListViewColumnSorter
	class.  You can derive from that class to get any different
	sorting that you would want.
	----------------------------------------------------------*/
	public class CListView : ListView
	{
		#region WinAPI
		[DllImport("user32.dll", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
		private static extern IntPtr SendMessageLVI(IntPtr hWnd, int msg, int wParam, ref LVITEM lvi);
		#endregion

		#region Constructor
		public CListView()
		{
			// The same instance is kept in m_ListViewColumnSorter so that sorting can be switched
			// off and back on without losing its column and order.
			m_ListViewColumnSorter = new ListViewColumnSorter();
			m_ListViewColumnSorter.Order = SortOrder.Ascending;
			ListViewItemSorter = m_ListViewColumnSorter;
			InitializeComponent();
			MakeFlickerFree();
		}
		#endregion

		#region Properties
		/// <summary>
		/// This reads and writes the stored comparer even while sorting is disabled. The value is
		/// not range-checked.
		/// </summary>
		public int SortColumn
		{
			get { return m_ListViewColumnSorter.SortColumn; }
			set { m_ListViewColumnSorter.SortColumn = value; }
		}

		public SortOrder Order
		{
			get { return m_ListViewColumnSorter.Order; }
			set { m_ListViewColumnSorter.Order = value; }
		}

		public bool EnableSorting
		{
			// Sorting counts as enabled whenever any comparer is installed. Turning it off keeps
			// m_ListViewColumnSorter, so turning it on again restores the previous column and
			// order.
			get { return ListViewItemSorter != null; }
			set
			{
				if(value)
				{
					ListViewItemSorter = m_ListViewColumnSorter;
				}
				else
				{
					ListViewItemSorter = null;
				}
			}
		}

		public ListViewColumnSorter ListViewColumnSorter
		{
			get { return m_ListViewColumnSorter; }
			set
			{
				// Both references are set together so that EnableSorting later reinstalls this
				// comparer. Setting null turns sorting off.
				ListViewItemSorter = value;
				m_ListViewColumnSorter = value;
			}
		}
		#endregion

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CListView));
			this.imageListSort = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imageListSort
			// 
			this.imageListSort.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSort.ImageStream")));
			this.imageListSort.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListSort.Images.SetKeyName(0, "sort_none.png");
			this.imageListSort.Images.SetKeyName(1, "sort_up.png");
			this.imageListSort.Images.SetKeyName(2, "sort_down.png");
			this.SmallImageList = this.imageListSort;
			this.ColumnClick += new ColumnClickEventHandler(CListView_ColumnClick);
			this.ResumeLayout(false);
		}

		private void MakeFlickerFree()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.EnableNotifyMessage, true);
		}

		/// <summary>
		/// This is called only because MakeFlickerFree turns on EnableNotifyMessage.
		/// </summary>
		protected override void OnNotifyMessage(Message m)
		{
			//Filter out the WM_ERASEBKGND message
			if(m.Msg != 0x14)
			{
				base.OnNotifyMessage(m);
			}
		}

		private System.Windows.Forms.ImageList imageListSort;
		private System.ComponentModel.IContainer components;
		private ListViewColumnSorter m_ListViewColumnSorter;

		#region Save and load configuration
		// Load the settings from the registry
		//
		// sConfigKey is the full registry path to the settings to use
		// (e.g. "Allador\\SmartTag Organizer 4\\CustomerListView").
		public void LoadSettings(string sConfigKey)
		{
			// An empty key does nothing. Values are stored under sConfigKey plus the control's
			// Name, so two lists with the same Name under one key share their layout.
			if(sConfigKey != "")
			{
				// get the current widths
				SetColWidths(CConfigurationManager.ReadConfigString(CConfigurationManager.Scope.User, sConfigKey + "\\" + Name, "col_widths", ""));
				SetColOrder(CConfigurationManager.ReadConfigString(CConfigurationManager.Scope.User, sConfigKey + "\\" + Name, "col_order", ""));
				// This is null when sorting is disabled, and then the sort values are skipped. Any
				// other comparer type makes the cast throw InvalidCastException.
				ListViewColumnSorter lvwColumnSorter = (ListViewColumnSorter)ListViewItemSorter;
				if(lvwColumnSorter != null)
				{
					int nSortColumn = CConfigurationManager.ReadConfigInt(CConfigurationManager.Scope.User, sConfigKey + "\\" + Name, "sort_column", 0);
					// A stored column at or beyond the current column count falls back to column
					// 0.
					nSortColumn = nSortColumn < Columns.Count ? nSortColumn : 0;
					lvwColumnSorter.SortColumn = nSortColumn;
					// Only the comparer changes here. The item order and the header arrow stay as
					// they are until Sort and SetColumnImage run.
					lvwColumnSorter.Order = (SortOrder)CConfigurationManager.ReadConfigInt(CConfigurationManager.Scope.User, sConfigKey + "\\" + Name, "sort_order", (int)SortOrder.Ascending);
				}
			}
		}
		// Save the settings to the registry
		//
		// sConfigKey is the full registry path to the settings to use
		// (e.g. "Allador\\SmartTag Organizer 4\\CustomerListView").
		public void SaveSettings(string sConfigKey)
		{
			if(sConfigKey != "")
			{
				CConfigurationManager.WriteConfigString(CConfigurationManager.Scope.User, sConfigKey + "\\" + Name, "col_widths", GetColWidths());
				CConfigurationManager.WriteConfigString(CConfigurationManager.Scope.User, sConfigKey + "\\" + Name, "col_order", GetColOrder());
				ListViewColumnSorter lvwColumnSorter = (ListViewColumnSorter)ListViewItemSorter;
				if(lvwColumnSorter != null)
				{
					CConfigurationManager.WriteConfigInt(CConfigurationManager.Scope.User, sConfigKey + "\\" + Name, "sort_column", lvwColumnSorter.SortColumn);
					CConfigurationManager.WriteConfigInt(CConfigurationManager.Scope.User, sConfigKey + "\\" + Name, "sort_order", (int)lvwColumnSorter.Order);
				}
			}
		}
		#endregion

		#region ViewSettings
		// Get the View settings for this ListView
		//
		// The sort column/order and the group by column will be set.  If the ListViewItemSorter		//
		// property is non-null, that will be used for the sorting column and order.  Otherwise (and	//
		// for columns without sorting capability like the Image for the program view), the sort	//
		// settings will need to be set by the calling code.
		// 
		// The name needs to be set by the caller as well.
		public ViewSettings GetViewSettings(string sName)
		{
			ViewSettings viewSettings = new ViewSettings();
			viewSettings.Name = sName;
			viewSettings.ColumnWidths = GetColWidths();
			viewSettings.ColumnOrder = GetColOrder();
			viewSettings.GroupByColumn = GroupByColumn;
			ListViewColumnSorter lvwColumnSorter = (ListViewColumnSorter)ListViewItemSorter;
			if(lvwColumnSorter != null)
			{
				viewSettings.SortColumn = lvwColumnSorter.SortColumn;
				viewSettings.SortOrder = lvwColumnSorter.Order;
			}
			else
			{
				viewSettings.SortOrder = System.Windows.Forms.SortOrder.None;
			}
			return viewSettings;
		}

		/// <summary>
		/// A serializable snapshot of a list's layout. The parameterless constructor leaves
		/// GroupByColumn at 0, so applying a default instance groups by the first column.
		/// </summary>
		[System.Serializable]
		public class ViewSettings
		{
			public string ColumnWidths
			{
				get { return m_sColumnWidths; }
				set { m_sColumnWidths = value; }
			}

			public string ColumnOrder
			{
				get { return m_sColumnOrder; }
				set { m_sColumnOrder = value; }
			}

			public int SortColumn
			{
				get { return m_nSortColumn; }
				set { m_nSortColumn = value; }
			}

			public SortOrder SortOrder
			{
				get { return m_eSortOrder; }
				set { m_eSortOrder = value; }
			}

			public int GroupByColumn
			{
				get { return m_nGroupByColumn; }
				set { m_nGroupByColumn = value; }
			}

			public string Name
			{
				get { return m_sName; }
				set { m_sName = value; }
			}

			private string m_sColumnWidths;
			private string m_sColumnOrder;
			private int m_nSortColumn;
			private SortOrder m_eSortOrder = SortOrder.Ascending;
			private int m_nGroupByColumn;
			private string m_sName;

			public ViewSettings()
			{ }

			public ViewSettings(string sName, int nSortColumn, SortOrder eSortOrder, int nGroupByColumn, string sColumnsWidths, string sColumnOrder)
			{
				Name = sName;
				SortColumn = nSortColumn;
				SortOrder = eSortOrder;
				GroupByColumn = nGroupByColumn;
				ColumnWidths = sColumnsWidths;
				ColumnOrder = sColumnOrder;
			}

			/// <summary>
			/// Returning Name lets a list box or combo box holding ViewSettings show the view
			/// names.
			/// </summary>
			override public string ToString()
			{
				return(Name);
			}
		}
		// Use the ViewSettings specified
		//
		// If the sorting column is out of range, the first column will be used.
		// If the group by column is out of range, an out of range exception will be thrown.
		//
		// Note: The sorting order will be set first if EnableSorting is set or it is not set to 
		// not sort the groups.  If you still have problems with the groups you will
		// need to resort after this function call. e.g.
		// lvNames.ApplyViewSettings(GetCurrentNamesViewSettings());
		// lvNames.Sort();
		public void ApplyViewSettings(ViewSettings viewSettings)
		{
			// A null width or order string throws when it is split.
			SetColWidths(viewSettings.ColumnWidths);
			SetColOrder(viewSettings.ColumnOrder);
			ListViewColumnSorter lvwColumnSorter = (ListViewColumnSorter)ListViewItemSorter;
			if(lvwColumnSorter != null)
			{
				lvwColumnSorter.SortColumn = viewSettings.SortColumn < Columns.Count ? viewSettings.SortColumn : 0;
				lvwColumnSorter.Order = viewSettings.SortOrder;
			}
			// Grouping runs last. With sorting enabled and a group column other than -1, GroupBy
			// switches the sort column to the group column, replacing the sort column set above.
			GroupBy(viewSettings.GroupByColumn);
		}
		#endregion

		#region helper functions
		// get a string of the column widths
		public string GetColWidths()
		{
			// This builds, for example, "120;80;200" for three columns, with no trailing
			// separator. A list with no columns gives an empty string.
			string sColWidths = "";
			int i = 0;
			foreach(ColumnHeader header in Columns)
			{
				i++;
				if(i < Columns.Count)
				{
					sColWidths += header.Width.ToString() + ";";
				}
				else
				{
					sColWidths += header.Width.ToString();
				}
			}
			return sColWidths;
		}
		// Set the column widths of all the columns
		// Expects the column widths delimited by semi-colons
		// Any widths not specified will be left as is
		public void SetColWidths(string sColWidths)
		{
			// An empty string splits into one empty entry, which is skipped, so nothing changes.
			// Entries beyond the column count are ignored. Non-numeric text makes Convert.ToInt32
			// throw FormatException.
			string[] sWidths = sColWidths.Split(new char[]{';'});
			for(int i = 0; i < Columns.Count && i < sWidths.Length; i++)
			{
				if(sWidths[i] != "")
				{
					Columns[i].Width = Convert.ToInt32(sWidths[i]);
				}
			}
		}

		// Get a list of the current display order of the columns
		// return a semi-colon delimited string of the current column orders
		public string GetColOrder()
		{
			// Each column's DisplayIndex is listed in Columns order. For example, "2;0;1" means
			// column 0 is shown third, column 1 first and column 2 second.
			string sColOrder = "";
			int i = 0;
			foreach(ColumnHeader header in Columns)
			{
				i++;
				if(i < Columns.Count)
				{
					sColOrder += header.DisplayIndex.ToString() + ";";
				}
				else
				{
					sColOrder += header.DisplayIndex.ToString();
				}

			}
			return sColOrder;
		}
		// Set the order of the columns
		// Expects the order specified delimited by semi-colons
		// Any column indices not specified will be left as is
		public void SetColOrder(string sColOrder)
		{
			string[] sOrder = sColOrder.Split(new char[]{';'});
			for(int i=0; i < Columns.Count && i < sOrder.Length; i++)
			{
				if(sOrder[i] != string.Empty)
				{
					// Setting one DisplayIndex shifts the other columns, so entries take effect in
					// column order.
					int nOrder = Convert.ToInt32(sOrder[i]);
					if(nOrder < Columns.Count)
					{
						Columns[i].DisplayIndex = nOrder;
					}
				}
			}
		}
		#endregion

		#region Sorting
		protected void CListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ListViewColumnSorter lvwColumnSorter = (ListViewColumnSorter)ListViewItemSorter;
			if(lvwColumnSorter != null)
			{
				// Clicking the sorted column again toggles its order. Clicking another column
				// starts that column ascending.
				if(lvwColumnSorter.SortColumn == e.Column)
				{
					lvwColumnSorter.ToggleSortOrder();
				}
				else
				{
					lvwColumnSorter.SortColumn = e.Column;
					lvwColumnSorter.Order = SortOrder.Ascending;
				}
				// If the list is grouped by the sort column, the groups are dropped and rebuilt
				// after the sort so they follow the new order. Otherwise items leave their groups
				// for the sort and return to the existing groups, which keeps the group order and
				// reorders items only within each group.
				if(GroupByColumn != -1)
				{
					if(SortColumn == GroupByColumn)
					{
						Groups.Clear();
					}
					else
					{
						UnGroup();
					}
				}

				// Perform the sort on the items
				Sort();

				// Re-group if we were grouped
				if(GroupByColumn != -1)
				{
					if(SortColumn == GroupByColumn)
					{
						// The column is unchanged, so GroupBy keeps the order just toggled and
						// sorts again before rebuilding the groups.
						GroupBy(GroupByColumn);
					}
					else
					{
						ReGroupItems(GroupByColumn);
					}
				}

				// set the column image
				SetColumnImage();

				// Ensure that the first selected item
				// is visible
				if(SelectedIndices.Count > 0)
				{
					EnsureVisible(SelectedIndices[0]);
				}
			}		
		}

		public void SetColumnImage()
		{
			ListViewColumnSorter lvwColumnSorter = (ListViewColumnSorter)ListViewItemSorter;
			if(lvwColumnSorter != null)
			{
				int nColumn = lvwColumnSorter.SortColumn;
				foreach(ColumnHeader header in Columns)
				{
					if(header.Index == nColumn)
					{
						// Index 2 is shown for Descending, and both Ascending and None show index
						// 1. Every other header gets -1, which means no image.
						header.ImageIndex = lvwColumnSorter.Order == SortOrder.Descending ? 2 : 1;
					}
					else
					{
						header.ImageIndex = -1;
					}
				}
			}
		}
		#endregion

		#region Delegates and Events
		public delegate void SelectedIndexChangingEventHandler(
		   object sender, ItemChangingEventArgs e);
		[Category( "Behavior" )]
		[DisplayName( "SelectedIndexChanging" )]
		public event SelectedIndexChangingEventHandler SelectedIndexChanging;
		public delegate void FocusedIndexChangingEventHandler(
		   object sender, ItemChangingEventArgs e);
		[Category( "Behavior" )]
		[DisplayName( "FocusedIndexChanging" )]
		public event FocusedIndexChangingEventHandler FocusedIndexChanging;
		#endregion

		public const int WM_USER = 0x0400;
		public const int WM_NOTIFY = 0x004E;
		public const int OCM__BASE = WM_USER + 0x1c00;
		/// <summary>
		/// Worked values: OCM__BASE is 0x0400 + 0x1c00 = 0x2000, so OCM_NOTIFY is 0x204E.
		/// LVN_ITEMCHANGING is -100.
		/// </summary>
		public const int OCM_NOTIFY = OCM__BASE  + WM_NOTIFY;
		public const int LVN_FIRST = (0-100);
		public const int LVN_ITEMCHANGING = LVN_FIRST - 0;
		public const int LVIF_STATE = 0x0008;
		public const int LVIS_FOCUSED = 0x0001;
		public const int LVIS_SELECTED = 0x0002;

		// Note that these are all from the Platform SDK but the
		// constants that are documented in the Platform SDK aren't
		// always seen with the same name over here in WinUser.h.
		// Don't ask.
		private const int LVM_SETEXTENDEDLISTVIEWSTYLE = (0x1000 + 54);
		private const int LVS_EX_SUBITEMIMAGES = 0x00000002;
		private const int LVM_SETITEM = (0x1000 + 76);
		private const int LVM_GETITEM = (0x1000 + 5);
		private const int LVM_SETITEMSTATE = (0x1000 + 43);
		private const int LVIF_TEXT = 0x0001;
		private const int LVIF_IMAGE = 0x0002;
		private const int LVIF_PARAM = 0x0004;
		private const int LVIF_INDENT = 0x0010;
		private const int LVIF_NORECOMPUTE = 0x0800;

		#region Structures
#pragma warning disable 0649
		/// <summary>
		/// This is passed by reference to SendMessage, so the field order is the layout the native
		/// control reads and writes. Reordering the fields corrupts the message.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		private struct LVITEM
		{
			public int mask;
			public int iItem;
			public int iSubItem;
			public int state;
			public int stateMask;
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
			public String pszText;
			public int cchTextMax;
			public int iImage;
			public int lParam;
			public int iIndent;
			// _WIN32_IE >= 0x0300
			public int iGroupId;
			public int cColumns;
			public IntPtr puColumns;
		};

		/// <summary>
		/// This is read straight from a notification's lParam. Every list view notification starts
		/// with this header.
		/// </summary>
		public struct NMHDR
		{//Information about a notification message
			public IntPtr hwndFrom;
			public IntPtr idFrom;
			public int code;
		};
		
		public struct NMLISTVIEW {
			public NMHDR hdr;
			public int iItem;
			public int iSubItem;
			public int uNewState;
			public int uOldState;
			public int uChanged;
			public POINT ptAction;
			public IntPtr lParam;
		};

		public struct POINT
		{
			public int x;
			public int y;
		}
#pragma warning restore 0649
		#endregion

		/// <summary>
		/// Reflected list view notifications arrive here. Setting Result to 1 and returning without
		/// the base handler makes the native control reject a cancelled change, so that change
		/// never happens.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if(m.Msg == OCM_NOTIFY)
			{
				NMHDR hdr = (NMHDR)m.GetLParam(typeof(NMHDR));
				if(hdr.code == LVN_ITEMCHANGING)
				{
					// NMLISTVIEW begins with NMHDR, so once the code is known, the same lParam is
					// read again as the larger structure.
					NMLISTVIEW lv = (NMLISTVIEW)m.GetLParam(typeof(NMLISTVIEW));
					// Only state changes can be cancelled here. Text, image and parameter changes
					// go straight to the base handler.
					if((lv.uChanged & LVIF_STATE) != 0)
					{
						int itemIndex = lv.iItem;
						bool oldStateFocused = (lv.uOldState & LVIS_FOCUSED) == 
							LVIS_FOCUSED;
						bool newStateFocused = (lv.uNewState & LVIS_FOCUSED) == 
							LVIS_FOCUSED;
						bool oldStateSelected = (lv.uOldState & LVIS_SELECTED) == 
							LVIS_SELECTED;
						bool newStateSelected = (lv.uNewState & LVIS_SELECTED) == 
							LVIS_SELECTED;
						ItemChangingEventArgs e =
							new ItemChangingEventArgs(itemIndex, oldStateFocused, 
							newStateFocused, oldStateSelected, newStateSelected);
						// One notification raises at most one event. If selection and focus change
						// together, only SelectedIndexChanging fires. If neither changes, no event
						// fires and Cancel stays false.
						if(oldStateSelected != newStateSelected)
						{
							OnSelectedIndexChanging(e);
						}
						else if(oldStateFocused != newStateFocused)
						{
							OnFocusedIndexChanging(e);
						}
						if(e.Cancel)
						{
							m.Result = new IntPtr(1);
							return;
						}
					}
				}
			}
			base.WndProc(ref m);
		}

		protected virtual void OnSelectedIndexChanging(
			ItemChangingEventArgs e)
		{
			if(SelectedIndexChanging != null)
				SelectedIndexChanging(this, e);
		}

		protected virtual void OnFocusedIndexChanging(
			ItemChangingEventArgs e)
		{
			if(FocusedIndexChanging != null)
				FocusedIndexChanging(this, e);
		}

		#region Selection
		/// <summary>
		/// With MultiSelect briefly off, selecting the item replaces the whole selection, and the
		/// previous setting is restored afterwards. These changes go through LVN_ITEMCHANGING, so
		/// SelectedIndexChanging handlers can cancel them.
		/// </summary>
		public void SelectItem(int nIndex, bool bExclusive)
		{
			if(bExclusive && MultiSelect)
			{
				bool bMultiSel = MultiSelect;
				MultiSelect = false;
				Items[nIndex].Selected = true;
				Items[nIndex].Focused = true;
				MultiSelect = bMultiSel;
			}
			else
			{
				Items[nIndex].Selected = true;
				Items[nIndex].Focused = true;
			}
			EnsureVisible(nIndex);
		}

		// Select all the items
		public void SelectAllItems()
		{
			foreach(ListViewItem item in Items)
			{
				item.Selected = true;
			}
		}

		// Deselect all the selected items
		public void DeselectAllItems()
		{
			SelectedItems.Clear();
		}

		// Check (or uncheck) all the items
		public void CheckAllItems(bool bCheck)
		{
			foreach(ListViewItem item in Items)
			{
				item.Checked = bCheck;
			}
		}

		// Get the index of a specified column
		//
		public int GetColumnIndex(string sColumnName)
		{
			// This matches the column Name, not its header text. The first match wins, and -1
			// means no column has that name.
			int nColumnIndex = -1;
			foreach(ColumnHeader col in Columns)
			{
				if(col.Name == sColumnName)
				{
					nColumnIndex = col.Index;
					break;
				}
			}
			return nColumnIndex;
		}

		// Get the index of a specified column
		//
		public int GetColumnIndexByText(string sText)
		{
			// The header text must match exactly, case included. Returns -1 when no column
			// matches.
			int nColumnIndex = -1;
			foreach(ColumnHeader col in Columns)
			{
				if(col.Text == sText)
				{
					nColumnIndex = col.Index;
					break;
				}
			}
			return nColumnIndex;
		}
		#endregion

		#region SubItem images
		// enable the subitem images
		public void EnableSubItemImages()
		{
			// Reading Handle creates the native control if needed. Mask and value are both
			// LVS_EX_SUBITEMIMAGES, so only that style bit changes.
			SendMessage(
			  Handle,LVM_SETEXTENDEDLISTVIEWSTYLE, LVS_EX_SUBITEMIMAGES,
			  LVS_EX_SUBITEMIMAGES);
		}

		/// <summary>
		/// The image is stored only in the native control, not in the ListViewItem, so it is lost
		/// if the handle is recreated. GetSubItemImage reads it back from the same place.
		/// </summary>
		public void SetSubItemImage(int itemIndex, int subItemIndex, int imageIndex)
		{
			// Using the SubItem.ImageIndex.set property causes the LV to be invalidated
			// so use the api method instead
			LVITEM lvi = new LVITEM();

			lvi.mask = LVIF_IMAGE;
			lvi.iItem = itemIndex;
			lvi.iSubItem = subItemIndex;
			lvi.iImage = imageIndex;

			SendMessageLVI(this.Handle, LVM_SETITEM, 0, ref lvi);
		}

		public void SetSubItemImage(ListViewItem lvItem, int subItemIndex, int imageIndex)
		{
			SetSubItemImage(lvItem.Index, subItemIndex, imageIndex);
		}

		public int GetSubItemImage(int itemIndex, int subItemIndex)
		{
			LVITEM lvi = new LVITEM();
			lvi.mask = LVIF_IMAGE;
			lvi.iItem = itemIndex;
			lvi.iSubItem = subItemIndex;
			// The field is preset so that -1 comes back if the control does not fill it.
			lvi.iImage = -1;
			SendMessageLVI(this.Handle, LVM_GETITEM, 0, ref lvi);
			return lvi.iImage;
		}

		public int GetSubItemImage(ListViewItem lvItem, int subItemIndex)
		{
			return GetSubItemImage(lvItem.Index, subItemIndex);
		}
		#endregion

		#region Grouping
		/// <summary>
		/// Passing -1 clears the groups and returns 0. Groups are keyed and titled by the subitem
		/// text and created in item order, so after the sort they appear in sort order. Returns the
		/// number of groups created.
		/// </summary>
		public int GroupBy(int nColumnIndex)
		{
			SuspendLayout();
			int nNumGroups = 0;
			if(nColumnIndex == -1)
			{
				Groups.Clear();
				m_nGroupByColumn = nColumnIndex;
			}
			else if(nColumnIndex < Columns.Count)
			{
				Groups.Clear();

				// Group by implies we should sort by that column
				if(EnableSorting)
				{
					// Regrouping by the current sort column keeps its order. A new column starts
					// ascending.
					if(nColumnIndex != SortColumn)
					{
						Order = SortOrder.Ascending;
					}
					SortColumn = nColumnIndex;
					Sort();
					SetColumnImage();
				}


				foreach(System.Windows.Forms.ListViewItem item in Items)
				{
					// Determine the group for this item
					string sGroup = item.SubItems[nColumnIndex].Text;

					// Look to see if we have an existing group that matches
					// this item's listview column value
					ListViewGroup lvGroup = Groups[sGroup];
					if(lvGroup == null)
					{
						// need a new group based on this item
						lvGroup = Groups.Add(sGroup, sGroup);
						nNumGroups++;
					}

					// Assign the ListViewItem to this group
					item.Group = lvGroup;
				}
				m_nGroupByColumn = nColumnIndex;
			}
			else
			{
				throw new System.ArgumentOutOfRangeException("nColumnIndex");
			}
			ResumeLayout();
			return nNumGroups;
		}

		public int GroupByColumn
		{
			get { return m_nGroupByColumn; }
		}
		private int m_nGroupByColumn = -1;

		// Remove the items from their groups
		private void UnGroup()
		{
			foreach(System.Windows.Forms.ListViewItem item in Items)
			{
			       item.Group = null;
			}
		}

		/// <summary>
		/// The group order stays as it was first built. A value not seen before gets a new group
		/// added at the end.
		/// </summary>
		private void ReGroupItems(int nColumnIndex)
		{
			// Put the items back into the groups
			// The only difference is we don't remove empty groups
			foreach(System.Windows.Forms.ListViewItem item in Items)
			{
				// Determine the group for this item
				string sGroup = item.SubItems[nColumnIndex].Text;

				// Look to see if we have an existing group that matches
				// this item's listview column value
				ListViewGroup lvGroup = Groups[sGroup];
				if(lvGroup == null)
				{
					// need a new group based on this item
					lvGroup = Groups.Add(sGroup, sGroup);
				}

				// Assign the ListViewItem to this group
				item.Group = lvGroup;
			}
		}
		#endregion

		#region Searching
		/// <summary>
		/// This is a case-insensitive substring match over every subitem, starting after the
		/// focused item and wrapping. For example, with 5 items and item 4 focused, the search
		/// starts at 5 % 5 = 0. An empty string returns false and leaves the selection alone. An
		/// empty list never enters the loop, so the modulo never divides by zero.
		/// </summary>
		public bool SearchString(string sSearchString)
		{
			bool bFoundItem = false;
			m_sSearchString = sSearchString.ToLower();
			int selectIndex = -1;
			if(m_sSearchString != string.Empty)
			{
				// Start the search after the current item
				if(FocusedItem != null)
				{
					selectIndex = FocusedItem.Index;
				}
				selectIndex++;
				int n = 0;
				while(!bFoundItem && n < Items.Count)
				{
					// Wrap around to the beginning
					selectIndex %= Items.Count;
					for(int i=0; i<Items[selectIndex].SubItems.Count; i++)
					{
						if(Items[selectIndex].SubItems[i].Text.ToLower().Contains(m_sSearchString))
						{
							bFoundItem = true;
							SelectItem(selectIndex, true);
							EnsureVisible(selectIndex);
						}
					}
					if(!bFoundItem)
					{
						selectIndex++;
						n++;
					}
				}
				if(n >= Items.Count)
				{
					// Not found
					selectIndex = -1;
				}
			}
			return bFoundItem;
		}

		public bool SearchNext()
		{
			return SearchString(m_sSearchString);
		}
		/// <summary>
		/// This is static, so it is shared by every CListView, and SearchNext repeats the last
		/// search made on any list.
		/// </summary>
		private static string m_sSearchString = string.Empty;
		#endregion
	}
}
