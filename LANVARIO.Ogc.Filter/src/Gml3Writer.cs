using System.Xml;

namespace LANVARIO.Ogc.Filter
{
	/// <summary>
	/// Which coordinate values of a DPoint are meaningful.
	/// </summary>
	internal enum Dimensions
	{
		XY = 2,
		XYZM = 4
	}

	/// <summary>
	/// A rectangle given by two corners, kept in the order they were passed.
	/// </summary>
	internal struct DRect
	{
		internal double X1;
		internal double Y1;
		internal double X2;
		internal double Y2;

		internal DRect(double x1, double y1, double x2, double y2)
		{
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
		}
	}

	/// <summary>
	/// Writes geometries as GML 3.1 elements. Coordinates go through XmlConvert, so the output
	/// does not depend on the culture.
	/// </summary>
	internal static class Gml3Writer
	{
		private const string GML_NAMESPACE_URI = "http://www.opengis.net/gml";

		/// <summary>
		/// Writes a gml:Envelope whose lower corner is (X1 Y1) and upper corner (X2 Y2); srsName
		/// is written only when a CRS is given.
		/// </summary>
		internal static void PublishEnvelope(XmlWriter w, DRect rect, string crs)
		{
			w.WriteStartElement("gml", "Envelope", GML_NAMESPACE_URI);
			if (!string.IsNullOrEmpty(crs))
				w.WriteAttributeString("srsName", crs);
			w.WriteElementString("gml", "lowerCorner", GML_NAMESPACE_URI, XmlConvert.ToString(rect.X1) + " " + XmlConvert.ToString(rect.Y1));
			w.WriteElementString("gml", "upperCorner", GML_NAMESPACE_URI, XmlConvert.ToString(rect.X2) + " " + XmlConvert.ToString(rect.Y2));
			w.WriteEndElement();
		}
	}
}
