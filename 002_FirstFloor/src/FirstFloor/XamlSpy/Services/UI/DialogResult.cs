namespace FirstFloor.XamlSpy.Services.UI
{
    /// <summary>
    /// The button a user chose in a message dialog.
    /// </summary>
    internal enum DialogResult
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// The buttons a message dialog offers.
    /// </summary>
    internal enum DialogButtons
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }
}
