/// <summary>
/// Holds a label string, a description string and an enabled flag, each read and written through
/// its own get and set method pair without any checks; new instances start with both strings null
/// and the flag false.
/// </summary>
internal sealed class LabelInfo
{
    private string label;
    private string description;
    private bool enabled;


    public LabelInfo() {
    }
    public string GetLabel() {
        return label;
    }
    public void SetLabel(string value) {
        label = value;
    }
    public string GetDescription() {
        return description;
    }
    public void SetDescription(string value) {
        description = value;
    }
    public bool IsEnabled() {
        return this.enabled;
    }
    public void SetEnabled(bool value) {
        this.enabled = value;
    }
}
