/*
 * Exception that can carry an ErrorPayload for callers to read back through GetPayload. The three
 * standard constructors leave the payload null.
 */
using System;

internal sealed class PayloadException : AppException
{
    private ErrorPayload payload;

    public PayloadException()
        : base()
    {
    }
    public PayloadException(string message)
        : base(message)
    {
    }
    public PayloadException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
    /// <summary>
    /// The message comes from StringResolver and not from the payload.
    /// </summary>
    public PayloadException(ErrorPayload payload)
        : base(StringResolver.GetString(193280429))
    {
        this.payload = payload;
    }

    public ErrorPayload GetPayload()
    {
        return payload;
    }
}
