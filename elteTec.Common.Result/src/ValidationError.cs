/*
 * An immutable validation error pairing a field name with a message, made only through Create
 * because the constructor is private.
 */
namespace elteTec.Common.Result
{
	public class ValidationError : IValidationError
	{
		public string Field { get; }

		public string Message { get; }

		private ValidationError(string field, string message)
		{
			Field = field;
			Message = message;
		}
		public static ValidationError Create(string field, string message)
		{
			return new ValidationError(field, message);
		}
	}
}
