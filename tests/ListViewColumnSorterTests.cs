/*
 * Tests ListViewColumnSorter on its own. Two items are compared in a throwaway one-column ListView
 * whose header Tag sets the comparison type.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace Allador.Windows.Controls.Tests
{
	public class ListViewColumnSorterTests
	{
		static int Compare(ListViewColumnSorter sorter, Type type, string sX, string sY)
		{
			ListView lv = new ListView();
			lv.Columns.Add(new ColumnHeader { Tag = type });
			return sorter.Compare(lv.Items.Add(sX), lv.Items.Add(sY));
		}

		[Fact]
		public void NoneComparesEqualAndDoesNotToggle()
		{
			ListViewColumnSorter sorter = new ListViewColumnSorter { Order = SortOrder.None };
			Assert.Equal(0, Compare(sorter, typeof(string), "a", "b"));
			// With no order set, every pair compares equal and toggling keeps None.
			Assert.Equal(SortOrder.None, sorter.ToggleSortOrder());
		}

		[Fact]
		public void UnparsableValueSortsAsZeroOrMinValue()
		{
			ListViewColumnSorter sorter = new ListViewColumnSorter();
			// "abc" isn't a number, so it is compared as 0: above -1 and below 1.
			Assert.True(Compare(sorter, typeof(int), "abc", "-1") > 0);
			Assert.True(Compare(sorter, typeof(int), "abc", "1") < 0);
			Assert.True(Compare(sorter, typeof(DateTime), "not a date", "2 January 0001") < 0);
			// An unparsable date counts as DateTime.MinValue, so it equals that value's string.
			Assert.Equal(0, Compare(sorter, typeof(DateTime), "not a date", DateTime.MinValue.ToString()));
		}
	}
}
