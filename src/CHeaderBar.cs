using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Allador.Windows.Controls
{
	//<summary>
	//Headerbar, as used in the Outlook suite of fame.
	//</summary>
	public class CHeaderBar : Control
	{
		//these are the custom colors, not necessarily stupid colors
		private Color m_CustomGradientColorA = Color.Silver;
		private Color m_CustomGradientColorB = Color.Black;
		//these are the Outlook 2003-colors
		private Color m_2003GradientColorA = Color.CornflowerBlue;
		private Color m_2003GradientColorB = Color.Navy;
		private Color m_2003ForeColor = Color.White;
		//these are the Outlook 2007-colors
		private Color m_2007GradientColorA = Color.FromArgb(227, 239, 255);
		private Color m_2007GradientColorB = Color.FromArgb(196, 221, 255);
		private Color m_2007GradientColorC = Color.FromArgb(173, 209, 255);
		private Color m_2007GradientColorD = Color.FromArgb(193, 219, 255);
		private Color m_2007ForeColor = Color.FromKnownColor(KnownColor.HotTrack);
		//generic rendering elements
		private Color m_BorderColor = Color.FromKnownColor(KnownColor.DarkGray);
		private RenderStyle m_RenderStyle = RenderStyle.Custom;
		private System.Windows.Forms.AnchorStyles m_BorderSides = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		private Image m_Image = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The last known size, used by the resize handler to invalidate only the changed strip.
		/// </summary>
		private System.Drawing.Size m_mPreviousSize;

		public CHeaderBar()
		{
			InitializeComponent();
			// Seeds the resize baseline so the first resize only invalidates the area that
			// changed.
			m_mPreviousSize = this.Size;

			//Set a default color for custom renderer
			ForeColor = Color.FromKnownColor(KnownColor.ControlText);
		}

		#region properties

		[Category("Appearance"), DisplayName("Text")]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				Invalidate();
			}
		}

		[Category("Appearance"), DisplayName("CustomGradientColorA")]
		public Color CustomGradientColorA
		{
			get
			{
				return m_CustomGradientColorA;
			}
			set
			{
				m_CustomGradientColorA = value;
				Invalidate();
			}
		}

		[Category("Appearance"), DisplayName("CustomGradientColorB")]
		public Color CustomGradientColorB
		{
			get
			{
				return m_CustomGradientColorB;
			}
			set
			{
				m_CustomGradientColorB = value;
				Invalidate();
			}
		}

		[Category("Appearance"), DisplayName("BorderColor")]
		public Color BorderColor
		{
			get
			{
				return m_BorderColor;
			}
			set
			{
				m_BorderColor = value;
				Invalidate();
			}
		}

		[Category("Appearance"), DisplayName("BorderSides")]
		public System.Windows.Forms.AnchorStyles BorderSides
		{
			get
			{
				return m_BorderSides;
			}
			set
			{
				m_BorderSides = value;
				Invalidate();
			}
		}

		[Category("Appearance"), DisplayName("Renderer")]
		public RenderStyle Renderer
		{
			get
			{
				return m_RenderStyle;
			}
			set
			{
				m_RenderStyle = value;
				Invalidate();
			}
		}

		//added this code to make the image get serialized properly, don't delete it! (thanks DevX)
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Appearance"), DisplayName("Image")]
		public Image Image
		{
			get
			{
				return m_Image;
			}
			set
			{
				m_Image = value;
				Invalidate();
			}
		}

		#endregion

		/// <summary>
		/// The background is left unpainted because OnPaint fills the whole client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			//do nothing, we're rendering this control from back to front	
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Brush b;

			// Renderer picks the fill; any value other than the two office styles falls through to
			// the custom gradient colors.
			switch (m_RenderStyle)
			{
				case RenderStyle.Outlook2003:
                    b = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, m_2003GradientColorA, m_2003GradientColorB, LinearGradientMode.Vertical);
					pe.Graphics.FillRectangle(b, ClientRectangle);
					b.Dispose();
					break;
				case RenderStyle.Outlook2007:
					Rectangle rcTopBound = ClientRectangle;
                    b = new System.Drawing.Drawing2D.LinearGradientBrush(rcTopBound, m_2007GradientColorA, m_2007GradientColorB, LinearGradientMode.Vertical);
					// The brush spans the full client height while only the top 15/32 is filled,
					// so the gradient is stretched over the whole bar. At a height of 32 the top
					// band covers rows 0 to 14.
					rcTopBound.Height = (ClientRectangle.Height * 15) / 32;
					pe.Graphics.FillRectangle(b, rcTopBound);
					b.Dispose();

					Rectangle rcBottomBound = ClientRectangle;
                    b = new System.Drawing.Drawing2D.LinearGradientBrush(rcBottomBound, m_2007GradientColorC, m_2007GradientColorD, LinearGradientMode.Vertical);
					// The bottom band starts at 12/32 of the height, so it overlaps the top band
					// and is painted over it. At a height of 32 it covers rows 12 to 31. Integer
					// division makes both cut points round down.
					rcBottomBound.Y += (ClientRectangle.Height * 12) / 32;
					rcBottomBound.Height -= (ClientRectangle.Height * 12) / 32;
					pe.Graphics.FillRectangle(b, rcBottomBound);
					b.Dispose();
					break;
				default:
                    b = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, m_CustomGradientColorA, m_CustomGradientColorB, LinearGradientMode.Vertical);
					pe.Graphics.FillRectangle(b, ClientRectangle);
					b.Dispose();
					break;
			}

			// Borders are drawn after the fill so they stay visible; each side is inset by one
			// pixel so the line lands on the last visible row or column.
			Pen p = new Pen(m_BorderColor);
			if ((m_BorderSides & AnchorStyles.Top) == AnchorStyles.Top)
			{
				pe.Graphics.DrawLine(p, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y);
			}
			if ((m_BorderSides & AnchorStyles.Bottom) == AnchorStyles.Bottom)
			{
				pe.Graphics.DrawLine(p, ClientRectangle.X, ClientRectangle.Y + ClientRectangle.Height - 1, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y + ClientRectangle.Height - 1);
			}
			if ((m_BorderSides & AnchorStyles.Left) == AnchorStyles.Left)
			{
				pe.Graphics.DrawLine(p, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.X, ClientRectangle.Y + ClientRectangle.Height - 1);
			}
			if ((m_BorderSides & AnchorStyles.Right) == AnchorStyles.Right)
			{
				pe.Graphics.DrawLine(p, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y + ClientRectangle.Height - 1);
			}
			p.Dispose();

			Color c;
			// Both office styles ignore ForeColor and use their own fixed text color; only the
			// custom style honors ForeColor.
			if (this.Renderer == RenderStyle.Outlook2007)
			{
				c = m_2007ForeColor;
			}
			else if (this.Renderer == RenderStyle.Outlook2003)
			{
				c = m_2003ForeColor;
			}
			else
			{
				c = this.ForeColor;
			}

			b = new SolidBrush(c);
			if (this.m_Image != null)
			{
				// With an image, the text starts after the image plus two 4-pixel gaps. For a
				// 16-pixel image the text begins at x = 24. Both text and image are centered
				// vertically.
				pe.Graphics.DrawString(this.Text, this.Font, b, m_Image.Width + 4 + 4, (this.ClientRectangle.Height - this.FontHeight) / 2);
				pe.Graphics.DrawImage(this.m_Image, 4, (this.ClientRectangle.Height - this.m_Image.Height) / 2f);
			}
			else
			{
				pe.Graphics.DrawString(this.Text, this.Font, b, 4, (this.ClientRectangle.Height - this.FontHeight) / 2);
			}
			b.Dispose();

			// Calling the base last lets Paint event handlers draw on top of the finished bar.
			base.OnPaint(pe);
		}

		private void HeaderBar_Resize(object sender, System.EventArgs e)
		{
			//determine direction we're going and invalidate the relevant areas
			//this is overdrawing a bit, but the previous strategies (invalidating the whole control) turned out
			//sluggish. this is, even when overdrawing some things a bit, a thousand times faster.
			//a change in height rescales the vertical gradient, so then the whole control is redrawn.
			if (this.Height != m_mPreviousSize.Height)
			{
				this.Invalidate();
			}
			else if (this.Width > m_mPreviousSize.Width)
			{
				//we have grown since the last resize event, invalidate the new area (+2 for AA purposes)
				System.Drawing.Rectangle Update = new System.Drawing.Rectangle(ClientRectangle.X + m_mPreviousSize.Width - 2, ClientRectangle.Y, Width - m_mPreviousSize.Width + 2, ClientRectangle.Height);

				this.Invalidate(Update);
			}
			else if (this.Width < m_mPreviousSize.Width)
			{
				//we have shrunk, reinvalidate the previous ending edge since it will often have changed
				System.Drawing.Rectangle Update = new System.Drawing.Rectangle(ClientRectangle.X + ClientRectangle.Width - 2, ClientRectangle.Y, 2, ClientRectangle.Height);

				this.Invalidate(Update);
			}

			//store for future reference
			m_mPreviousSize = this.Size;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Resize += new System.EventHandler(this.HeaderBar_Resize);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
