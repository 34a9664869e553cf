/*
 * Writes a message type descriptor and its argument to a storage.
 */
namespace Sage.Messaging
{
	public interface IMessageWriter
	{
		void SaveToStorage(object storage, string messageTypeDescriptor, object arguments);
		void SaveToStorageLocation(string storageLocation, string messageTypeDescriptor, object arguments);
	}
}
