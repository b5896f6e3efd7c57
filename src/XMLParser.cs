using System.Xml;

/// <summary>
/// Reads XML text into an XMLNode holding the document, whose child is the root element.
/// </summary>
public class XMLParser
{
	public XMLNode Parse(string content)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(content);
		return new XMLNode(doc);
	}
}
