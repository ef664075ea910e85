// Stand-in for Mono's Mono.Xml.SecurityParser: reads XML text into a System.Security.SecurityElement tree.
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    public class SecurityParser
    {
        SecurityElement m_Root;

        public void LoadXml(string xml)
        {
            m_Root = null;
            var open = new Stack<SecurityElement>();
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreComments = true, IgnoreProcessingInstructions = true };
            // Malformed XML throws System.Xml's XmlException from this reader. Mono's own
            // SecurityParser is built without System.Xml and raises a different exception type.
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        var element = new SecurityElement(reader.Name);
                        bool empty = reader.IsEmptyElement;
                        while (reader.MoveToNextAttribute())
                            element.AddAttribute(reader.Name, SecurityElement.Escape(reader.Value));
                        if (open.Count > 0) open.Peek().AddChild(element);
                        else if (m_Root == null) m_Root = element;
                        if (!empty) open.Push(element);
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                        open.Pop();
                    else if ((reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA) && open.Count > 0 && reader.Value.Trim().Length > 0)
                        open.Peek().Text = SecurityElement.Escape(open.Peek().Text + reader.Value);
                }
            }
        }

        /// <summary>The root element of the last LoadXml.</summary>
        public SecurityElement ToXml()
        {
            return m_Root;
        }
    }
}
