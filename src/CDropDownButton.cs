using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Allador.Windows.Controls
{
	/*-----------------------------------------------------
	This button can be set to draw the dropdown.
	Set this with the DrawDropDownButton property.
	-----------------------------------------------------*/
	public class CDropDownButton : System.Windows.Forms.Button
	{
		public CDropDownButton()
		{
			InitializeComponent();
			// The owner-draw choice is made once, here, and does not follow later changes to the
			// visual style settings.
			SetOwnerDrawMode();
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// The base button paints first, so the themed arrow is drawn on top of it across the
			// whole client area.
			base.OnPaint(pe);
			if(m_bUseOwnerDraw)
			{
				// Draw the dropdown
				ComboBoxRenderer.DrawDropDownButton(pe.Graphics, ClientRectangle, Enabled ? System.Windows.Forms.VisualStyles.ComboBoxState.Normal : System.Windows.Forms.VisualStyles.ComboBoxState.Disabled);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			components = new System.ComponentModel.Container();
		}
		#endregion

		private void SetOwnerDrawMode()
		{
			// Draw our own dropdown for visual styles compatibility in Vista
			m_bUseOwnerDraw = IsWindowsVistaOrHigher() && ComboBoxRenderer.IsSupported;
		}

		private bool IsWindowsVistaOrHigher()
		{
			Version vista = new Version(6, 0);
			// Windows Vista reports NT version 6.0, so any NT system at 6.0 or later passes this
			// check.
			return ((Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version >= vista));
		}

		private bool m_bUseOwnerDraw;
		private System.ComponentModel.IContainer components;
	}
}
