/*
 * A successful message response.
 */
namespace Sage.Messaging
{
	public interface ISuccessResponse
	{
		string TargetId { get; }
	}
}
