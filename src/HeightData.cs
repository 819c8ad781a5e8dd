/*
 * Wraps one row of a height matrix as a single string element that starts empty.
 */
using System;
using System.Xml.Serialization;

namespace galraVel
{
	[XmlRootAttribute("HeightData")]
	public class HeightData
	{
		[XmlElement("Row")]
		public String Row = "";
	}
}
