/*
 * Manages the connection to the XAML Spy service through ClientService, remembering the last
 * settings so it can reconnect. Failed attempts and a closed connection both lead to a dialog
 * offering a retry, and a successful connection hands the returned selection settings to the
 * visual tree service on the UI thread.
 */
using System;
using System.Windows;

using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services.Client;
using FirstFloor.XamlSpy.Services.Tree;
using FirstFloor.XamlSpy.Services.UI;

namespace FirstFloor.XamlSpy.Services
{
  public class XamlSpyService : IService
  {
    private XamlSpyServiceSettings lastSettings;

    public XamlSpyService()
    {
      ClientService service = ServiceProvider.GetService<ClientService>();
      service.Closed += this.OnClientClosed;
    }

    public static XamlSpyService Current
    {
      get
      {
        // Registration runs on every access before the service is resolved.
        AgentServices.Register();
        return ServiceProvider.GetService<XamlSpyService>();
      }
    }

    public void Connect()
    {
      if (this.lastSettings == null)
      {
        // Reconnecting needs settings from an earlier Connect call; without them this throws.
        throw new NotSupportedException();
      }
      this.Connect(this.lastSettings);
    }

    public void Connect(string address, int port, string password)
    {
      this.Connect(new XamlSpyServiceSettings(address, port, password));
    }

    public void Connect(XamlSpyServiceSettings settings)
    {
      if (settings == null)
      {
        throw new ArgumentNullException("settings");
      }

      var clientService = ServiceProvider.GetService<ClientService>();
      if (clientService.IsConnected)
      {
        // When already connected the call returns without storing the new settings.
        return;
      }

      // Settings are stored before the attempt so a retry after failure reuses them.
      lastSettings = settings;

      // The continuation may run off the UI thread, so the dialog and the selection update are
      // marshalled with BeginUIInvoke.
      clientService.ConnectAsync(settings.Address, settings.Port, settings.Password).ContinueWith(delegate(System.Threading.Tasks.Task<_SelectionSettings> t)
      {
        if (t.IsFaulted)
        {
          string message = TextFormatter.Format("Failed to connect to the XAML Spy service at {0}:{1}. {2}\r\nDo you want to attempt to reconnect?",
            settings.Address, settings.Port, t.Exception.GetRootCause().Message);
          ThreadHelper.BeginUIInvoke(() => ShowConnectDialog(message));
        }
        else
        {
          var visualTreeService = ServiceProvider.GetService<Tree.VisualTreeService>();

          ThreadHelper.BeginUIInvoke(delegate
          {
            visualTreeService.SelectionSettings = t.Result;
          });
        }
      });
    }

    private void ShowConnectDialog(string message)
    {
      var dialogService = ServiceProvider.GetService<DialogService>();
      dialogService.ShowMessageAsync(
        message,
        "XAML Spy connection failure",
        DialogButtons.OkCancel).ContinueWith(delegate(System.Threading.Tasks.Task<DialogResult> t)
      {
        // Only an Ok answer retries, through the parameterless Connect and the stored settings;
        // Cancel ends the cycle of failure, dialog and retry.
        if (t.IsCompleted && t.Result == DialogResult.Ok)
        {
          ThreadHelper.BeginUIInvoke(() => this.Connect());
        }
      });
    }

    private void OnClientClosed(object sender, ClosedEventArgs e)
    {
      string message = TextFormatter.Format("Lost the connection with the XAML Spy service. {0}\r\nDo you want to attempt to reconnect?", e.Reason);
      this.ShowConnectDialog(message);
    }
  }
}
