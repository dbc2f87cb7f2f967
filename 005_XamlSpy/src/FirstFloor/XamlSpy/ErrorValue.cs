/*
 * Wraps an _Exception as a Value that exposes its type name, message and stack trace. It has no
 * type definition, and its text is the error prefix followed by the message.
 */
using System;

namespace FirstFloor.XamlSpy
{
	public class ErrorValue : Value
	{
		internal ErrorValue(_Exception error) : base(null, null)
		{
			this.error = error;
		}

		public string FullTypeName
		{
			get
			{
				return this.error.FullTypeName;
			}
		}

		public string Message
		{
			get
			{
				return this.error.Message;
			}
		}

		public string StackTrace
		{
			get
			{
				return this.error.StackTrace;
			}
		}

		public override TypeDefinition TypeDefinition
		{
			get
			{
				return null;
			}
		}

		public override bool Equals(object obj)
		{
			ErrorValue errorValue = obj as ErrorValue;
			// Equality and hashing both defer to the wrapped error, so two ErrorValues match when
			// their errors are equal.
			return errorValue != null && this.error.Equals(errorValue.error);
		}

		public override int GetHashCode()
		{
			return this.error.GetHashCode();
		}

		public override string ToString()
		{
			return ErrorMessages.GetErrorPrefix() + ": " + this.Message;
		}

		private _Exception error;
	}
}
