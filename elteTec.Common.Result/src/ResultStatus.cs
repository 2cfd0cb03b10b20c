/*
 * Succeeded is zero, so an unset ResultStatus reads as Succeeded.
 */
namespace elteTec.Common.Result
{
	public enum ResultStatus
	{
		Succeeded = 0,
		Failed = 1
	}
}
