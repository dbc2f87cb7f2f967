/*
 * Generic remote tree bound to an app and a name, which wraps each received node in a
 * DefaultRemoteTreeObject.
 */
namespace FirstFloor.XamlSpy
{
	public class DefaultRemoteTree : RemoteTree<DefaultRemoteTreeObject>
	{
		protected DefaultRemoteTree()
		{
		}

		internal DefaultRemoteTree(RemoteApp app, string name)
		{
			base.App = app;
			base.Name = name;
		}

		protected override DefaultRemoteTreeObject CreateObject(_TreeObject o)
		{
			return new DefaultRemoteTreeObject(this, o);
		}
	}
}
