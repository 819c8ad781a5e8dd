/*
 * Records one inspection as two kinds of public fields that XmlSerializer maps to child elements
 * of an InspectionData element: decimal readings prefixed Measured, and verdicts prefixed Results
 * that take Failed, Passed or NotTested. Readings default to 0.0 and most verdicts default to
 * TestResults.Unknown. An element absent from the input therefore leaves its reading at zero and
 * its verdict at Unknown rather than Failed. Readings are grouped by the reference point named in
 * their suffix. Nothing in the class derives a verdict from a reading.
 */
using System.Xml.Serialization;

namespace galraVel
{
    [XmlRoot("InspectionData")]
    public class InspectionData
    {
        /// <summary>
        /// Starts at Unknown (-1), which keeps a missing verdict apart from Failed, whose value 0
        /// is what a TestResults field without an initializer would hold.
        /// </summary>
        [XmlElement("ResultsSpherePower")]
        public TestResults ResultsSpherePower = TestResults.Unknown;
        /// <summary>
        /// XmlSerializer writes these by member name, so the XML carries text such as Passed, not
        /// 1. NotTested sits at 9, leaving 2 to 8 undefined, and an input element naming no member
        /// makes deserialization fail.
        /// </summary>
        public enum TestResults : int
        {
            Unknown = -1,
            // summary: Test failed.
            Failed = 0,
            // summary: Test passed.
            Passed = 1,
            // summary: Not tested.
            NotTested = 9,
        }

        /// <summary>
        /// Every Measured value starts at 0.0M, so a reading of exactly zero and a reading whose
        /// element was absent look the same once loaded.
        /// </summary>
        [XmlElement("MeasuredAddPower")]
        public decimal MeasuredAddPower = 0.0M;
        [XmlElement("MeasuredCylinderAxis")]
        public decimal MeasuredCylinderAxis = 0.0M;
        [XmlElement("MeasuredCenterThickness")]
        public decimal MeasuredCenterThickness = 0.0M;
        [XmlElement("MeasuredCylinderPower")]
        public decimal MeasuredCylinderPower = 0.0M;
        [XmlElement("MeasuredLensDiameter")]
        public decimal MeasuredLensDiameter = 0.0M;
        [XmlElement("MeasuredPrismAxis")]
        public decimal MeasuredPrismAxis = 0.0M;
        [XmlElement("MeasuredPrism")]
        public decimal MeasuredPrism = 0.0M;
        [XmlElement("MeasuredFromLayoutToPrismIn")]
        public decimal MeasuredFromLayoutToPrismIn = 0.0M;
        [XmlElement("MeasuredFromLayoutToPrismUp")]
        public decimal MeasuredFromLayoutToPrismUp = 0.0M;
        [XmlElement("MeasuredSpherePower")]
        public decimal MeasuredSpherePower = 0.0M;
        /// <summary>
        /// From here the same five quantities (sphere, cylinder power and axis, prism and prism
        /// axis) repeat for the distance, near and prism reference points, with the frame-center
        /// In/Up pair between the distance and near groups.
        /// </summary>
        [XmlElement("MeasuredCylinderAxisAtDistanceRefPoint")]
        public decimal MeasuredCylinderAxisAtDistanceRefPoint = 0.0M;
        [XmlElement("MeasuredCylinderPowerAtDistanceRefPoint")]
        public decimal MeasuredCylinderPowerAtDistanceRefPoint = 0.0M;
        [XmlElement("MeasuredPrismAxisAtDistanceRefPoint")]
        public decimal MeasuredPrismAxisAtDistanceRefPoint = 0.0M;
        [XmlElement("MeasuredPrismAtDistanceRefPoint")]
        public decimal MeasuredPrismAtDistanceRefPoint = 0.0M;
        [XmlElement("MeasuredSpherePowerAtDistanceRefPoint")]
        public decimal MeasuredSpherePowerAtDistanceRefPoint = 0.0M;
        [XmlElement("MeasuredFrameCenterToLayoutRefPointIn")]
        public decimal MeasuredFrameCenterToLayoutRefPointIn = 0.0M;
        [XmlElement("MeasuredFrameCenterToLayoutRefPointUp")]
        public decimal MeasuredFrameCenterToLayoutRefPointUp = 0.0M;
        [XmlElement("MeasuredCylinderAxisAtNearRefPoint")]
        public decimal MeasuredCylinderAxisAtNearRefPoint = 0.0M;
        [XmlElement("MeasuredCylinderPowerAtNearRefPoint")]
        public decimal MeasuredCylinderPowerAtNearRefPoint = 0.0M;
        [XmlElement("MeasuredPrismAxisAtNearRefPoint")]
        public decimal MeasuredPrismAxisAtNearRefPoint = 0.0M;
        [XmlElement("MeasuredPrismAtNearRefPoint")]
        public decimal MeasuredPrismAtNearRefPoint = 0.0M;
        [XmlElement("MeasuredSpherePowerAtNearRefPoint")]
        public decimal MeasuredSpherePowerAtNearRefPoint = 0.0M;
        [XmlElement("MeasuredCylinderAxisAtPrismRefPoint")]
        public decimal MeasuredCylinderAxisAtPrismRefPoint = 0.0M;
        [XmlElement("MeasuredCylinderPowerAtPrismRefPoint")]
        public decimal MeasuredCylinderPowerAtPrismRefPoint = 0.0M;
        [XmlElement("MeasuredPrismAxisAtPrismRefPoint")]
        public decimal MeasuredPrismAxisAtPrismRefPoint = 0.0M;
        [XmlElement("MeasuredPrismAtPrismRefPoint")]
        public decimal MeasuredPrismAtPrismRefPoint = 0.0M;
        [XmlElement("MeasuredSpherePowerAtPrismRefPoint")]
        public decimal MeasuredSpherePowerAtPrismRefPoint = 0.0M;
        /// <summary>
        /// Each of these TestResults verdicts follows the same rule as ResultsSpherePower: it
        /// starts at Unknown and changes only when its element is present or code assigns it.
        /// </summary>
        [XmlElement("ResultsAddPower")]
        public TestResults ResultsAddPower = TestResults.Unknown;
        [XmlElement("ResultsCosmeticsAppearance")]
        public TestResults ResultsCosmeticsAppearance = TestResults.Unknown;
        [XmlElement("ResultsLensDiameter")]
        public TestResults ResultsLensDiameter = TestResults.Unknown;
        [XmlElement("ResultsDistancePD")]
        public TestResults ResultsDistancePD = TestResults.Unknown;
        [XmlElement("ResultsNearPD")]
        public TestResults ResultsNearPD = TestResults.Unknown;
        [XmlElement("ResultsCylinderAxis")]
        public TestResults ResultsCylinderAxis = TestResults.Unknown;
        [XmlElement("ResultsCenterThickness")]
        public TestResults ResultsCenterThickness = TestResults.Unknown;
        [XmlElement("ResultsCylinderPower")]
        public TestResults ResultsCylinderPower = TestResults.Unknown;
        [XmlElement("ResultsPrismAxis")]
        public TestResults ResultsPrismAxis = TestResults.Unknown;
        [XmlElement("ResultsPrism")]
        public TestResults ResultsPrism = TestResults.Unknown;
        /// <summary>
        /// Horizontal and vertical imbalance are separate verdicts, and this class has no combined
        /// result for them.
        /// </summary>
        [XmlElement("ResultsPrismHorizImbalance")]
        public TestResults ResultsPrismHorizImbalance = TestResults.Unknown;
        [XmlElement("ResultsPrismVertImbalance")]
        public TestResults ResultsPrismVertImbalance = TestResults.Unknown;
        [XmlElement("ResultsFromLayoutToPrismIn")]
        public TestResults ResultsFromLayoutToPrismIn = TestResults.Unknown;
        [XmlElement("ResultsFromLayoutToPrismUp")]
        public TestResults ResultsFromLayoutToPrismUp = TestResults.Unknown;
        [XmlElement("ResultsShape")]
        public TestResults ResultsShape = TestResults.Unknown;
        [XmlElement("ResultsPrismReferencePointHeight")]
        public TestResults ResultsPrismReferencePointHeight = TestResults.Unknown;
        [XmlElement("ResultsReflectivity")]
        public TestResults ResultsReflectivity = TestResults.Unknown;
        [XmlElement("ResultsTransmission")]
        public TestResults ResultsTransmission = TestResults.Unknown;
        [XmlElement("ResultsTransmissionBalance")]
        public TestResults ResultsTransmissionBalance = TestResults.Unknown;
        /// <summary>
        /// Despite the Results prefix, these three are decimals defaulting to 0.0M, not
        /// TestResults, so they carry a number rather than a verdict and are written as numeric
        /// text.
        /// </summary>
        [XmlElement("ResultsThroughPowerErrorHorizontalDeviation")]
        public decimal ResultsThroughPowerErrorHorizontalDeviation = 0.0M;
        [XmlElement("ResultsThroughPowerErrorVerticalDeviation")]
        public decimal ResultsThroughPowerErrorVerticalDeviation = 0.0M;
        [XmlElement("ResultsThroughPowerErrorRotationalShift")]
        public decimal ResultsThroughPowerErrorRotationalShift = 0.0M;
    }
}
