/*
 * Draws each control into an off-screen bitmap with DrawToBitmap and checks single pixels.
 * Gradients are checked with a tolerance, because only the first and last rows get near the end
 * colors. Text is found by searching an area for an exact color, since where the glyphs land
 * depends on the font. Borders are checked on exact edge pixels, for the sides that are set and
 * the sides that aren't.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Allador.Windows.Controls.Tests
{
	public class PaintTests
	{
		static Bitmap Paint(Control control)
		{
			Bitmap bitmap = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
			return bitmap;
		}

		static void AssertNear(Color expected, Color actual)
		{
			// Each channel may be off by up to 39: for example, red sampled as (250, 3, 5) still
			// passes.
			Assert.True(System.Math.Abs(expected.R - actual.R) < 40 && System.Math.Abs(expected.G - actual.G) < 40 && System.Math.Abs(expected.B - actual.B) < 40, expected + " != " + actual);
		}

		static bool HasColor(Bitmap bitmap, Rectangle area, Color color)
		{
			for(int x = area.Left; x < area.Right; x++)
				for(int y = area.Top; y < area.Bottom; y++)
					if(bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
						return true;
			return false;
		}

		/// <summary>
		/// Each row gives the top color, the bottom color and the text color. For Custom these are
		/// the very colors the test sets, while the other styles keep their own colors.
		/// </summary>
		public static TheoryData<RenderStyle, Color, Color, Color> Styles = new TheoryData<RenderStyle, Color, Color, Color>
		{
			{ RenderStyle.Custom, Color.Red, Color.Blue, Color.Lime },
			{ RenderStyle.Outlook2003, Color.CornflowerBlue, Color.Navy, Color.White },
			{ RenderStyle.Outlook2007, Color.FromArgb(227, 239, 255), Color.FromArgb(193, 219, 255), SystemColors.HotTrack },
		};

		[Theory]
		[MemberData(nameof(Styles))]
		public void HeaderBarPaintsItsStyle(RenderStyle style, Color top, Color bottom, Color text)
		{
			CHeaderBar bar = new CHeaderBar { Size = new Size(200, 32), Renderer = style, BorderSides = AnchorStyles.None, Text = "MMMM" };
			bar.CustomGradientColorA = Color.Red;
			bar.CustomGradientColorB = Color.Blue;
			bar.ForeColor = Color.Lime;
			using(Bitmap bitmap = Paint(bar))
			{
				// x = 150 lies right of the text. Rows 0 and 31 are the bar's first and last rows,
				// and with no border sides they show the gradient's ends.
				AssertNear(top, bitmap.GetPixel(150, 0));
				AssertNear(bottom, bitmap.GetPixel(150, 31));
				// The text is searched for only in the left part of the bar, where it starts.
				Assert.True(HasColor(bitmap, new Rectangle(4, 0, 60, 32), text));
			}
		}

		[Fact]
		public void HeaderBarDrawsImageBeforeTextAndBorderSides()
		{
			Bitmap image = new Bitmap(16, 16);
			using(Graphics g = Graphics.FromImage(image))
			{
				g.Clear(Color.Yellow);
			}
			CHeaderBar bar = new CHeaderBar { Size = new Size(200, 32), Image = image, Text = "MMMM", ForeColor = Color.Lime };
			bar.BorderColor = Color.Magenta;
			bar.BorderSides = AnchorStyles.Top | AnchorStyles.Left;
			using(Bitmap bitmap = Paint(bar))
			{
				// This pixel has to fall inside the yellow image.
				Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(12, 16).ToArgb());
				// No text color left of x = 24 shows that the text is drawn after the image, not
				// over it.
				Assert.False(HasColor(bitmap, new Rectangle(1, 1, 23, 30), Color.Lime));
				Assert.True(HasColor(bitmap, new Rectangle(24, 1, 60, 30), Color.Lime));
				// Only Top and Left are set, so the top row and the left column are magenta and
				// the bottom and right edges aren't.
				Assert.Equal(Color.Magenta.ToArgb(), bitmap.GetPixel(100, 0).ToArgb());
				Assert.Equal(Color.Magenta.ToArgb(), bitmap.GetPixel(0, 16).ToArgb());
				Assert.NotEqual(Color.Magenta.ToArgb(), bitmap.GetPixel(100, 31).ToArgb());
				Assert.NotEqual(Color.Magenta.ToArgb(), bitmap.GetPixel(199, 16).ToArgb());
			}
		}

		[Fact]
		public void PanelPaintsGradientAndBorderSides()
		{
			CPanel panel = new CPanel { Size = new Size(100, 40), GradientColorA = Color.Red, GradientColorB = Color.Blue };
			panel.BorderColor = Color.Lime;
			panel.BorderSides = AnchorStyles.Bottom | AnchorStyles.Right;
			using(Bitmap bitmap = Paint(panel))
			{
				AssertNear(Color.Red, bitmap.GetPixel(50, 0));
				// Row 38 is used because row 39 is the bottom border.
				AssertNear(Color.Blue, bitmap.GetPixel(50, 38));
				Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(50, 39).ToArgb());
				Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(99, 20).ToArgb());
				Assert.NotEqual(Color.Lime.ToArgb(), bitmap.GetPixel(0, 20).ToArgb());
			}
		}

		[Fact]
		public void PanelWithTransparentColorPaintsStandardBackground()
		{
			CPanel panel = new CPanel { Size = new Size(100, 40), BackColor = Color.Red, BorderSides = AnchorStyles.None };
			// A transparent first gradient color makes the panel paint its plain BackColor instead
			// of a gradient.
			panel.GradientColorA = Color.Transparent;
			using(Bitmap bitmap = Paint(panel))
			{
				AssertNear(Color.Red, bitmap.GetPixel(50, 0));
			}
		}

		[Theory]
		[InlineData(ToolStripRenderMode.System, true)]
		[InlineData(ToolStripRenderMode.Professional, false)]
		public void ToolStripDrawsBordersOnlyInSystemMode(ToolStripRenderMode mode, bool bBorder)
		{
			CToolStrip strip = new CToolStrip { RenderMode = mode, BorderColor = Color.Magenta, Size = new Size(200, 25) };
			using(Bitmap bitmap = Paint(strip))
			{
				// BorderColor shows only in System mode. In Professional mode the border pixels
				// are not magenta.
				Assert.Equal(bBorder, bitmap.GetPixel(100, 0).ToArgb() == Color.Magenta.ToArgb());
				Assert.Equal(bBorder, bitmap.GetPixel(0, 10).ToArgb() == Color.Magenta.ToArgb());
			}
		}

		[Fact]
		public void ToolStripCheckBoxCheckStateIsTheHostedCheckBoxState()
		{
			CToolStripCheckBox item = new CToolStripCheckBox();
			// CheckState is passed through to the hosted CheckBox both ways: setting the item
			// changes the control, and setting the control changes the item.
			item.CheckState = CheckState.Checked;
			Assert.True(item.CheckBoxControl.Checked);
			item.CheckBoxControl.CheckState = CheckState.Indeterminate;
			Assert.Equal(CheckState.Indeterminate, item.CheckState);
		}

		[Fact]
		public void DropDownButtonPaintsAsPlainButtonOffVista()
		{
			Button plain = new Button { Size = new Size(60, 24), Text = "Go" };
			CDropDownButton button = new CDropDownButton { Size = new Size(60, 24), Text = "Go" };
			using(Bitmap expected = Paint(plain))
			using(Bitmap actual = Paint(button))
			{
				// Every pixel has to match a plain Button with the same size and text, so the
				// drop-down button adds nothing to the drawing here.
				for(int x = 0; x < 60; x++)
					for(int y = 0; y < 24; y++)
						Assert.Equal(expected.GetPixel(x, y), actual.GetPixel(x, y));
			}
		}
	}
}
