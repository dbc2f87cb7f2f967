/*
 * Makes the remote tree build FormsObject nodes that point back to this tree.
 */
namespace FirstFloor.XamlSpy {
	public class FormsTree : RemoteTree<FormsObject> {
		protected override FormsObject CreateObject(_TreeObject o) {
			return new FormsObject(this, o);
		}
	}
}
