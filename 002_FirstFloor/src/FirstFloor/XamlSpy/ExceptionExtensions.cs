using System;
using System.Reflection;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides a couple of helper methods for the <see cref="Exception"/> class.
    /// </summary>
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// Gets the root cause (i.e. the "inner-most" exception) of this exception.
        /// </summary>
        /// <param name="e">The exception.</param>
        public static Exception GetRootCause(this Exception e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            // An AggregateException is first reduced to its base exception, then
            // TargetInvocationException wrappers are peeled off. Other wrappers are kept, so an
            // InvalidOperationException wrapping an IOException is returned as it is.
            var ae = e as AggregateException;
            if (ae != null)
                e = ae.GetBaseException();
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            return e;
        }

        public static string GetRootCauseMessage(this Exception error)
        {
            if (error == null)
                throw new ArgumentNullException("error");
            error = GetRootCause(error);
            // Leading and trailing whitespace, including line breaks, is removed.
            return error.Message.Trim();
        }

        public static _Exception Serialize(this Exception e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            return new _Exception
                {
                    TypeId = 0, 
                    FullTypeName = e.GetType().GetDisplayName(true),
                    Message = e.Message,
                    StackTrace = e.StackTrace
                };
        }
    }
}
