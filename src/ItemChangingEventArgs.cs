/*
 * Carries one list view item's index with its focus and selection state before and after a pending
 * change. CListView builds it from an item-changing notification, raises SelectedIndexChanging or
 * FocusedIndexChanging, and blocks the change when a handler sets the inherited Cancel.
 */
using System;
using System.ComponentModel;

namespace Allador.Windows.Controls
{
	public class ItemChangingEventArgs : CancelEventArgs
	{
		private int m_nIndex;
		private bool m_bOldStateFocused;
		private bool m_bNewStateFocused;
		private bool m_bOldStateSelected;
		private bool m_bNewStateSelected;

		/// <summary>
		/// All five values are fixed here, so Cancel is the only member a handler can set.
		/// </summary>
		public
			ItemChangingEventArgs(int index, bool bOldStateFocused,
			bool bNewStateFocused, bool bOldStateSelected,
			bool bNewStateSelected)
		{
			m_nIndex = index;
			m_bOldStateFocused = bOldStateFocused;
			m_bNewStateFocused = bNewStateFocused;
			m_bOldStateSelected = bOldStateSelected;
			m_bNewStateSelected = bNewStateSelected;
		}

		public int Index
		{
			get { return m_nIndex; }
		}

		public bool OldStateFocused
		{
			get { return m_bOldStateFocused; }
		}

		public bool NewStateFocused
		{
			get { return m_bNewStateFocused; }
		}

		public bool OldStateSelected
		{
			get { return m_bOldStateSelected; }
		}

		public bool NewStateSelected
		{
			get { return m_bNewStateSelected; }
		}
	}
}
