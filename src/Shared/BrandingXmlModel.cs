/*
 * XmlSerializer shape of the <Branding> root: each property is a wrapper element named after it
 * whose repeated children carry the entries, e.g. <Features><Feature>Export</Feature></Features>.
 * A wrapper absent from the XML leaves its array null, which BrandingResourceResolver treats as no
 * restriction or no entry.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Shared
{
    [Serializable()]
    [DebuggerStepThrough()]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false, ElementName = "Branding")]
    public class BrandingXmlModel
    {
        [XmlArrayItem("ProductId", IsNullable = false)]
        public string[] Products { get; set; }

        [XmlArrayItem("Feature", IsNullable = false)]
        public string[] Features { get; set; }

        [XmlArrayItem("String", IsNullable = false)]
        public BrandingString[] Strings { get; set; }

        [XmlArrayItem("Image", IsNullable = false)]
        public BrandingImage[] Images { get; set; }

        /// <summary>
        /// Theme and OemId both hold &lt;Item&gt; children; only the wrapper element name tells
        /// them apart.
        /// </summary>
        [XmlArrayItem("Item", IsNullable = false)]
        public BrandingItem[] Theme { get; set; }

        [XmlArrayItem("Item", IsNullable = false)]
        public BrandingItem[] OemId { get; set; }
    }
}
