/*
 * Helpers that strip wrapper exceptions to reach the underlying error, return its trimmed message,
 * and copy an exception into an _Exception record. Each helper throws ArgumentNullException on a
 * null argument.
 */
using System.Runtime.CompilerServices;
using System;
using System.Reflection;

namespace FirstFloor.XamlSpy
{
	public static class ExceptionExtensions
	{
		public static Exception GetRootCause(this Exception e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// An AggregateException is first replaced by its base exception.
			// TargetInvocationException wrappers are then peeled off while they have an inner
			// exception, so a TargetInvocationException around an ArgumentException yields the
			// ArgumentException.
			AggregateException ex = e as AggregateException;
			if (ex != null)
			{
				e = ex.GetBaseException();
			}
			while (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			return e;
		}

		public static string GetRootCauseMessage(this Exception error)
		{
			if (error == null)
			{
				throw new ArgumentNullException("error");
			}
			error = error.GetRootCause();
			return error.Message.Trim();
		}

		public static _Exception Serialize(this Exception e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// TypeId is always set to 0.
			return new _Exception
			{
				TypeId = 0,
				FullTypeName = TypeNameFormatter.GetFullName(e.GetType(), true),
				Message = e.Message,
				StackTrace = e.StackTrace
			};
		}
	}
}
