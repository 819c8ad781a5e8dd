using System.Xml.Serialization;

namespace galraVel
{
    /// <summary>
    /// One drilled feature per record; a hole uses the start point and diameter, and a slot also
    /// uses the end point.
    /// </summary>
    [XmlRoot("DrillData")]
    public class DrillData
    {
        /// <summary>
        /// Has no initializer, so it defaults to None (0), the only enum here without an Unknown
        /// member.
        /// </summary>
        [XmlElement("FeatureLocation")]
        public FeatureLocations FeatureLocation;
        [XmlElement("StartX")]
        public decimal StartX = 0.0M;
        [XmlElement("StartY")]
        public decimal StartY = 0.0M;
        [XmlElement("Diameter")]
        public decimal Diameter = 0.0M;
        [XmlElement("EndX")]
        public decimal EndX = 0.0M;
        [XmlElement("EndY")]
        public decimal EndY = 0.0M;
        [XmlElement("Depth")]
        public decimal Depth = 0.0M;
        /// <summary>
        /// Defaults to Unknown (-1), so a new record does not name a feature type until one is set.
        /// </summary>
        [XmlElement("FeatureType")]
        public FeatureTypes FeatureType = FeatureTypes.Unknown;
        /// <summary>
        /// Defaults to Front; LateralAngle and VerticalAngle apply only when the mode is Specific.
        /// </summary>
        [XmlElement("AngleMode")]
        public AngleModes AngleMode = AngleModes.Front;
        [XmlElement("LateralAngle")]
        public decimal LateralAngle = 0.0M;
        [XmlElement("VerticalAngle")]
        public decimal VerticalAngle = 0.0M;

        /// <summary>
        /// Value 0 has no member; an uninitialized AngleModes field would hold a value outside the
        /// named set.
        /// </summary>
        public enum AngleModes : int
        {
            Unknown = -1,
            // summary: Sets the feature's tilt relative to the lens surface front.
            Front = 1,
            // summary: Sets the feature's tilt relative to the lens surface back.
            Back = 2,
            // summary: Sets the feature to a specific lateral and vertical angle.
            Specific = 3,
        }

        // summary: These values are used to indicate the location of a feature on the round lens blank.
        public enum FeatureLocations : int
        {
            // summary: None.
            None = 0,
            // summary: Center, a feature in the center of the lens.
            Center = 1,
            // summary: Center Front, a feature in the center of the lens on the front surface.
            CenterFront = 2,
            // summary: Center Rear, a feature in the center of the lens on the rear surface.
            CenterRear = 3,
            // summary: Edge Nasal, a feature on the nasal edge of the lens.
            EdgeNasal = 4,
            // summary: Edge Nasal Front, a feature on the nasal edge of the lens on the front surface.
            EdgeNasalFront = 5,
            // summary: Edge Nasal Rear, a feature on the nasal edge of the lens on the rear surface.
            EdgeNasalRear = 6,
            // summary: Edge Temporal, a feature on the temple edge of the lens.
            EdgeTemporal = 7,
            // summary: Edge Temporal Front, a feature on the temple edge of the lens on the front surface.
            EdgeTemporalFront = 8,
            // summary: Edge Temporal Rear, a feature on the temple edge of the lens on the rear surface.
            EdgeTemporalRear = 9,
            // summary: Box Nasal, a feature on the nasal edge of the lens.
            BoxNasal = 10,
            // summary: Box Nasal Front, a feature on the nasal edge of the lens on the front surface.
            BoxNasalFront = 11,
            // summary: Box Nasal Rear, a feature on the nasal edge of the lens on the rear surface.
            BoxNasalRear = 12,
            // summary: Box Temporal, a feature on the temple edge of the lens.
            BoxTemporal = 13,
            // summary: Box Temporal Front, a feature on the temple edge of the lens on the front surface.
            BoxTemporalFront = 14,
            // summary: Box Temporal Rear, a feature on the temple edge of the lens on the rear surface.
            BoxTemporalRear = 15,
        }

        /// <summary>
        /// Value 0 has no member, so default(FeatureTypes) names no type; this field is always
        /// given Unknown instead.
        /// </summary>
        public enum FeatureTypes : int
        {
            Unknown = -1,
            // summary: Hole or Slot, a circular hole drilled or a straight segment between two points.
            HoleOrSlot = 1,
            // summary: Rectangle, freeform shape in a lens.
            Rectangle = 2,
        }
    }
}
