/*
 * A value returned in a successful message response.
 */
namespace Sage.Messaging
{
	public interface IReturnParam
	{
		string Name { get; }
		string Xml { get; }
	}
}
