using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace MantisLib
{
	/// <summary>
	/// The clouds (facets) of a query, keyed by field name ("assignee", "project", "category", ...).
	/// </summary>
	/// <remarks>
	/// XmlSerializer takes no dictionary, so the web service messages carry it through
	/// IXmlSerializable: one Cloud element per field (attribute Name) holding its CloudItem elements.
	/// </remarks>
	[Serializable]
	public class CloudColl : Dictionary<string, Cloud>, IXmlSerializable
	{
		private const string XML_CLOUD = "Cloud";
		private const string XML_NAME = "Name";

		[NonSerialized]
		private static XmlSerializer _xsItem;

		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		public CloudColl()
		{
		}

		/// <summary>
		/// Binary deserialization of the dictionary.
		/// </summary>
		protected CloudColl(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		private static XmlSerializer ItemSerializer
		{
			get
			{
				if (_xsItem == null)
				{
					_xsItem = new XmlSerializer(typeof(CloudItem));
				}
				return _xsItem;
			}
		}

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			foreach (KeyValuePair<string, Cloud> kv in this)
			{
				writer.WriteStartElement(XML_CLOUD);
				writer.WriteAttributeString(XML_NAME, kv.Key);
				if (kv.Value != null)
				{
					foreach (CloudItem ci in kv.Value)
					{
						ItemSerializer.Serialize(writer, ci);
					}
				}
				writer.WriteEndElement();
			}
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			bool bEmpty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (bEmpty)
			{
				return;
			}
			reader.MoveToContent();
			while (reader.NodeType == XmlNodeType.Element)
			{
				if (reader.LocalName == XML_CLOUD)
				{
					string strName = reader.GetAttribute(XML_NAME) ?? string.Empty;
					Cloud c = new Cloud();
					bool bCloudEmpty = reader.IsEmptyElement;
					reader.ReadStartElement();
					if (!bCloudEmpty)
					{
						reader.MoveToContent();
						while (reader.NodeType == XmlNodeType.Element)
						{
							c.Add((CloudItem)ItemSerializer.Deserialize(reader));
							reader.MoveToContent();
						}
						reader.ReadEndElement();
					}
					this[strName] = c;
				}
				else
				{
					reader.Skip();
				}
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}
	}
}
