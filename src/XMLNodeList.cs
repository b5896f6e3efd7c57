/*
 * A plain list of XMLNode, which GetNodeList fills and GetNode walks.
 */
using System.Collections.Generic;

public class XMLNodeList : List<XMLNode>
{
}
