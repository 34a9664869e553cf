/*
 * Holds live targets: running targets for one message id, and universal targets for every message.
 */
namespace Sage.Messaging
{
	public interface ITargetCache
	{
		void AddRunningTarget(string messageId, object targetObj);
		void RemoveRunningTarget(string messageId, object target);
		void RemoveRunningTargets(string messageId);
		void AddUniversalTarget(object target);
		void RemoveUniversalTarget(object target);
		void RemoveUniversalTargets();
	}
}
