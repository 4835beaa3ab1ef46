/*
 * Hosts a standard CheckBox as a ToolStrip item and passes its CheckState through; the designer
 * offers it only on ToolStrips.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

namespace Allador.Windows.Controls
{
	[ToolboxBitmap(@"..\Images\CheckBox.bmp")]
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
	public class CToolStripCheckBox : ToolStripControlHost
	{
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public CheckBox CheckBoxControl
		{
			get
			{
				return Control as CheckBox;
			}
		}

		public CheckState CheckState
		{
			get
			{
				return CheckBoxControl.CheckState;
			}
			set
			{
				CheckBoxControl.CheckState = value;
			}
		}

		public CToolStripCheckBox()
			: base(new CheckBox())
		{
			// A transparent back color lets the strip's background show behind the check box.
			CheckBoxControl.BackColor = Color.Transparent;
		}
	}
}
