/*
 * Runs a LensMaker device against a LensMaker host over the socat pair COM15–COM16, once for each
 * of the two types. Each round fetches a both-sides job, a right-only job and an unknown one.
 * StepOneTwoTests.Host answers from its job table and records in asked each number it is asked
 * for, so the last check covers both rounds.
 */
using System.Collections.Generic;
using Xunit;

namespace galraVel.Tests {
	public class LensMakerTests {
		[Fact]
		public void LensMakerDeviceGetsGeneratorValuesFromTheHost() {
			var asked = new List<string>();
			// The pty pair and the device object last through both types; each type gets a new
			// host on COM15.
			using (new NullModem(15, 16)) {
				galraVel device = Trial.Create();
				foreach (var type in new[] { ComCfg.DeviceTypes.LensMaker150, ComCfg.DeviceTypes.LensMaker170 }) {
					galraVel host = StepOneTwoTests.Host(type, 15, asked);
					try {
						// Job 101 has both sides, and the probe methods differ by side: OffCenter
						// and Off on the right, PreCut and ReTrue on the left.
						Job both = StepOneTwoTests.Get(device, type, 16, "101");
						Assert.True(both.JobSuccess, both.JobResponse);
						Assert.Equal(6.25M, both.Right.Generator.Base);
						Assert.Equal(180M, both.Left.Prescription.CylinderAxis);
						Assert.Equal(70M, both.Left.Lens.BlankDiameter);
						Assert.Equal(GeneratorData.LensProbeMethods.OffCenter, both.Right.Generator.LensProbeMethod);
						Assert.Equal(GeneratorData.LapProbeMethods.Off, both.Right.Generator.LapProbeMethod);
						Assert.Equal(GeneratorData.LensProbeMethods.PreCut, both.Left.Generator.LensProbeMethod);
						Assert.Equal(GeneratorData.LapProbeMethods.ReTrue, both.Left.Generator.LapProbeMethod);
						// 1.50 always cribs round; on 1.70 a cribbing diameter of 2 means oval.
						var oval = type == ComCfg.DeviceTypes.LensMaker170 ? GeneratorData.CribbingTypes.Oval : GeneratorData.CribbingTypes.Circular;
						Assert.Equal(oval, both.Right.Generator.CribbingType);
						Assert.Equal(GeneratorData.CribbingTypes.Circular, both.Left.Generator.CribbingType);

						Job right = StepOneTwoTests.Get(device, type, 16, "102");
						Assert.True(right.JobSuccess, right.JobResponse);
						Assert.Equal(oval, right.Right.Generator.CribbingType);
						Assert.Equal(70M, right.Right.Lens.BlankDiameter);
						// The left side of the right-only job 102 keeps the Default probe method.
						Assert.Equal(GeneratorData.LensProbeMethods.Default, right.Left.Generator.LensProbeMethod);

						Assert.False(StepOneTwoTests.Get(device, type, 16, "999").JobSuccess);
					}
					finally {
						// Stopping in finally frees COM15 for the next type's host even after a
						// failed assert.
						host.HostStop();
					}
				}
				// Three requests per type over two types make six entries, and 999 is recorded
				// even though it fails.
				Assert.Equal(new[] { "101", "102", "999", "101", "102", "999" }, asked);
			}
		}
	}
}
