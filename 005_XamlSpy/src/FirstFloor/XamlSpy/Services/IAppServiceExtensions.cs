/*
 * Lets any app service fetch another app service by type through its owning app's service
 * provider; a null receiver throws ArgumentNullException.
 */
using System;

namespace FirstFloor.XamlSpy.Services
{
    public static class IAppServiceExtensions
    {
        public static T GetAppService<T>(this IAppService appService) where T : IAppService
        {
            if (appService == null)
            {
                throw new ArgumentNullException("appService");
            }
            return appService.App.ServiceProvider.GetAppService<T>();
        }
    }
}
