/*
 * Serializes a list of products as a <Products> root element with one <Product> element per item
 * placed directly under it; an empty list gives an empty root.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace TalraVan
{
    [XmlRoot("Products")]
    public class DesktopProductCollection
    {
        [XmlElement("Product")]
        public List<DesktopProduct> Products { get; set; } = new List<DesktopProduct>();

        internal string ToXML()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(DesktopProductCollection));
			using (StringWriter writer = new StringWriter(new StringBuilder()))
			{
				serializer.Serialize(writer, this);
				return writer.ToString();
			}
		}
    }
}
