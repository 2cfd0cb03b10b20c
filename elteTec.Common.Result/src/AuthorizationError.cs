/*
 * An immutable authorization error that can only be made through its Create factories, because
 * both constructors are private.
 */
using System;

namespace elteTec.Common.Result
{
	public class AuthorizationError : IAuthorizationError
	{
		private AuthorizationError(string action, string message)
		{
			Action = action;
			Message = message;
		}
		/// <summary>
		/// Leaves Exception null; the three-argument form with a null exception gives the same
		/// error.
		/// </summary>
		public static AuthorizationError Create(string action, string message)
		{
			return new AuthorizationError(action, message);
		}

		public static AuthorizationError Create(string action, string message, Exception exception)
		{
			return new AuthorizationError(action, message, exception);
		}

		public string Action { get; }

		public string Message { get; }

		public Exception Exception { get; }

		private AuthorizationError(string action, string message, Exception exception)
		{
			Action = action;
			Message = message;
			Exception = exception;
		}
	}
}
