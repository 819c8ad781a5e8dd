/*
 * Checks that a Job filled in nearly every part (both sides, OMA id, frame, extra info,
 * prescription, surface rows, tracer shape, drill) survives XmlSerializer unchanged. It serializes
 * the job, reads it back, serializes it again and compares the two texts. Xml is shared with
 * OmaSerialTests, which runs an uploaded job through the same round trip.
 */
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace galraVel.Tests {
	public class JobXmlTests {
		/// <summary>
		/// A fresh serializer writes to a StringWriter; the whole text is compared, so any field
		/// that reads back differently shows up as a diff.
		/// </summary>
		internal static string Xml(Job j) {
			var w = new StringWriter();
			new XmlSerializer(typeof(Job)).Serialize(w, j);
			return w.ToString();
		}

		[Fact]
		public void JobWithBothSidesGoesThroughXmlUnchanged() {
			var j = new Job { JobNumber = "4711", JobSide = Job.JobSides.Both };
			j.Com.DeviceType = ComCfg.DeviceTypes.OMA;
			j.OMA.OMADeviceID = "7";
			j.General.WearersName = "Smith";
			j.Frame.Bridge = 18.5M;
			j.ExtraInfo = new[] { new ExtraData { ExtraInfoName = "TRAY", ExtraInfoData = "12" } };
			foreach (SideData side in new[] { j.Right, j.Left }) {
				side.Prescription.SpherePower = -1.25M;
				side.Surface.HeightMatrix = new[] { new HeightData { Row = "1.5 1.6" } };
				// The shape goes in through ShapeFromDouble and is checked at 491 through
				// ShapeToDouble, so both conversions are covered along with the XML.
				side.Tracer.Shape = galraVel.ShapeFromDouble(new[] { 25.0, 26.5, 24.75 });
				side.Drill = new[] { new DrillData { Diameter = 2.2M } };
			}
			// Only the left side gets an axis, so the two sides differ and the check at 490 tells
			// them apart.
			j.Left.Prescription.CylinderAxis = 90M;

			string xml = Xml(j);
			Job back = (Job)new XmlSerializer(typeof(Job)).Deserialize(new StringReader(xml));

			// XML reads a line end inside text as a single \n.
			Assert.Equal(xml.Replace("\r\n", "\n"), Xml(back));
			Assert.Equal("4711", back.JobNumber);
			Assert.Equal(-1.25M, back.Left.Prescription.SpherePower);
			Assert.Equal(90M, back.Left.Prescription.CylinderAxis);
			Assert.Equal(new[] { 25.0, 26.5, 24.75 }, galraVel.ShapeToDouble(back.Right.Tracer.Shape));
			Assert.Equal("12", back.ExtraInfo[0].ExtraInfoData);

			// A result left out, as for a test that was not run, reads as Unknown.
			var none = (InspectionData)new XmlSerializer(typeof(InspectionData)).Deserialize(new StringReader("<InspectionData />"));
			Assert.Equal(InspectionData.TestResults.Unknown, none.ResultsSpherePower);
		}
	}
}
