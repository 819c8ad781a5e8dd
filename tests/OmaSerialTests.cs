using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace galraVel.Tests {
	public class OmaSerialTests {
		internal static Job OmaJob(string number, string deviceType, string fields, int port) {
			var j = new Job { JobNumber = number };
			j.Com.DeviceType = ComCfg.DeviceTypes.OMA;
			j.Com.Port = port.ToString();
			j.OMA.OMADeviceType = deviceType;
			j.OMA.OMAFields = fields;
			j.OMA.OMASupportTracerFormats = "TRCFMT=1;400;E;R;F\r\n";
			return j;
		}

		[Fact]
		public void OmaDeviceGetsAndSendsJobsThroughTheHost() {
			var asked = new List<string>();
			using (new NullModem(21, 22)) {
				var passed = new List<Job>();
				galraVel host = StepOneTwoTests.Host(ComCfg.DeviceTypes.OMA, 21, asked, passed);
				var got = new BlockingCollection<Job>();
				host.OnHostGotJob += (s, e) => got.Add(e.j);
				galraVel device = Trial.Create();
				Job j = OmaJob("101", "EDG", "DBL;SPH", 22);
				device.DeviceStart(j);
				try {
					j = device.DeviceGet(j);
					Assert.True(j.JobSuccess, j.JobResponse);
					Assert.Equal("1", j.OMA.OMADeviceID);
					Assert.Equal("1;400;E;R;F", j.OMA.OMATracerFormat);
					Assert.Contains("STATUS=0;\"OK\"\r\nDO=B\r\nDO=B\r\nDBL=18.00\r\nSPH=-1.50;-1.50\r\nTRCFMT=1;400;E;R;F\r\n", j.OMA.OMAOriginalData);
					Assert.Equal(Job.JobSides.Both, j.JobSide);
					Assert.Equal(18M, j.Left.Tracer.DistanceBetweenLenses);
					Assert.Equal(-1.5M, j.Left.Prescription.SpherePower);
					double[] shape = galraVel.ShapeToDouble(j.Right.Tracer.Shape);
					Assert.Equal(400, shape.Length);
					Assert.Equal(20.0, shape[0], 1);
					Assert.Equal(galraVel.ShapeFlipSideLeft(j.Right.Tracer.Shape), j.Left.Tracer.Shape);

					j.JobNumber = "102";
					j = device.DeviceGet(j);
					Assert.True(j.JobSuccess, j.JobResponse);
					Assert.Contains("DO=R\r\nDO=R\r\n", j.OMA.OMAOriginalData);
					Assert.Equal(Job.JobSides.Right, j.JobSide);

					j.JobNumber = "999";
					j = device.DeviceGet(j);
					Assert.False(j.JobSuccess);
					Assert.Equal("Unable to get job STATUS=1;No such job", j.JobResponse);

					// An id the host never gave out is answered STATUS=5, and the device inits again.
					j.JobNumber = "101";
					j.OMA.OMADeviceID = "77";
					j = device.DeviceGet(j);
					Assert.True(j.JobSuccess, j.JobResponse);
					Assert.Equal("2", j.OMA.OMADeviceID);
					Assert.Equal(new[] { "101", "102", "999", "101" }, asked);
					Assert.Equal(new[] { "EDG:1", "EDG:1", "EDG:1", "EDG:2" }, passed.Select(p => p.OMA.OMADeviceType + ":" + p.OMA.OMADeviceID));

					Job up = StepOneTwoTests.Jobs()["101"];
					up.JobNumber = "555";
					up.Com = j.Com;
					up.OMA = OmaJob("", "TRC", "DBL;SPH", 22).OMA;
					up = device.DeviceSend(up);
					Assert.True(up.JobSuccess, up.JobResponse);
					Job h = TraceTests.Next(got);
					Assert.Equal("555", h.JobNumber);
					Assert.Equal("TRC", h.OMA.OMADeviceType);
					Assert.Equal(-1.5M, h.Left.Prescription.SpherePower);
					Assert.Equal(galraVel.ShapeToDouble(up.Right.Tracer.Shape), galraVel.ShapeToDouble(h.Right.Tracer.Shape));

					Job right = StepOneTwoTests.Jobs()["102"];
					right.JobNumber = "556";
					right.Com = j.Com;
					right.OMA = up.OMA;
					right = device.DeviceSend(right);
					Assert.True(right.JobSuccess, right.JobResponse);
					h = TraceTests.Next(got);
					Assert.Equal(Job.JobSides.Right, h.JobSide);
					Assert.Equal("", h.Left.Tracer.Shape);
				}
				finally {
					device.DeviceStop();
					host.HostStop();
				}
			}
		}
	}
}
