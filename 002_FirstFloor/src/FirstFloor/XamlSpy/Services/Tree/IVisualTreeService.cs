using System;

namespace FirstFloor.XamlSpy.Services.Tree
{
    /// <summary>
    /// A tree of visuals that keeps a selected visual and the settings of its selection cue.
    /// </summary>
    public interface IVisualTreeService<T> : ITreeService<T>
        where T : class
    {
        T SelectedVisual { get; set; }
        _SelectionSettings SelectionSettings { get; set; }
        event EventHandler SelectedVisualChanged;
        event EventHandler SelectionSettingsChanged;
        _Bitmap RenderToBitmap(T visual, double maxWidth, double maxHeight);
    }
}
