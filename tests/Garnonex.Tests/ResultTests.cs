/*
 * Tests how the Result type behaves: a merged failure carries its details, copying a success never
 * clears a failure, and any add of errors marks a result failed, even with an empty list. The
 * tests also check the default caller name, message-only details and the default value a failed
 * generic result holds.
 */
using System;
using elteTec.Common.Result;
using Xunit;

namespace Garnonex.Tests
{
	public class ResultTests
	{
		[Fact]
		public void InheritErrorFrom_MergesFailureAndListsFullDetails()
		{
			var failed = Result.OperationFailure("Load", "could not load", new Exception("Outer", new Exception("Inner")));
			var merged = Result.InheritErrorFrom(Result.Success(), failed);

			Assert.True(merged.IsFailed);
			// Full details run the action, a colon, the message and each nested exception message
			// together, as Load:could not loadOuter Inner shows.
			Assert.Contains("Load:could not loadOuter Inner", merged.FailureFullDetails);
		}

		[Fact]
		public void CopyFrom_NeverTurnsFailureBackIntoSuccess()
		{
			var result = Result.ValidationFailure("Name", "empty");
			result.CopyFrom(Result.Success());
			Assert.Equal(ResultStatus.Failed, result.Status);
			Assert.Single(result.ValidationErrors);
		}

		[Fact]
		public void EveryAdd_SetsFailed()
		{
			Action<Result>[] adds =
			{
				r => r.AddOperationError(OperationError.Create("a", "m")),
				r => r.AddOperationErrors(new IOperationError[0]),
				r => r.AddValidationError(ValidationError.Create("f", "m")),
				r => r.AddValidationErrors(new IValidationError[0]),
				r => r.AddAuthorizationError(AuthorizationError.Create("a", "m")),
				r => r.AddAuthorizationErrors(new IAuthorizationError[0]),
			};
			foreach (var add in adds)
			{
				var result = Result.Success();
				add(result);
				Assert.True(result.IsFailed);
			}
		}

		[Fact]
		public void OperationFailure_NamesItsCaller()
		{
			var result = Result.OperationFailure("broken");
			// By default the action is the calling class and method joined by a dot.
			Assert.Equal("ResultTests.OperationFailure_NamesItsCaller", result.OperationErrors[0].Action);
		}

		[Fact]
		public void FailureSimpleDetails_ListsMessagesOnly()
		{
			var result = Result.AuthorizationFailure("Login", "denied", new Exception("token expired"));
			Assert.Equal("Authorization Errors:" + Environment.NewLine + "denied" + Environment.NewLine, result.FailureSimpleDetails);
		}

		[Fact]
		public void GenericFailure_HoldsDefaultValue()
		{
			var result = Result<string>.ValidationFailure("f", "m");
			Assert.Null(result.Value);
			Assert.Equal(5, Result.Success(5).Value);
		}
	}
}
