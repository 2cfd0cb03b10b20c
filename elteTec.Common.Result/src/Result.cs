/*
 * Builds results only through static factories, because both constructors are private. Result
 * carries a status and errors; Result<T> adds a Value that is set on success and left at
 * default(T) on every failure. Each failure kind comes in three forms: an explicit action or field
 * plus a message, a message alone with the action taken from the calling method via the stack
 * trace, and a ready-made error sequence. InheritErrorFrom folds several results into a new one
 * through AbstractResult.CopyFrom.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace elteTec.Common.Result
{
	public class Result : AbstractResult
	{
		private Result(ResultStatus status, IEnumerable<IOperationError> operationErrors, IEnumerable<IValidationError> validationErrors, IEnumerable<IAuthorizationError> authorizationErrors)
			: base(status, operationErrors, validationErrors, authorizationErrors)
		{ }


		public static Result Success()
		{
			// The base constructor turns the null lists into empty ones, so a success has three
			// empty error lists.
			return new Result(ResultStatus.Succeeded, null, null, null);
		}
		/// <summary>
		/// A call with two strings picks this overload; a call with a single message string picks
		/// the stack-trace overload below.
		/// </summary>
		public static Result OperationFailure(string action, string message, Exception exception = null)
		{
			OperationError operationError = OperationError.Create(action, message, exception);
			return new Result(ResultStatus.Failed, new List<IOperationError> { operationError }, null, null);
		}

		public static Result OperationFailure(string message, Exception exception = null)
		{
			// Skipping one frame drops this factory, so frame 0 is its caller; a call from
			// OrderService.Save yields the action "OrderService.Save".
			StackTrace stackTrace = new StackTrace(1);
			var method = stackTrace.GetFrame(0).GetMethod();
			string actionName = method.Name;
			// When ReflectedType is null, the class part of the action becomes "UnknownClass".
			string className = method.ReflectedType?.Name ?? "UnknownClass";
			OperationError operationError = OperationError.Create($"{className}.{actionName}", message, exception);
			return new Result(ResultStatus.Failed, new List<IOperationError> { operationError }, null, null);
		}

		/// <summary>
		/// The sequence is copied into a new list; a null sequence yields a failed result with no
		/// errors at all.
		/// </summary>
		public static Result OperationFailure(IEnumerable<IOperationError> operationErrors)
		{
			return new Result(ResultStatus.Failed, operationErrors, null, null);
		}

		public static Result ValidationFailure(string field, string message)
		{
			ValidationError validationError = ValidationError.Create(field, message);
			return new Result(ResultStatus.Failed, null, new List<IValidationError> { validationError }, null);
		}

		public static Result ValidationFailure(IEnumerable<IValidationError> validationErrors)
		{
			return new Result(ResultStatus.Failed, null, validationErrors, null);
		}

		public static Result AuthorizationFailure(string action, string message, Exception exception = null)
		{
			AuthorizationError authorizationError = AuthorizationError.Create(action, message, exception);
			return new Result(ResultStatus.Failed, null, null, new List<IAuthorizationError> { authorizationError });
		}

		public static Result AuthorizationFailure(string message, Exception exception = null)
		{
			// Uses the same caller lookup as OperationFailure, recording "Class.Method" as the
			// authorization action.
			StackTrace stackTrace = new StackTrace(1);
			var method = stackTrace.GetFrame(0).GetMethod();
			string actionName = method.Name;
			string className = method.ReflectedType?.Name ?? "UnknownClass";
			AuthorizationError authorizationError = AuthorizationError.Create($"{className}.{actionName}", message, exception);
			return new Result(ResultStatus.Failed, null, null, new List<IAuthorizationError> { authorizationError });
		}

		public static Result AuthorizationFailure(IEnumerable<IAuthorizationError> authorizationErrors)
		{
			return new Result(ResultStatus.Failed, null, null, authorizationErrors);
		}

		/// <summary>
		/// Starts from Success and merges each input in argument order, so the result fails if any
		/// input failed and carries all their errors. With no arguments it stays a success with no
		/// errors.
		/// </summary>
		public static Result InheritErrorFrom(params IResult[] results)
		{
			Result result = Result.Success();
			foreach (IResult oldResult in results)
				result.CopyFrom(oldResult);

			return result;
		}

		/// <summary>
		/// Lets callers write Result.Success(value) and have T inferred from the argument.
		/// </summary>
		public static Result<T> Success<T>(T value)
		{
			return Result<T>.Success(value);
		}

	}

	/// <summary>
	/// Offers the same factories as Result, plus a Value fixed at construction.
	/// </summary>
	public class Result<T> : AbstractResult
	{
		private Result(T value, ResultStatus status, IEnumerable<IOperationError> operationErrors, IEnumerable<IValidationError> validationErrors, IEnumerable<IAuthorizationError> authorizationErrors)
			: base(status, operationErrors, validationErrors, authorizationErrors)
		{
			Value = value;
		}

		public T Value { get; }


		public static Result<T> Success(T value)
		{
			return new Result<T>(value, ResultStatus.Succeeded, null, null, null);
		}

		public static Result<T> OperationFailure(string action, string message, Exception exception = null)
		{
			OperationError operationError = OperationError.Create(action, message, exception);
			// Failures carry default(T) as Value (null for reference types, 0 for int), so check
			// IsSucceeded before using Value.
			return new Result<T>(default(T), ResultStatus.Failed, new List<IOperationError> { operationError }, null, null);
		}

		public static Result<T> OperationFailure(string message, Exception exception = null)
		{
			// Frame 0 is again the caller of this factory, which gives "Class.Method" as the
			// action.
			StackTrace stackTrace = new StackTrace(1);
			var method = stackTrace.GetFrame(0).GetMethod();
			string actionName = method.Name;
			string className = method.ReflectedType?.Name ?? "UnknownClass";
			OperationError operationError = OperationError.Create($"{className}.{actionName}", message, exception);
			return new Result<T>(default(T), ResultStatus.Failed, new List<IOperationError> { operationError }, null, null);
		}

		public static Result<T> OperationFailure(IEnumerable<IOperationError> operationErrors)
		{
			return new Result<T>(default(T), ResultStatus.Failed, operationErrors, null, null);
		}

		/// <summary>
		/// Holds one validation error keyed by field; the operation and authorization lists stay
		/// empty.
		/// </summary>
		public static Result<T> ValidationFailure(string field, string message)
		{
			ValidationError validationError = ValidationError.Create(field, message);
			return new Result<T>(default(T), ResultStatus.Failed, null, new List<IValidationError> { validationError }, null);
		}

		public static Result<T> ValidationFailure(IEnumerable<IValidationError> validationErrors)
		{
			return new Result<T>(default(T), ResultStatus.Failed, null, validationErrors, null);
		}

		public static Result<T> AuthorizationFailure(string action, string message, Exception exception = null)
		{
			AuthorizationError authorizationError = AuthorizationError.Create(action, message, exception);
			return new Result<T>(default(T), ResultStatus.Failed, null, null, new List<IAuthorizationError> { authorizationError });
		}

		public static Result<T> AuthorizationFailure(string message, Exception exception = null)
		{
			StackTrace stackTrace = new StackTrace(1);
			var method = stackTrace.GetFrame(0).GetMethod();
			string actionName = method.Name;
			string className = method.ReflectedType?.Name ?? "UnknownClass";
			AuthorizationError authorizationError = AuthorizationError.Create($"{className}.{actionName}", message, exception);
			return new Result<T>(default(T), ResultStatus.Failed, null, null, new List<IAuthorizationError> { authorizationError });
		}

		public static Result<T> AuthorizationFailure(IEnumerable<IAuthorizationError> authorizationErrors)
		{
			return new Result<T>(default(T), ResultStatus.Failed, null, null, authorizationErrors);
		}

		public static Result<T> InheritErrorFrom(params IResult[] results)
		{
			// Value is default(T) even when every input succeeded, because no input's value is
			// carried over.
			Result<T> result = Result<T>.Success(default(T));
			foreach (IResult oldResult in results)
				result.CopyFrom(oldResult);

			return result;
		}


	}
}
