using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

namespace Allador.Windows.Controls
{
	/*-------------------------------------------------
	This class is an implementation of the 'IComparer' 
	interface
	-------------------------------------------------*/
	public class ListViewColumnSorter : IComparer
	{
		#region Properties
		public int SortColumn
		{
			set
			{
				m_nSortColumn = value;
			}
			get
			{
				return m_nSortColumn;
			}
		}
		public SortOrder Order
		{
			set
			{
				m_eSortOrder = value;
			}
			get
			{
				return m_eSortOrder;
			}
		}
		#endregion

		#region Constructor
		public ListViewColumnSorter()
		{
			m_nSortColumn = 0;
			m_eSortOrder = SortOrder.Ascending;
			ObjectCompare = new CaseInsensitiveComparer();
		}
		#endregion

		#region Member variables
		private int m_nSortColumn;
		private SortOrder m_eSortOrder;
		private CaseInsensitiveComparer ObjectCompare;
		#endregion

		#region member functions
		/// <summary>
		/// None stays None. Only Ascending and Descending flip.
		/// </summary>
		public SortOrder ToggleSortOrder()
		{
		   // Determine what the last sort order was and change it.
			if(m_eSortOrder == SortOrder.Ascending)
			{
				m_eSortOrder = SortOrder.Descending;
			}
			else if(m_eSortOrder == SortOrder.Descending)
			{
				m_eSortOrder = SortOrder.Ascending;
			}
			return m_eSortOrder;
		}
		#endregion

		#region IComparer interface
		// This method is inherited from the IComparer interface.
		// It compares the two objects passed using a SortOrder.
		// Return -1 if the first item has a lower sort order.
		// Return 1 if the first item has a higher sort order.
		// Return 0 if the item have the same sort order.
		public virtual int Compare(object x, object y) 
		{
			// With None, every pair compares equal, which leaves the order to the sort routine.
			if(m_eSortOrder != SortOrder.None)
			{
				// Compare the two items

				ListViewItem listviewX, listviewY;

				// Cast the objects to be compared to ListViewItem objects
				listviewX = (ListViewItem)x;
				listviewY = (ListViewItem)y;

				int c;

				// The column type comes from ColumnHeader.Tag. A null Tag or an unlisted type
				// falls back to a case-insensitive string compare, and a Tag that is not a Type
				// throws InvalidCastException.
				System.Type itemType = (System.Type)listviewX.ListView.Columns[m_nSortColumn].Tag;
				if(itemType == typeof(DateTime))
				{
					// Date comparison
					DateTime dtX = DateTime.MinValue;
					DateTime dtY = DateTime.MinValue;
					// Text that fails to parse becomes DateTime.MinValue and sorts before every
					// valid date when ascending. Parsing uses the current culture.
					DateTime.TryParse(listviewX.SubItems[m_nSortColumn].Text, out dtX);
					DateTime.TryParse(listviewY.SubItems[m_nSortColumn].Text, out dtY);
					c = DateTime.Compare(dtX, dtY);
				}
				else if(itemType == typeof(int) || itemType == typeof(Int64) || itemType == typeof(short) || itemType == typeof(double) || itemType == typeof(decimal))
				{
					// Numeric comparison
					decimal nX = -1;
					decimal nY = -1;
					// On failure TryParse overwrites the -1 with 0, so blank or non-numeric text
					// sorts as zero.
					decimal.TryParse(listviewX.SubItems[m_nSortColumn].Text, out nX);
					decimal.TryParse(listviewY.SubItems[m_nSortColumn].Text, out nY);
					c = decimal.Compare(nX, nY);
				}
				else if(itemType == typeof(System.Drawing.Image))
				{
					if(m_nSortColumn == 0)
					{
						// The first column holds the item's Large image
						c = listviewX.ImageIndex - listviewY.ImageIndex;
					}
					else
					{
						// The other columns hold the item's small image
						CListView lv = (CListView)listviewX.ListView;
						c = lv.GetSubItemImage(listviewX.Index, m_nSortColumn) - lv.GetSubItemImage(listviewY.Index, m_nSortColumn);
					}
				}
				else
				{
					// String comparison
					// Compare the two items
					c = ObjectCompare.Compare(listviewX.SubItems[m_nSortColumn].Text, listviewY.SubItems[m_nSortColumn].Text);
				}

				// Calculate correct return value based on object comparison
				if(m_eSortOrder == SortOrder.Ascending)
				{
					// Ascending sort is selected, return normal result of compare operation
					return c;
				}
				else if (m_eSortOrder == SortOrder.Descending)
				{
					// Descending sort is selected, return negative result of compare operation
					return (-c);
				}
			}

			// Return '0' to indicate they are equal
			return 0;
		}
		#endregion	
	}
}
