/*
 * A failed message response, with its nested errors.
 */
namespace Sage.Messaging
{
	public interface IErrorResponse
	{
		string TargetId { get; }
		int Code { get; }
		string Message { get; }
		IErrorResponses Errors { get; }
	}
}
