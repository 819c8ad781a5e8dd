/*
 * Carries a flat record of decimal, int and enum values that XmlSerializer maps to and from an
 * EdgerData element, with one child element per public field. Each field's initializer is the
 * value kept when its element is missing from the input. The nested enums are written and read by
 * member name rather than by number.
 */
using System.Xml.Serialization;

namespace galraVel
{
    [XmlRoot("EdgerData")]
    public class EdgerData
    {
        /// <summary>
        /// This field has no initializer, so a new instance, or one whose element is absent, holds
        /// 0, which is None rather than Unknown.
        /// </summary>
        [XmlElement("PinBevelSpecial")]
        public PinBevelSpecials PinBevelSpecial;
        /// <summary>
        /// This also starts at 0, which means NoPolish, not Unknown.
        /// </summary>
        [XmlElement("Polish")]
        public Polishs Polish;

        [XmlElement("BevelCurve")]
        public decimal BevelCurve = 0.0M;
        [XmlElement("BevelModifier")]
        public decimal BevelModifier = 0.0M;
        [XmlElement("BevelPosition")]
        public BevelPositions BevelPosition = BevelPositions.Automatic;
        [XmlElement("IncreaseBBy")]
        public decimal IncreaseBBy = 0.0M;
        /// <summary>
        /// This is the only int setting, and it defaults to 5 where the others default to zero.
        /// </summary>
        [XmlElement("ClampPressure")]
        public int ClampPressure = 5;
        [XmlElement("IncreaseCircumferenceBy")]
        public decimal IncreaseCircumferenceBy = 0.0M;
        [XmlElement("FrameCurve")]
        public decimal FrameCurve = 0.0M;
        [XmlElement("FrontPinBevelWidth")]
        public decimal FrontPinBevelWidth = 0.0M;
        [XmlElement("GrooveDepth")]
        public decimal GrooveDepth = 0.0M;
        [XmlElement("GrooveWidth")]
        public decimal GrooveWidth = 0.0M;
        [XmlElement("MeasureAndCutToCircumference")]
        public decimal MeasureAndCutToCircumference = 0.0M;
        [XmlElement("PinBevelWidth")]
        public decimal PinBevelWidth = 0.0M;
        [XmlElement("SafetyBevelDepth")]
        public decimal SafetyBevelDepth = 0.0M;
        [XmlElement("LeastHangover")]
        public decimal LeastHangover = 0.0M;

        /// <summary>
        /// Values 6, 8 and 9 have no member. XmlSerializer rejects an undefined enum value when
        /// writing, so a cast from a raw integer must land on one of the listed members.
        /// </summary>
        public enum BevelPositions : int
        {
            Unknown = -1,
            Manual = 0,
            // summary: Follow front.
            FollowFront = 1,
            // summary: Percent back.
            PercentBack = 2,
            // summary: Frame curve.
            FrameCurve = 3,
            // summary: Fifty fifty.
            FiftyFifty = 4,
            // summary: Follow back.
            FollowBack = 5,
            // summary: Automatic.
            Automatic = 7,
            FreeFloat = 10,
        }

        public enum PinBevelSpecials : int
        {
            Unknown = -1,
            // summary: None.
            None = 0,
            // summary: Heavy Champfer.
            HeavyChampfer = 1,
        }
        public enum Polishs : int
        {
            Unknown = -1,
            // summary: No polish, single bevel lens.
            NoPolish = 0,
            // summary: Bevel and polish lens.
            PolishEdgeAndPinBevels = 1,
            // summary: Polish pin bevels only.
            PolishPinBevelsOnly = 2,
            PolishEdgeOnly = 3,
        }

    }
}
