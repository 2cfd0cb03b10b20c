/*
 * Read-only shape of an authorization error: action, message, optional exception.
 */
using System;

namespace elteTec.Common.Result
{
	public interface IAuthorizationError
	{
		string Action { get; }

		Exception Exception { get; }

		string Message { get; }

	}
}
