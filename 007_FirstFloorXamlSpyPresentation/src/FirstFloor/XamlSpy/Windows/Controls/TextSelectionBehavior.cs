namespace FirstFloor.XamlSpy.Windows.Controls
{
	/// <summary>
	/// Provides an TextBox text selection mechanism used when the user focuses or clicks the control.
	/// </summary>
	public enum TextSelectionBehavior
	{
		/// <summary>
		/// Select all text.
		/// </summary>
		SelectAll, 

		/// <summary>
		/// Selects until the last URI path segment (full name without extension).
		/// </summary>
		SelectFileName, 
	}
}
