/*
 * Carries the root cause message when building an object from generated XAML fails.
 */
using System;

namespace FirstFloor.XamlSpy
{
    internal class ObjectBuildException : Exception
    {
        public ObjectBuildException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
