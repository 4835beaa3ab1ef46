/*
 * Tests CListView through a subclass that exposes its protected column-click and window-procedure
 * hooks. MakeList builds a details list whose column types come from the header Tag, and it
 * creates the native handle before any test code runs. Settings tests write under a random key for
 * each instance, and Dispose deletes it; xUnit makes a new class instance for each test, so tests
 * don't share stored layouts. The message test builds a native notification block by hand and
 * checks which event is raised and what the control answers.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Allador.Windows.Controls.Tests
{
	public class CListViewTests : IDisposable
	{
		/// <summary>
		/// Raises a column click and sends a message the way the native list view does.
		/// </summary>
		class TestListView : CListView
		{
			/// <summary>
			/// This calls OnColumnClick directly, so the sort logic runs without a mouse or a
			/// native header click.
			/// </summary>
			public void ClickColumn(int nColumn)
			{
				OnColumnClick(new ColumnClickEventArgs(nColumn));
			}

			/// <summary>
			/// The message goes straight through WndProc with a zero wParam, and Result is returned
			/// so a test can read the control's answer. Handle must already exist, which MakeList
			/// makes sure of.
			/// </summary>
			public IntPtr Send(int nMsg, IntPtr lParam)
			{
				Message m = Message.Create(Handle, nMsg, IntPtr.Zero, lParam);
				WndProc(ref m);
				return m.Result;
			}
		}

		/// <summary>
		/// The "N" format gives 32 hex digits with no dashes, so each test instance gets a key of
		/// its own.
		/// </summary>
		private readonly string m_sConfigKey = "Allador.Tests\\" + Guid.NewGuid().ToString("N");

		public void Dispose()
		{
			// Passing false lets tests that never save finish without an exception when the key is
			// missing.
			Registry.CurrentUser.DeleteSubKeyTree("Software\\" + m_sConfigKey, false);
		}

		static TestListView MakeList(Type[] types, params string[][] rows)
		{
			TestListView lv = new TestListView { Name = "lv", View = View.Details, MultiSelect = true };
			for(int i = 0; i < types.Length; i++)
			{
				// Name ("col1") and Text ("Column 1") are different on purpose, so lookup by name
				// and lookup by text can be told apart.
				lv.Columns.Add(new ColumnHeader { Name = "col" + i, Text = "Column " + i, Tag = types[i] });
			}
			foreach(string[] row in rows)
			{
				lv.Items.Add(new ListViewItem(row));
			}
			// The handle is created here, so the native list exists before a test sends messages
			// through Send.
			lv.CreateControl();
			return lv;
		}

		static TestListView MakeList(params string[][] rows)
		{
			// By default the columns are string, int and string.
			return MakeList(new Type[] { typeof(string), typeof(int), typeof(string) }, rows);
		}

		static string[] Column(ListView lv, int nColumn)
		{
			return lv.Items.Cast<ListViewItem>().Select(item => item.SubItems[nColumn].Text).ToArray();
		}

		[Theory]
		[InlineData(typeof(string), "b;A;c", "A;b;c")]
		[InlineData(typeof(int), "10;9;-100", "-100;9;10")]
		[InlineData(typeof(long), "10;9;-100", "-100;9;10")]
		[InlineData(typeof(short), "10;9;-100", "-100;9;10")]
		[InlineData(typeof(double), "1.5;10;-2.25", "-2.25;1.5;10")]
		[InlineData(typeof(decimal), "1.5;10;-2.25", "-2.25;1.5;10")]
		[InlineData(typeof(DateTime), "1 March 2020;31 December 2019;15 January 2020", "31 December 2019;15 January 2020;1 March 2020")]
		public void ColumnClickSortsByTheColumnType(Type type, string sValues, string sSorted)
		{
			// Each value gets a filler first column, and the click sorts column 1 by the tagged
			// type. For int, "10;9;-100" comes out as "-100;9;10", where an ordinal text sort
			// would give "-100;10;9".
			TestListView lv = MakeList(new Type[] { typeof(string), type }, sValues.Split(';').Select(s => new[] { "x", s }).ToArray());
			lv.ClickColumn(1);
			Assert.Equal(sSorted.Split(';'), Column(lv, 1));
		}

		[Fact]
		public void ColumnClickTogglesOrderAndShowsSortImage()
		{
			TestListView lv = MakeList(new[] { "a", "2", "z" }, new[] { "b", "10", "y" }, new[] { "c", "1", "x" });
			lv.ClickColumn(1);
			// A second click on the same column flips it to descending, so 2, 10, 1 ends up as 10,
			// 2, 1.
			lv.ClickColumn(1);
			Assert.Equal(new[] { "10", "2", "1" }, Column(lv, 1));
			Assert.Equal(new[] { -1, 2, -1 }, lv.Columns.Cast<ColumnHeader>().Select(c => c.ImageIndex));
			// A click on a different column starts again at ascending.
			lv.ClickColumn(2);
			Assert.Equal(SortOrder.Ascending, lv.Order);
			Assert.Equal(new[] { "x", "y", "z" }, Column(lv, 2));
			Assert.Equal(new[] { -1, -1, 1 }, lv.Columns.Cast<ColumnHeader>().Select(c => c.ImageIndex));

			lv.ClickColumn(2);
			// Turning sorting off and on again keeps column 2 and the descending order left by the
			// two clicks.
			lv.EnableSorting = false;
			Assert.False(lv.EnableSorting);
			lv.EnableSorting = true;
			Assert.Equal(2, lv.SortColumn);
			Assert.Equal(SortOrder.Descending, lv.Order);
		}

		[Fact]
		public void SettingsRoundTripThroughTheRegistry()
		{
			TestListView lv = MakeList(new[] { "a", "1", "x" });
			lv.SetColWidths("50;60;70");
			lv.SetColOrder("2;0;1");
			// Two clicks leave column 1 descending, which the second list has to restore.
			lv.ClickColumn(1);
			lv.ClickColumn(1);
			lv.SaveSettings(m_sConfigKey);

			TestListView loaded = MakeList(new[] { "a", "1", "x" });
			loaded.LoadSettings(m_sConfigKey);
			Assert.Equal("50;60;70", loaded.GetColWidths());
			Assert.Equal("2;0;1", loaded.GetColOrder());
			Assert.Equal(1, loaded.SortColumn);
			Assert.Equal(SortOrder.Descending, loaded.Order);

			// An empty key does nothing
			loaded.LoadSettings("");
			Assert.Equal(SortOrder.Descending, loaded.Order);

			// A sort column past the column count falls back to 0
			lv.ClickColumn(2);
			lv.SaveSettings(m_sConfigKey);
			// This list has only two columns, so the saved sort column 2 is out of range. Load
			// falls back to 0 and overrides the 1 set just before.
			TestListView narrow = MakeList(new Type[] { typeof(string), typeof(string) }, new[] { "a", "b" });
			narrow.SortColumn = 1;
			narrow.LoadSettings(m_sConfigKey);
			Assert.Equal(0, narrow.SortColumn);
		}

		[Fact]
		public void ViewSettingsAndColumnHelpers()
		{
			TestListView lv = MakeList(new[] { "a", "1", "x" });
			// The middle entry is empty. The test only checks that the other list ends up with the
			// same width string, with columns 0 and 2 at 40 and 80.
			lv.SetColWidths("40;;80");
			lv.SetColOrder("1;2;0");
			lv.ClickColumn(2);
			lv.ClickColumn(2);
			CListView.ViewSettings settings = lv.GetViewSettings("view");
			// ToString gives back the name passed to GetViewSettings.
			Assert.Equal("view", settings.ToString());

			TestListView other = MakeList(new[] { "a", "1", "x" });
			other.ApplyViewSettings(settings);
			Assert.Equal(lv.GetColWidths(), other.GetColWidths());
			Assert.Equal(40, other.Columns[0].Width);
			Assert.Equal(80, other.Columns[2].Width);
			Assert.Equal("1;2;0", other.GetColOrder());
			Assert.Equal(2, other.SortColumn);
			Assert.Equal(SortOrder.Descending, other.Order);
			// -1 means not grouped, and lv was never grouped.
			Assert.Equal(-1, other.GroupByColumn);

			// GetColumnIndex matches Name and GetColumnIndexByText matches header Text,
			// case-sensitively. Each returns -1 when nothing matches.
			Assert.Equal(1, lv.GetColumnIndex("col1"));
			Assert.Equal(-1, lv.GetColumnIndex("Column 1"));
			Assert.Equal(2, lv.GetColumnIndexByText("Column 2"));
			Assert.Equal(-1, lv.GetColumnIndexByText("column 2"));
		}

		[Fact]
		public void GroupByGroupsAndSortsByTheColumn()
		{
			TestListView lv = MakeList(new[] { "b", "2", "y" }, new[] { "a", "1", "x" }, new[] { "c", "3", "x" }, new[] { "d", "4", "y" });
			// Column 2 holds y, x, x, y: two distinct values, so GroupBy returns 2 and sorts that
			// column ascending.
			Assert.Equal(2, lv.GroupBy(2));
			Assert.Equal(2, lv.SortColumn);
			Assert.Equal(new[] { "x", "x", "y", "y" }, Column(lv, 2));
			Assert.Equal(new[] { "x", "y" }, lv.Groups.Cast<ListViewGroup>().Select(g => g.Header));
			Assert.All(lv.Items.Cast<ListViewItem>(), item => Assert.Equal(item.SubItems[2].Text, item.Group.Header));

			// A click on another column keeps the items in their groups
			lv.ClickColumn(1);
			Assert.All(lv.Items.Cast<ListViewItem>(), item => Assert.Equal(item.SubItems[2].Text, item.Group.Header));

			// The list has columns 0 to 2 only, so 3 throws.
			Assert.Throws<ArgumentOutOfRangeException>(() => lv.GroupBy(3));
			// -1 removes the grouping and returns zero groups.
			Assert.Equal(0, lv.GroupBy(-1));
			Assert.Empty(lv.Groups);
			Assert.Equal(-1, lv.GroupByColumn);
		}

		[Fact]
		public void SelectionHelpers()
		{
			TestListView lv = MakeList(new[] { "a" }, new[] { "b" }, new[] { "c" });
			lv.CheckBoxes = true;
			lv.SelectItem(0, false);
			lv.SelectItem(2, false);
			Assert.Equal(new[] { 0, 2 }, lv.SelectedIndices.Cast<int>());
			lv.SelectItem(1, true);
			Assert.Equal(new[] { 1 }, lv.SelectedIndices.Cast<int>());
			Assert.True(lv.MultiSelect);
			Assert.Same(lv.Items[1], lv.FocusedItem);
			lv.SelectAllItems();
			Assert.Equal(3, lv.SelectedItems.Count);
			lv.DeselectAllItems();
			Assert.Empty(lv.SelectedItems);
			lv.CheckAllItems(true);
			Assert.Equal(3, lv.CheckedItems.Count);
			lv.CheckAllItems(false);
			Assert.Empty(lv.CheckedItems);
		}

		[Fact]
		public void SearchFindsTextAfterTheFocusedItemAndWraps()
		{
			TestListView lv = MakeList(new[] { "a", "1", "Apple" }, new[] { "b", "2", "pear" }, new[] { "c", "3", "apple pie" });
			// Matching ignores case and finds substrings. With nothing focused, the search starts
			// at item 0 and finds "Apple".
			Assert.True(lv.SearchString("APPLE"));
			Assert.Same(lv.Items[0], lv.FocusedItem);
			// SearchNext starts after the focused item, finds "apple pie" at 2, and then wraps
			// round to 0.
			Assert.True(lv.SearchNext());
			Assert.Equal(new[] { 2 }, lv.SelectedIndices.Cast<int>());
			Assert.True(lv.SearchNext());
			Assert.Equal(new[] { 0 }, lv.SelectedIndices.Cast<int>());
			Assert.False(lv.SearchString("banana"));
			// An empty string finds nothing and leaves the selection as it was.
			Assert.False(lv.SearchString(""));
			Assert.Equal(new[] { 0 }, lv.SelectedIndices.Cast<int>());
		}

		/// <summary>
		/// Cases, in order: an item going from nothing to selected and focused raises
		/// SelectedIndexChanging; an item already selected that gains focus raises
		/// FocusedIndexChanging; an unchanged state raises nothing; a change mask without
		/// LVIF_STATE raises nothing.
		/// </summary>
		[Theory]
		[InlineData(CListView.LVIF_STATE, 0, CListView.LVIS_SELECTED | CListView.LVIS_FOCUSED, "SelectedIndexChanging")]
		[InlineData(CListView.LVIF_STATE, CListView.LVIS_SELECTED, CListView.LVIS_SELECTED | CListView.LVIS_FOCUSED, "FocusedIndexChanging")]
		[InlineData(CListView.LVIF_STATE, CListView.LVIS_SELECTED, CListView.LVIS_SELECTED, "")]
		[InlineData(0, 0, CListView.LVIS_SELECTED, "")]
		public void ItemChangingNotificationRaisesTheFittingEvent(int nChanged, int nOldState, int nNewState, string sEvent)
		{
			TestListView lv = MakeList(new[] { "a" }, new[] { "b" });
			string sRaised = "";
			ItemChangingEventArgs args = null;
			// Both handlers cancel, so the control should answer with a nonzero result, which
			// keeps the native list from making the change.
			lv.SelectedIndexChanging += (s, e) => { sRaised += "SelectedIndexChanging"; args = e; e.Cancel = true; };
			lv.FocusedIndexChanging += (s, e) => { sRaised += "FocusedIndexChanging"; args = e; e.Cancel = true; };

			// Written at the native offsets: NMHDR is hwndFrom, idFrom (both pointer-sized) and
			// code, padded to 3 pointers; iItem, iSubItem, uNewState, uOldState, uChanged follow.
			int nHdr = 3 * IntPtr.Size, nSize = nHdr + 40 + IntPtr.Size;
			// The size covers the header and the fields written, plus room for the rest of the
			// notification structure.
			IntPtr lParam = Marshal.AllocHGlobal(nSize);
			try
			{
				// The whole block is zeroed first, so hwndFrom, idFrom and iSubItem read as zero.
				// nSize is a multiple of 4, so the 4-byte steps fill it exactly.
				for(int i = 0; i < nSize; i += 4)
					Marshal.WriteInt32(lParam, i, 0);
				Marshal.WriteInt32(lParam, 2 * IntPtr.Size, CListView.LVN_ITEMCHANGING);
				// iItem is set to 1, which args.Index has to report.
				Marshal.WriteInt32(lParam, nHdr, 1);
				Marshal.WriteInt32(lParam, nHdr + 8, nNewState);
				Marshal.WriteInt32(lParam, nHdr + 12, nOldState);
				Marshal.WriteInt32(lParam, nHdr + 16, nChanged);
				IntPtr result = lv.Send(CListView.OCM_NOTIFY, lParam);
				Assert.Equal(sEvent, sRaised);
				// The result is 1 exactly when an event ran and cancelled the change.
				Assert.Equal(sEvent != "" ? 1 : 0, result.ToInt32());
				if(args != null)
				{
					Assert.Equal(1, args.Index);
					Assert.Equal((nNewState & CListView.LVIS_FOCUSED) != 0, args.NewStateFocused);
					Assert.Equal((nOldState & CListView.LVIS_SELECTED) != 0, args.OldStateSelected);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(lParam);
			}
		}

		[Fact]
		public void SubItemImagesAreKeptPerItemAndSubItem()
		{
			TestListView lv = MakeList(new[] { "a", "1", "x" }, new[] { "b", "2", "y" });
			// Images are kept per item and sub-item. The index overloads and the ListViewItem
			// overloads reach the same entries.
			lv.EnableSubItemImages();
			lv.SetSubItemImage(0, 1, 2);
			lv.SetSubItemImage(lv.Items[1], 1, 1);
			lv.SetSubItemImage(1, 2, 0);
			Assert.Equal(2, lv.GetSubItemImage(0, 1));
			Assert.Equal(1, lv.GetSubItemImage(lv.Items[1], 1));
			Assert.Equal(0, lv.GetSubItemImage(1, 2));
		}

		[Fact]
		public void ImageColumnSortsBySubItemImageOrItemImage()
		{
			// Both columns are typed Image. Column 1 sorts by sub-item image (a=2, b=0, c=1 gives
			// b, c, a). Column 0 sorts by the item's ImageIndex (a=1, b=2, c=0 gives c, a, b) and
			// starts ascending, since it is a new column.
			Type[] types = { typeof(System.Drawing.Image), typeof(System.Drawing.Image) };
			TestListView lv = MakeList(types, new[] { "a", "a" }, new[] { "b", "b" }, new[] { "c", "c" });
			lv.Items[0].ImageIndex = 1;
			lv.Items[1].ImageIndex = 2;
			lv.Items[2].ImageIndex = 0;
			lv.SetSubItemImage(0, 1, 2);
			lv.SetSubItemImage(1, 1, 0);
			lv.SetSubItemImage(2, 1, 1);
			lv.ClickColumn(1);
			Assert.Equal(new[] { "b", "c", "a" }, Column(lv, 0));
			lv.ClickColumn(0);
			Assert.Equal(new[] { "c", "a", "b" }, Column(lv, 0));
		}
	}
}
