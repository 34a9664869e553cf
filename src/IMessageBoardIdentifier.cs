/*
 * Gives a message board's unique id.
 */
namespace Sage.Messaging
{
	public interface IMessageBoardIdentifier
	{
		string Id { get; }
	}
}
