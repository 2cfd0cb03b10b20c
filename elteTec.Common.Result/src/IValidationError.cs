/*
 * Read-only shape of a validation error: field name and message.
 */
namespace elteTec.Common.Result
{
	public interface IValidationError
	{
		string Field { get; }

		string Message { get; }
	}
}
