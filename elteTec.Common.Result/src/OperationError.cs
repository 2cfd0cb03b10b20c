/*
 * An immutable operation error that can only be made through Create, because both constructors are
 * private; its Action, Message and Exception never change after creation.
 */
using System;

namespace elteTec.Common.Result
{
	public class OperationError : IOperationError
	{
		private OperationError(string action, string message)
		{
			Action = action;
			Message = message;
		}
		/// <summary>
		/// This overload leaves Exception null, which the full detail text prints as nothing.
		/// </summary>
		public static OperationError Create(string action, string message)
		{
			return new OperationError(action, message);
		}

		public static OperationError Create(string action, string message, Exception exception)
		{
			return new OperationError(action, message, exception);
		}


		private OperationError(string action, string message, Exception exception)
		{
			Action = action;
			Message = message;
			Exception = exception;
		}

		public string Action { get; }

		public string Message { get; }

		public Exception Exception { get; }
	}
}
