/*
 * Read-only shape of an operation error: action, message, optional exception.
 */
using System;

namespace elteTec.Common.Result
{
	public interface IOperationError
	{
		string Action { get; }

		Exception Exception { get; }

		string Message { get; }
	}
}
