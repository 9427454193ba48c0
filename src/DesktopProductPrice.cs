/*
 * One price, with its code and numeric value as attributes.
 */
using System.Xml.Serialization;

namespace TalraVan
{
    public class DesktopProductPrice
    {
        [XmlAttribute]
        public string code { get; set; }

        [XmlAttribute]
        public double price { get; set; }
    }
}
