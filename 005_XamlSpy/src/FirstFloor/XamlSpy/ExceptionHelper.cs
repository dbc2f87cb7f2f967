using System;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The text shown to the user for an error: the message of its root cause.
    /// </summary>
    public static class ExceptionHelper
    {
        public static string GetErrorMessage(Exception error)
        {
            return error.GetRootCauseMessage();
        }
    }
}
