using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Allador.Windows.Controls
{
	/*----------------------------------------------------
	This is a panel with a gradient color.  Set the top
	and bottom colors with the GradientColorA and 
	GradientColorB properties.

	Other improvements include:
		- Flicker reduction
		- Borders
	----------------------------------------------------*/
	public class CPanel : System.Windows.Forms.Panel
	{
		#region Properties
		[Category( "Appearance" )]
		[DisplayName( "GradientColorA" )]
		public System.Drawing.Color GradientColorA
		{
			get { return m_GradientColorA; }
			// Each appearance setter repaints the panel at once.
			set { m_GradientColorA = value; Invalidate();}
		}

		[Category( "Appearance" )]
		[DisplayName( "GradientColorB" )]
		public System.Drawing.Color GradientColorB
		{
			get { return m_GradientColorB; }
			set { m_GradientColorB = value; Invalidate();}
		}


		[Category( "Appearance" )]
		[DisplayName( "BorderColor" )]
		public System.Drawing.Color BorderColor
		{
			get { return m_BorderColor; }
			set { m_BorderColor = value; Invalidate();}
		}

		[Category( "Appearance" )]
		[DisplayName( "BorderSides" )]
		public System.Windows.Forms.AnchorStyles BorderSides
		{
			get { return m_BorderSides; }
			set { m_BorderSides = value; Invalidate();}
		}
		#endregion

		#region member variables
		private System.Drawing.Size m_mPreviousSize;
		private System.ComponentModel.IContainer components;
		private System.Drawing.Color m_GradientColorA = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.WhiteSmoke);
		private System.Drawing.Color m_GradientColorB = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Silver);
		private System.Drawing.Color m_BorderColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.DarkGray);
		/// <summary>
		/// AnchorStyles is used here as a set of flags. None draws no border, and the default draws
		/// all four sides.
		/// </summary>
		private System.Windows.Forms.AnchorStyles m_BorderSides = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		#endregion

		public CPanel()
		{
			InitializeComponent();
			//	Set the flicker reduction
			//	AllPaintingInWmPaint:	we handle all the paint
			//	OptimizedDoubleBuffer:	use double buffering
			//	EnableNotifyMessage:	turn off the default background erase
			//
			//	Also, to eliminate the flicker when resizing, 
			//		we have to save the previous size
			m_mPreviousSize = Size;
			MakeFlickerFree();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CPanel
			// 
			this.Resize += new System.EventHandler(CPanel_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		private void MakeFlickerFree()
		{
			//	Set the flicker reduction
			//	AllPaintingInWmPaint:	we handle all the paint
			//	OptimizedDoubleBuffer:	use double buffering
			//	EnableNotifyMessage:	turn off the default background erase
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true); 
			SetStyle(ControlStyles.EnableNotifyMessage, true); 
		}

		protected override void OnNotifyMessage(System.Windows.Forms.Message m)
		{
			//Filter out the WM_ERASEBKGND message
			if(m.Msg != 0x14) 
			{
				base.OnNotifyMessage(m);
			} 
		}

		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			// Color equality also compares names, so only the named Transparent color brings back
			// the standard background. Otherwise the gradient in OnPaint is the only background
			// drawn.
			if(m_GradientColorA == Color.Transparent ||
				m_GradientColorB == Color.Transparent)
			{
				// Use the standard background
				base.OnPaintBackground(pe);
			}
		}


		protected override void OnPaint(PaintEventArgs pe)
		{
			// draw the fancy gradient
			if(ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
			{
				System.Drawing.Brush BkgBrush = new LinearGradientBrush(ClientRectangle, m_GradientColorA, m_GradientColorB, LinearGradientMode.Vertical);
				pe.Graphics.FillRectangle(BkgBrush, ClientRectangle);
				BkgBrush.Dispose();
				System.Drawing.Pen OutlinePen = new Pen(m_BorderColor);
				// Lines making up the rectangle
				if((m_BorderSides & AnchorStyles.Top) == AnchorStyles.Top)
				{
					// Lines end at Width - 1 and Height - 1, the last pixels inside the client
					// area. On a 100 by 40 panel the right edge is at x = 99 and the bottom edge
					// at y = 39.
					pe.Graphics.DrawLine(OutlinePen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y);
				}
				if((m_BorderSides & AnchorStyles.Bottom) == AnchorStyles.Bottom)
				{
					pe.Graphics.DrawLine(OutlinePen, ClientRectangle.X, ClientRectangle.Y + ClientRectangle.Height - 1, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y + ClientRectangle.Height - 1);
				}
				if((m_BorderSides & AnchorStyles.Left) == AnchorStyles.Left)
				{
					pe.Graphics.DrawLine(OutlinePen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.X, ClientRectangle.Y + ClientRectangle.Height - 1);
				}
				if((m_BorderSides & AnchorStyles.Right) == AnchorStyles.Right)
				{
					pe.Graphics.DrawLine(OutlinePen, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y + ClientRectangle.Height - 1);
				}
				OutlinePen.Dispose();
			}

			// The base call comes last, so Paint handlers draw over the gradient and the borders.
			base.OnPaint(pe);
		}

		private void CPanel_Resize(object sender, EventArgs e)
		{
			// The gradient spans the whole client area, so any size change repaints all of it, not
			// only the newly exposed part.
			Invalidate();
			m_mPreviousSize = this.Size;
		}
	}
}
