using System.Xml;

public class XMLNode
{
	XmlNode node;

	public XMLNode(XmlNode node)
	{
		this.node = node;
	}

	/// <summary>
	/// "name>N": the Nth child element of that name (0 is the first), or null.
	/// </summary>
	public XMLNode GetNode(string path)
	{
		string[] parts = path.Split('>');
		int index = int.Parse(parts[1]);
		foreach (XMLNode child in GetNodeList(parts[0]))
		{
			if (index-- == 0)
				return child;
		}
		return null;
	}

	/// <summary>
	/// All child elements of that name, in document order.
	/// </summary>
	public XMLNodeList GetNodeList(string name)
	{
		XMLNodeList list = new XMLNodeList();
		foreach (XmlNode child in node.ChildNodes)
		{
			if (child.NodeType == XmlNodeType.Element && child.Name == name)
				list.Add(new XMLNode(child));
		}
		return list;
	}

	/// <summary>
	/// "@attr": the attribute's text, or null when the element has no such attribute.
	/// </summary>
	public string GetValue(string path)
	{
		XmlAttribute attr = node.Attributes[path.Substring(1)];
		return attr == null ? null : attr.Value;
	}
}
