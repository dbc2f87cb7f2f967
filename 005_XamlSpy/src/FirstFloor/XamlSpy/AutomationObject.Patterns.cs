using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy
{
	public partial class AutomationObject
	{
		/// <summary>
		/// Calls the method of the given name on the automation object in the app.
		/// </summary>
		private Task<Value> InvokePatternAsync(string methodName, object[] args)
		{
			return this.App.GetAppService<ObjectServiceProxy>().InvokeMember(this, methodName, args);
		}
	}
}
