using System;
using System.Reflection;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The UWP build's half of 005's ExceptionExtensions: 005's file also turns exceptions into
    /// the object generation's transfer class, which this assembly doesn't hold.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The exception behind an AggregateException and any TargetInvocationException.
        /// </summary>
        public static Exception GetRootCause(this Exception e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            var aggregate = e as AggregateException;
            if (aggregate != null)
                e = aggregate.GetBaseException();
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            return e;
        }
    }
}
