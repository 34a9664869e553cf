/*
 * Message target dispatchers held under unique names.
 */
namespace Sage.Messaging
{
	/// <summary>
	/// Each dispatcher is added, checked, read and removed by the name string passed to Add;
	/// RemoveAll clears them all at once.
	/// </summary>
	public interface IMessageTargetDispatchers
	{
		void RemoveAll();
		System.Collections.IEnumerator GetEnumerator();
		void Remove(string name);
		bool Contains(string name);
		void Add(string name, IMessageTargetDispatcher msgTargetDispatcher);
		IMessageTargetDispatcher this[string name] { get; }
		int Count { get; }
	}
}
