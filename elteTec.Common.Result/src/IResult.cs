/*
 * Read-only view of a result's status and three error lists, as read by CopyFrom.
 */
using System.Collections.Generic;

namespace elteTec.Common.Result
{
	public interface IResult
	{
		ResultStatus Status { get; }

		List<IOperationError> OperationErrors { get; }

		List<IValidationError> ValidationErrors { get; }

		List<IAuthorizationError> AuthorizationErrors { get; }

		bool IsSucceeded { get; }

		bool IsFailed { get; }
	}
}
