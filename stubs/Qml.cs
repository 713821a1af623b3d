/*
 * Stand-in for the maker's framework Elravo.Utils.Qml, its XML ("QML") document model, written from
 * its callers in this library over System.Xml. A node made on its own lives in a document of its
 * own; added to another document, it is imported there and then stands for its imported copy.
 */
using System.Collections.Generic;
using System.Xml;

namespace Elravo.Utils.Qml
{
  public enum IndentionMode
  {
    None,
    Tabs
  }

  public class QmlWriteSettings
  {
    public IndentionMode IndentionMode { get; set; }
  }

  public interface IQmlSerializable
  {
    void AddToQml(QmlElementNode aNode);
  }

  public interface IQmlDeserializable
  {
    void ReadFromQml(QmlElementNode aNode);
  }

  public class QmlElementNode
  {
    internal XmlNode Node { get; private set; }

    internal QmlElementNode(XmlNode aNode)
    {
      Node = aNode;
    }

    public QmlElementNode(string aTag) : this(new XmlDocument().CreateElement(aTag))
    {
    }

    public QmlElementNode(string aTag, string aAttribute1, string aValue1, string aAttribute2, string aValue2) : this(aTag)
    {
      var element = (XmlElement) Node;
      element.SetAttribute(aAttribute1, aValue1);
      element.SetAttribute(aAttribute2, aValue2);
    }

    public QmlAttributes Attributes => new QmlAttributes(Node as XmlElement);

    public QmlNodes Nodes => new QmlNodes(this);

    public void AddNode(QmlElementNode aNode)
    {
      Nodes.Add(aNode);
    }

    public void AddText(string aText)
    {
      Node.AppendChild(Document.CreateTextNode(aText));
    }

    public QmlElementNode SelectSingleNode(string aXPath)
    {
      return Node.SelectSingleNode(aXPath) is XmlElement element ? new QmlElementNode(element) : null;
    }

    public List<QmlElementNode> SelectNodes(string aXPath)
    {
      var result = new List<QmlElementNode>();
      foreach (XmlNode node in Node.SelectNodes(aXPath))
      {
        if (node is XmlElement)
        {
          result.Add(new QmlElementNode(node));
        }
      }
      return result;
    }

    private XmlDocument Document => Node as XmlDocument ?? Node.OwnerDocument;

    public class QmlAttributes
    {
      private readonly XmlElement mElement;

      internal QmlAttributes(XmlElement aElement)
      {
        mElement = aElement;
      }

      /// <summary>
      /// Null when the attribute is missing.
      /// </summary>
      public string this[string aName] => mElement?.GetAttributeNode(aName)?.Value;
    }

    public class QmlNodes
    {
      private readonly QmlElementNode mParent;

      internal QmlNodes(QmlElementNode aParent)
      {
        mParent = aParent;
      }

      public void Add(QmlElementNode aNode)
      {
        var document = mParent.Document;
        if (aNode.Node.OwnerDocument != document)
        {
          aNode.Node = document.ImportNode(aNode.Node, true);
        }
        mParent.Node.AppendChild(aNode.Node);
      }

      public void Remove(QmlElementNode aNode)
      {
        mParent.Node.RemoveChild(aNode.Node);
      }
    }
  }

  /// <summary>
  /// The document itself; RootNode is its single root element.
  /// </summary>
  public class QmlDocument : QmlElementNode
  {
    private QmlDocument(XmlDocument aDocument) : base(aDocument)
    {
    }

    public QmlDocument(string aRootTag) : base(new XmlDocument())
    {
      Node.AppendChild(((XmlDocument) Node).CreateElement(aRootTag));
    }

    public QmlDocument(string aRootTag, string aAttribute, string aValue) : this(aRootTag)
    {
      ((XmlDocument) Node).DocumentElement.SetAttribute(aAttribute, aValue);
    }

    public QmlElementNode RootNode => new QmlElementNode(((XmlDocument) Node).DocumentElement);

    public static QmlDocument CreateFromFile(string aFilename)
    {
      var document = new XmlDocument();
      document.Load(aFilename);
      return new QmlDocument(document);
    }

    public void SaveToFile(string aFilename, QmlWriteSettings aSettings)
    {
      var settings = new XmlWriterSettings {Indent = aSettings.IndentionMode == IndentionMode.Tabs, IndentChars = "\t"};
      using (var writer = XmlWriter.Create(aFilename, settings))
      {
        Node.WriteTo(writer);
      }
    }
  }
}
