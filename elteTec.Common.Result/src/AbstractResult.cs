/*
 * Holds the state every result shares: a status, three separate error lists for operation,
 * validation and authorization failures, and text summaries built from them. A result starts with
 * the status and lists given to the protected constructor. Each Add method forces the status to
 * Failed and then appends, and CopyFrom merges another result's errors into this one. Both detail
 * properties walk the lists in a fixed order (operation, then validation, then authorization) and
 * differ only in how much of each error they print.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace elteTec.Common.Result
{
	public abstract class AbstractResult : IResult
	{

		#region member variables

		public ResultStatus Status { get; protected set; }

		/// <summary>
		/// These lists are exposed as mutable; adding to them directly leaves Status unchanged,
		/// unlike the Add methods below.
		/// </summary>
		public List<IOperationError> OperationErrors { get; }

		public List<IValidationError> ValidationErrors { get; }

		public List<IAuthorizationError> AuthorizationErrors { get; }

		public bool IsSucceeded => Status == ResultStatus.Succeeded;

		/// <summary>
		/// Any status other than Succeeded counts as failed.
		/// </summary>
		public bool IsFailed => !IsSucceeded;

		/// <summary>
		/// Each line is "Action:Message" followed directly by the exception chain. For example,
		/// action "Save", message "db" and exception "timeout" with inner "socket" gives
		/// "Save:dbtimeout socket". Empty lists add no heading, so a result with no errors yields
		/// an empty string.
		/// </summary>
		public string FailureFullDetails
		{
			get
			{
				StringBuilder sb = new StringBuilder();

				if (OperationErrors.Any())
				{
					sb.AppendLine("Operation Errors:");
					OperationErrors.ForEach((x) => sb.AppendLine(x.Action + ":" + x.Message + GetExceptionFullMessage(x.Exception)));
				}

				if (ValidationErrors.Any())
				{
					sb.AppendLine("Validation Errors:");
					ValidationErrors.ForEach((x) => sb.AppendLine(x.Field + ":" + x.Message));
				}

				if (AuthorizationErrors.Any())
				{
					sb.AppendLine("Authorization Errors:");
					AuthorizationErrors.ForEach((x) => sb.AppendLine(x.Action + ":" + x.Message + GetExceptionFullMessage(x.Exception)));
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// Prints only the messages, one per line under each non-empty heading, with no action,
		/// field or exception text.
		/// </summary>
		public string FailureSimpleDetails
		{
			get
			{
				StringBuilder sb = new StringBuilder();

				if (OperationErrors.Any())
				{
					sb.AppendLine("Operation Errors:");
					OperationErrors.ForEach((x) => sb.AppendLine(x.Message ?? ""));
				}

				if (ValidationErrors.Any())
				{
					sb.AppendLine("Validation Errors:");
					ValidationErrors.ForEach((x) => sb.AppendLine(x.Message ?? ""));
				}

				if (AuthorizationErrors.Any())
				{
					sb.AppendLine("Authorization Errors:");
					AuthorizationErrors.ForEach((x) => sb.AppendLine(x.Message ?? ""));
				}

				return sb.ToString();
			}
		}

		#endregion

		
		protected AbstractResult(ResultStatus status, IEnumerable<IOperationError> operationErrors, IEnumerable<IValidationError> validationErrors, IEnumerable<IAuthorizationError> authorizationErrors)
		{
			Status = status;
			// ToList copies the caller's sequence, so later changes to it do not reach this
			// result; null becomes an empty list, so the three lists are never null.
			OperationErrors = operationErrors?.ToList() ?? new List<IOperationError>();
			ValidationErrors = validationErrors?.ToList() ?? new List<IValidationError>();
			AuthorizationErrors = authorizationErrors?.ToList() ?? new List<IAuthorizationError>();
		}

		/// <summary>
		/// Works in the other direction from CopyFrom: it merges this result's errors and failure
		/// into the target.
		/// </summary>
		public void CopyInto(AbstractResult newResult)
		{
			newResult.CopyFrom(this);
		}

		public void CopyFrom(IResult oldResult)
		{
			OperationErrors.AddRange(oldResult.OperationErrors);
			ValidationErrors.AddRange(oldResult.ValidationErrors);
			AuthorizationErrors.AddRange(oldResult.AuthorizationErrors);

			// The status follows the source's IsFailed, not whether any errors were copied; a
			// succeeded source leaves this status as it was.
			if (oldResult.IsFailed)
				Status = ResultStatus.Failed;
		}

		public void AddOperationError(IOperationError operationError)
		{
			Status = ResultStatus.Failed;
			OperationErrors.Add(operationError);
		}

		public void AddOperationErrors(IEnumerable<IOperationError> operationErrors)
		{
			Status = ResultStatus.Failed;
			OperationErrors.AddRange(operationErrors);
		}

		public void AddValidationError(IValidationError validationError)
		{
			Status = ResultStatus.Failed;
			ValidationErrors.Add(validationError);
		}

		public void AddValidationErrors(IEnumerable<IValidationError> validationErrors)
		{
			Status = ResultStatus.Failed;
			ValidationErrors.AddRange(validationErrors);
		}

		public void AddAuthorizationError(IAuthorizationError authorizationError)
		{
			Status = ResultStatus.Failed;
			AuthorizationErrors.Add(authorizationError);
		}

		public void AddAuthorizationErrors(IEnumerable<IAuthorizationError> authorizationErrors)
		{
			Status = ResultStatus.Failed;
			AuthorizationErrors.AddRange(authorizationErrors);
		}

		private string GetExceptionFullMessage(Exception exception)
		{
			if (exception == null) return string.Empty;
			// Recurses down InnerException, joining messages from outermost to innermost with
			// single spaces.
			return exception.InnerException != null ? string.Concat(exception.Message, " ", GetExceptionFullMessage(exception.InnerException)) : exception.Message;
		}
	}
}
