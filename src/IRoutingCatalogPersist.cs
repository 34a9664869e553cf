/*
 * Creates, loads and saves a routing catalog file.
 */
namespace Sage.Messaging
{
	public interface IRoutingCatalogPersist
	{
		void Create();
		void CreateFile(string fileName);
		void Load();
		void LoadFrom(string fileName);
		void Save();
		void SaveTo(string fileName);
		string FileName { get; set; }
	}
}
