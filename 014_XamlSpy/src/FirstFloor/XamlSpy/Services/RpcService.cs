using System;

namespace FirstFloor.XamlSpy.Services
{
  /// <summary>
  /// Represents the base class for RPC-Services.
  /// </summary>
  public abstract class RpcService
  {
    /// <summary>
    /// Holds the service name.
    /// </summary>
    private string m_serviceName;

    /// <summary>
    /// Initializes a new instance of the <see cref="RpcService"/> class.
    /// </summary>
    /// <param name="serviceName">The service name.</param>
    protected RpcService(string serviceName)
    {
      // Every service must have a name; null is rejected at construction time.
      if (serviceName == null)
      {
        throw new ArgumentNullException("serviceName");
      }

      // The name is set once here and never changed afterwards.
      this.InitializeFromParameters(serviceName);
    }

    /// <summary>
    /// Gets the name of the service.
    /// </summary>
    /// <value>The service name.</value>
    public string ServiceName
    {
      get
      {
        return this.m_serviceName;
      }
    }

    /// <summary>
    /// Initializes this instance from parameters.
    /// </summary>
    /// <param name="serviceName">The service name.</param>
    private void InitializeFromParameters(string serviceName)
    {
      this.m_serviceName = serviceName;
    }
  }
}
