/*
 * Builds AutomationObject nodes for the remote tree, each linked to this tree.
 */
namespace FirstFloor.XamlSpy
{
	public class AutomationTree : RemoteTree<AutomationObject>
	{
		public AutomationTree()
		{
		}

		protected override AutomationObject CreateObject(_TreeObject o)
		{
			return new AutomationObject(this, o);
		}
	}
}
