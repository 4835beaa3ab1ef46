namespace Allador.Windows.Controls
{
	/// <summary>
	/// The look that CHeaderBar paints with. Custom uses its custom gradient colors and ForeColor.
	/// </summary>
	public enum RenderStyle
	{
		Custom,
		Outlook2003,
		Outlook2007
	}
}
