/*
 * What the message board needs to create one message target of a routing catalog.
 */
namespace Sage.Messaging
{
	public interface IRoutingCatalogTarget
	{
		string TargetId { get; set; }
		string ExecutionEnvironment { get; set; }
		string QualifiedTypeName { get; set; }
		string Assembly { get; set; }
		string Location { get; set; }
		string URI { get; set; }
		string HasReturnParams { get; set; }
		string XPathExpression { get; set; }
		bool HasXPathExpression { get; }
		string CacheTarget { get; set; }
		string FactoryId { get; set; }
		string CodebaseKey { get; set; }
		string ExpandedCodebasePath { get; }
		string Xml { get; }
	}
}
