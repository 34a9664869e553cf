/*
 * Registers an object's methods, by name, as live targets for message ids on a message board.
 */
namespace Sage.Messaging
{
	public interface IMessageTargetDispatcher
	{
		IMessageBoard MessageChannel { set; }
		void RegisterMessageTargetWithReturnDelegate(string msgId, object delegateImplementor, string methodName);
		void UnRegisterMessageTargetWithReturnDelegate(string msgId, object delegateImplementor, string methodName);
		void RegisterMessageTargetDelegate(string msgId, object delegateImplementor, string methodName);
		void UnRegisterMessageTargetDelegate(string msgId, object delegateImplementor, string methodName);
		void UnRegisterAll();
		string ObjectUri { get; }
	}
}
