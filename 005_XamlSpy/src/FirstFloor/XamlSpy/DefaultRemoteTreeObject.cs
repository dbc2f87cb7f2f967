/*
 * Plain tree node that adds no members beyond its base class.
 */
namespace FirstFloor.XamlSpy
{
	public class DefaultRemoteTreeObject : RemoteTreeObject<DefaultRemoteTreeObject, DefaultRemoteTree>
	{
		public DefaultRemoteTreeObject(DefaultRemoteTree tree, _TreeObject o) : base(tree, o)
		{
		}
	}
}
