/*
 * Runs a host and a device galraVel on the two ends of a NullModem pair. The host answers the
 * device's requests from a fixed dictionary of jobs through OnHostNeedJob, and the test checks
 * which fields survive the StepOne and StepTwo exchanges. Jobs, Host and Get are internal static
 * so other tests can reuse them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace galraVel.Tests {
	public class StepOneTwoTests {
		/// <summary>
		/// Job 101 has both sides, 102 is right-only, and 103 carries a two-point shape. Both sides
		/// of 101 and 102 get the same values, and only the right side gets a shape.
		/// </summary>
		internal static Dictionary<string, Job> Jobs() {
			var both = new Job { JobNumber = "101", JobSide = Job.JobSides.Both, JobSuccess = true };
			var right = new Job { JobNumber = "102", JobSide = Job.JobSides.Right, JobSuccess = true };
			foreach (Job j in new[] { both, right }) {
				foreach (SideData s in new[] { j.Right, j.Left }) {
					s.Lens.BlankDiameter = 70;
					s.Lens.BlankFront = 4.25M;
					s.Lens.LensName = "SV";
					s.Prescription.CylinderAxis = 90;
					s.Prescription.SpherePower = -1.5M;
					s.Tracer.FrameA = 50;
					s.Tracer.DistanceBetweenLenses = 18;
					s.Lens.SegWidth = 14;
					s.Lens.LensType = LensData.LensTypes.Progressive;
					s.Prescription.FarInterpupillaryDistance = 31.5M;
				}
				// A 400-point square of radius 20; over StepOne it arrives as 100 points.
				j.Right.Tracer.Shape = galraVel.ShapeFromDouble(galraVel.GetSquare(400, 20));
				j.Frame.FrameType = FrameData.FrameTypes.Metal;
				j.Left.Prescription.ThickestEdgeThickness = 5.5M;
				j.Left.Prescription.ThinnestEdgeThickness = 2.25M;
				j.Left.Prescription.NearObjectDistance = 400;
				j.Left.Prescription.SpherePowerAtLayoutReferencePoint = -1.75M;
				j.Left.Inspection.ResultsTransmission = InspectionData.TestResults.Passed;
				j.Right.Generator.CribbingDiameterHorizontal = 2;
				j.Right.Generator.Base = 6.25M;
				j.Right.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.OffCenter;
				j.Right.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.Off;
				j.Left.Generator.CribbingDiameterHorizontal = 58;
				j.Left.Generator.LensProbeMethod = GeneratorData.LensProbeMethods.PreCut;
				j.Left.Generator.LapProbeMethod = GeneratorData.LapProbeMethods.ReTrue;
			}
			// Set after the loop so job 101 alone differs between sides, which lets the tests tell
			// the sides apart.
			both.Left.Lens.BlankFront = 5.5M;
			both.Left.Prescription.CylinderAxis = 180;
			var few = new Job { JobNumber = "103", JobSide = Job.JobSides.Right, JobSuccess = true };
			few.Right.Lens.BlankDiameter = 70;
			few.Right.Tracer.Shape = "20\r\n21";
			return new Dictionary<string, Job> { { "101", both }, { "102", right }, { "103", few } };
		}

		/// <summary>
		/// asked records each number the host is asked for, in order, and passed collects the job
		/// handed to the handler. Unknown numbers get a failed job, but the device reports its own
		/// text rather than this response.
		/// </summary>
		internal static galraVel Host(ComCfg.DeviceTypes type, int port, List<string> asked, List<Job> passed = null) {
			galraVel host = Trial.Create();
			var jobs = Jobs();
			host.OnHostNeedJob += (s, e) => {
				asked.Add(e.JobNumber);
				if (passed != null)
					passed.Add(e.j);
				Job j;
				return jobs.TryGetValue(e.JobNumber, out j) ? j : new Job { JobSuccess = false, JobResponse = "No such job" };
			};
			host.HostStart(new ComCfg { DeviceType = type, Port = port.ToString() });
			return host;
		}

		/// <summary>
		/// DeviceStop sits in finally so the port is released even when DeviceGet throws, letting
		/// the next Get open it again.
		/// </summary>
		internal static Job Get(galraVel device, ComCfg.DeviceTypes type, int port, string number) {
			var j = new Job { JobNumber = number };
			j.Com.DeviceType = type;
			j.Com.Port = port.ToString();
			device.DeviceStart(j);
			try {
				return device.DeviceGet(j);
			}
			finally {
				device.DeviceStop();
			}
		}

		[Fact]
		public void StepOneDeviceGetsJobsFromTheHost() {
			var asked = new List<string>();
			using (new NullModem(11, 12)) {
				galraVel host = Host(ComCfg.DeviceTypes.StepOne, 11, asked);
				// The host then writes what it receives to GalraVelDebugData.In; deleting the file
				// first leaves only this test's requests in it.
				host.bDebugInputOutput = true;
				File.Delete("GalraVelDebugData.In");
				galraVel device = Trial.Create();
				try {
					// Sent with leading zeros, yet the handler is asked for 101 and the job comes
					// back as 101.
					Job both = Get(device, ComCfg.DeviceTypes.StepOne, 12, "00101");
					Assert.True(both.JobSuccess, both.JobResponse);
					Assert.Equal("101", both.JobNumber);
					Assert.Equal(Job.JobSides.Both, both.JobSide);
					Assert.Equal(4.25M, both.Right.Lens.BlankFront);
					Assert.Equal(5.5M, both.Left.Lens.BlankFront);
					Assert.Equal(180M, both.Left.Prescription.CylinderAxis);
					double[] shape = galraVel.ShapeToDouble(both.Right.Tracer.Shape);
					// The 400-point square arrives as 100 points, with its first radius 20 to one
					// decimal, and the left side shows the right side's shape.
					Assert.Equal(100, shape.Length);
					Assert.Equal(20.0, shape[0], 1);
					Assert.Equal(both.Right.Tracer.Shape, both.Left.Tracer.Shape);

					Job right = Get(device, ComCfg.DeviceTypes.StepOne, 12, "102");
					Assert.True(right.JobSuccess, right.JobResponse);
					Assert.Equal(Job.JobSides.Right, right.JobSide);
					// A right-only job leaves the left side at zero and an empty shape.
					Assert.Equal(0M, right.Left.Lens.BlankFront);
					Assert.Equal("", right.Left.Tracer.Shape);

					// A shape of two points goes out as its first point.
					Job few = Get(device, ComCfg.DeviceTypes.StepOne, 12, "103");
					Assert.True(few.JobSuccess, few.JobResponse);
					Assert.Equal(new[] { 20.0 }, galraVel.ShapeToDouble(few.Right.Tracer.Shape));

					Job unknown = Get(device, ComCfg.DeviceTypes.StepOne, 12, "999");
					Assert.False(unknown.JobSuccess);
					// The device reports this text rather than the handler's "No such job".
					Assert.Equal("Job not found.", unknown.JobResponse);
					Assert.Equal(new[] { "101", "102", "103", "999" }, asked);
					// Each request reaches the host as BL1 followed by the number exactly as it
					// was typed.
					Assert.Equal("BL1\r\n00101\r\nBL1\r\n102\r\nBL1\r\n103\r\nBL1\r\n999\r\n", File.ReadAllText("GalraVelDebugData.In"));
				}
				finally {
					host.HostStop();
				}
			}
		}
	
		[Fact]
		public void StepTwoDeviceGetsJobsFromTheHost() {
			var asked = new List<string>();
			using (new NullModem(13, 14)) {
				galraVel host = Host(ComCfg.DeviceTypes.StepTwo, 13, asked);
				galraVel device = Trial.Create();
				try {
					// StepTwo also carries lens name, sphere, seg width, lens type and far PD, so
					// more fields are checked here than for StepOne.
					Job both = Get(device, ComCfg.DeviceTypes.StepTwo, 14, "101");
					Assert.True(both.JobSuccess, both.JobResponse);
					Assert.Equal(Job.JobSides.Both, both.JobSide);
					Assert.Equal("SV", both.Left.Lens.LensName);
					Assert.Equal(-1.5M, both.Right.Prescription.SpherePower);
					Assert.Equal(180M, both.Left.Prescription.CylinderAxis);
					Assert.Equal(5.5M, both.Left.Lens.BlankFront);
					Assert.Equal(14M, both.Left.Lens.SegWidth);
					Assert.Equal(LensData.LensTypes.Progressive, both.Left.Lens.LensType);
					Assert.Equal(31.5M, both.Left.Prescription.FarInterpupillaryDistance);
					Assert.Equal(100, galraVel.ShapeToDouble(both.Right.Tracer.Shape).Length);
					Assert.Equal(both.Right.Tracer.Shape, both.Left.Tracer.Shape);
					Assert.Equal("Job not found.", Get(device, ComCfg.DeviceTypes.StepTwo, 14, "999").JobResponse);
					Assert.Equal(new[] { "101", "999" }, asked);
				}
				finally {
					host.HostStop();
				}
			}
		}
	}
}
