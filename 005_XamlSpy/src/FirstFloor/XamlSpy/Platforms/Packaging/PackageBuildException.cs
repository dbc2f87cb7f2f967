/*
 * Exception type that carries a message and, through its second constructor, the underlying
 * exception that caused it.
 */
using System;
namespace FirstFloor.XamlSpy.Platforms.Packaging
{
    public class PackageBuildException : Exception
    {
        public PackageBuildException(string message)
            : base(message)
        {
        }

        public PackageBuildException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
