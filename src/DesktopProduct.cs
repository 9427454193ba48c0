/*
 * Describes one product as XML. Identifiers and flags become attributes, colors and prices become
 * nested lists, and the remaining measurements and pricing values become child elements.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace TalraVan
{
    public class DesktopProduct
    {
        /// <summary>
        /// Both lists start out empty rather than null and serialize as &lt;Colors&gt;&lt;Color
        /// …/&gt;&lt;/Colors&gt; and &lt;Prices&gt;&lt;Price …/&gt;&lt;/Prices&gt;.
        /// </summary>
        [XmlArray("Colors")]
        [XmlArrayItem("Color")]
        public List<DesktopProductColor> Colors { get; set; } = new List<DesktopProductColor>();

        [XmlArray("Prices")]
        [XmlArrayItem("Price")]
        public List<DesktopProductPrice> Prices { get; set; } = new List<DesktopProductPrice>();

        /// <summary>
        /// Attribute properties appear on the product element itself, e.g. &lt;… id="5" code="X"
        /// addOnOnly="false"&gt;.
        /// </summary>
        [XmlAttribute]
        public int id { get; set; }

        [XmlAttribute]
        public string guid { get; set; }

        [XmlAttribute]
        public string code { get; set; }

        [XmlAttribute]
        public string number { get; set; }

        [XmlAttribute]
        public bool addOnOnly { get; set; }

        [XmlAttribute]
        public int tileRotate { get; set; }

        public string StyleName { get; set; }
        public string LabelWidth { get; set; }
        public string EstimateWidth { get; set; }
        public string PatternWidth { get; set; }
        public string PatternHeight { get; set; }
        public double PatternDrop { get; set; }
        public double ExtraWaste { get; set; }
        public bool ExtraWasteIsUnits { get; set; }
        public int MaxTseams { get; set; }
        public string CutGap { get; set; }
        public string CutGapMethod { get; set; }
        public bool SquareCut { get; set; }
        public string SaleUnits { get; set; }
        public double BoxCount { get; set; }
        public double PricePerUnit { get; set; }
        public double CostPerUnit { get; set; }
        public bool Taxable { get; set; }

        /// <summary>
        /// The style name is the text shown when a product is displayed in a list.
        /// </summary>
        public override string ToString()
        {
            return StyleName;
        }

        /// <summary>
        /// Serialized on its own, the root element takes the class name DesktopProduct; inside
        /// DesktopProductCollection each item is written as &lt;Product&gt; instead.
        /// </summary>
        internal string ToXML()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(DesktopProduct));
			using (StringWriter writer = new StringWriter(new StringBuilder()))
			{
				serializer.Serialize(writer, this);
				return writer.ToString();
			}
		}
    }
}
