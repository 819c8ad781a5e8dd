/*
 * Holds a mask identifier and five pairs of decimal offsets, each split into an In and an Up
 * component, which XmlSerializer maps to child elements of an EngraverData element. Each field has
 * an initializer, so an element missing from the input leaves that value at zero or an empty
 * string rather than null.
 */
using System.Xml.Serialization;

namespace galraVel
{
    [XmlRoot("EngraverData")]
    public class EngraverData
    {
        [XmlElement("MaskIdentifier")]
        public string MaskIdentifier = "";
        [XmlElement("ReferencePointToDistanceRepPointIn")]
        public decimal ReferencePointToDistanceRepPointIn = 0.0M;
        [XmlElement("ReferencePointToDistanceRepPointUp")]
        public decimal ReferencePointToDistanceRepPointUp = 0.0M;
        [XmlElement("ReferencePointToNearRepPointIn")]
        public decimal ReferencePointToNearRepPointIn = 0.0M;
        [XmlElement("ReferencePointToNearRepPointUp")]
        public decimal ReferencePointToNearRepPointUp = 0.0M;
        [XmlElement("ReferencePointToLayoutRepPointIn")]
        public decimal ReferencePointToLayoutRepPointIn = 0.0M;
        [XmlElement("ReferencePointToLayoutRepPointUp")]
        public decimal ReferencePointToLayoutRepPointUp = 0.0M;
        [XmlElement("LayoutReferenceToEngravingReferencePointIn")]
        public decimal LayoutReferenceToEngravingReferencePointIn = 0.0M;
        [XmlElement("LayoutReferenceToEngravingReferencePointUp")]
        public decimal LayoutReferenceToEngravingReferencePointUp = 0.0M;
        /// <summary>
        /// The In and Up fields of a pair are stored independently, and nothing in this class keeps
        /// the two components of a pair consistent.
        /// </summary>
        [XmlElement("BlankCenterToReferencePointIn")]
        public decimal BlankCenterToReferencePointIn = 0.0M;
        [XmlElement("BlankCenterToReferencePointUp")]
        public decimal BlankCenterToReferencePointUp = 0.0M;
    }
}
