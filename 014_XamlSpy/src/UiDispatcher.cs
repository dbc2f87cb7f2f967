using System;
using System.Windows;
using System.Windows.Threading;
using FirstFloor.XamlSpy.Services;

/// <summary>
/// The app's UI thread, on which the agent's services run, and the services themselves: every
/// RpcService of this assembly, created once when the type is first used.
/// </summary>
internal static class UiDispatcher
{
    private static readonly Dispatcher dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
    private static readonly RpcServiceProvider services = CreateServices();

    private static RpcServiceProvider CreateServices()
    {
        var provider = new RpcServiceProvider();
        provider.RegisterServicesFromAssembly(typeof(UiDispatcher).Assembly);
        return provider;
    }

    public static RpcServiceProvider Services
    {
        get { return services; }
    }

    /// <summary>
    /// Runs the type's initializer, which creates the services.
    /// </summary>
    public static void ForceInitialize()
    {
    }

    public static void BeginInvoke(Action action)
    {
        dispatcher.BeginInvoke(action);
    }

    public static bool CheckAccess()
    {
        return dispatcher.CheckAccess();
    }
}

/// <summary>
/// Checks that a call runs on the UI thread.
/// </summary>
internal static class UiThread
{
    public static void VerifyAccess()
    {
        if (!UiDispatcher.CheckAccess())
        {
            throw new InvalidOperationException("The call must be made on the UI thread.");
        }
    }
}

/// <summary>
/// The premium features: picking by hover and the keyboard commands. They are on once the
/// registration is confirmed as a premium one, which takes a licence (README, "Licence").
/// </summary>
internal static class FeatureGate
{
    public static bool aax()
    {
        return ClientRegistration.GetInstance().IsConfirmed();
    }
}
