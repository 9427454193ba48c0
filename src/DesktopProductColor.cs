/*
 * One product color, written as, for example, <Color id="3" number="12" sku="A1">Oak</Color>, with
 * the name as the element text.
 */
using System.Xml.Serialization;

namespace TalraVan
{
    public class DesktopProductColor
    {
        [XmlAttribute]
        public int id { get; set; }

        [XmlAttribute]
        public string number { get; set; }

        [XmlAttribute]
        public string sku { get; set; }

        [XmlText]
        public string ColorName { get; set; }

        public override string ToString()
        {
            return ColorName;
        }
    }
}
