/*
 * Distinguishes the two kinds of client: an explorer or an application.
 */
namespace FirstFloor.XamlSpy {
    public enum ClientType {
        Explorer,
        Application,
    }
}
