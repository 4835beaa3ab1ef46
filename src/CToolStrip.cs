/*
 * Adds a border to a ToolStrip, drawn only when RenderMode is System, after the base class has
 * painted the strip. BorderColor sets the line color and BorderSides picks which edges get a
 * one-pixel line. Setting either property invalidates the strip, so the change shows on the next
 * paint.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Allador.Windows.Controls
{
	public class CToolStrip : ToolStrip
	{
		private Color m_BorderColor = System.Drawing.Color.FromKnownColor(KnownColor.DarkGray);
		private AnchorStyles m_BorderSides = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

		#region properties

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
				this.Invalidate();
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
				this.Invalidate();
			}
		}

		#endregion

		private System.ComponentModel.IContainer components;

		public CToolStrip()
		{
			InitializeComponent();
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// The base paint runs first, so the border lines are drawn on top of the strip's
			// background and items.
			base.OnPaint(pe);

			// In any other render mode this method draws no border at all.
			if (this.RenderMode == ToolStripRenderMode.System)
			{
				// do a counter to the paint-event, stay within the rect.
				Pen p = new Pen(m_BorderColor);
                // Each side is tested on its own against the flag mask. For example, Top | Bottom
                // draws only the two horizontal lines.
                if ((m_BorderSides & AnchorStyles.Top) == AnchorStyles.Top)
                {
                    // Width - 1 keeps the line inside the client area. On a 100 by 25 strip, the
                    // top line runs from x 0 to x 99 at y 0.
                    pe.Graphics.DrawLine(p, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y);
                }
                if ((m_BorderSides & AnchorStyles.Bottom) == AnchorStyles.Bottom)
                {
                    pe.Graphics.DrawLine(p, ClientRectangle.X, ClientRectangle.Y + ClientRectangle.Height - 1, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y + ClientRectangle.Height - 1);
                }
                if ((m_BorderSides & AnchorStyles.Left) == AnchorStyles.Left)
                {
                    // The left and right lines stop at Height - 2, one pixel above where the
                    // bottom line is drawn. On a strip 25 pixels high, they end at y 23 and the
                    // bottom line sits at y 24.
                    pe.Graphics.DrawLine(p, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.X, ClientRectangle.Y + ClientRectangle.Height - 2);
                }
                if ((m_BorderSides & AnchorStyles.Right) == AnchorStyles.Right)
                {
                    pe.Graphics.DrawLine(p, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y, ClientRectangle.X + ClientRectangle.Width - 1, ClientRectangle.Y + ClientRectangle.Height - 2);
                }
				p.Dispose();
			}

		}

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
