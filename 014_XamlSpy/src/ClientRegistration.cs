using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using FirstFloor.XamlSpy;

internal sealed partial class ClientRegistration
{
    /// <summary>
    /// True once the last registration was confirmed as a premium one.
    /// </summary>
    public bool IsConfirmed()
    {
        return this.registrationConfirmed;
    }

    /// <summary>
    /// Shows a failed registration as a message with a command to try again. A registration is
    /// premium only under a licence, and none can be had (README, "Licence").
    /// </summary>
    private void OnRegistrationCompleted(Task task, string address, int port)
    {
        this.registrationConfirmed = task.Status == TaskStatus.RanToCompletion && !LicenseStatus.GetCurrent().IsRestricted();
        if (task.Status == TaskStatus.RanToCompletion)
        {
            return;
        }
        Exception error = task.Exception == null ? null : task.Exception.GetBaseException();
        string message = string.Format(CultureInfo.InvariantCulture, "Failed to connect to the XAML Spy service ({0}:{1}). {2}", address, port, error == null ? null : error.Message);
        UiDispatcher.BeginInvoke(() => PopupAdornerHost.GetDefault().GetMessageBar().AddMessage(message, true,
            new[] { new RelayCommand(o => this.ReregisterLast()) { DisplayName = "reconnect" } }));
    }
}

internal static class ClientListExtensions
{
    /// <summary>
    /// Removes the ids of inspectors that are no longer connected.
    /// </summary>
    public static void RemoveInvalidClients(this List<Guid> clientIds)
    {
        RegistrationClient client = ClientRegistration.GetInstance().GetClient();
        clientIds.RemoveAll(id => !client.IsConnected(id));
    }
}

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The XAML Spy service the app was started for, when one was; it then replaces the address,
    /// port and password of the settings. Nothing in this code base sets it.
    /// </summary>
    public class XamlSpyServiceDescriptor
    {
        public static XamlSpyServiceDescriptor CurrentInstance { get; set; }

        public string FullPipeName { get; set; }

        public int Port { get; set; }

        public string Password { get; set; }
    }
}
