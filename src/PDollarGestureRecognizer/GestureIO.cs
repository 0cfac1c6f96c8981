/*
 * Reads a gesture from XML: <Gesture Name="..."><Stroke><Point X=".." Y=".."/>...</Stroke>...</Gesture>,
 * the strokes numbered in their order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace PDollarGestureRecognizer
{
	public class GestureIO
	{
		public static Gesture ReadGestureFromXML(string xml)
		{
			var document = new XmlDocument();
			document.LoadXml(xml);
			var points = new List<Point>();
			// Strokes are numbered from 0 in document order, and Gesture uses that number to leave
			// the jump between strokes out of the path.
			int strokeId = 0;
			foreach (XmlElement stroke in document.DocumentElement.GetElementsByTagName("Stroke"))
			{
				// The invariant culture reads the coordinates the same way under any locale. A
				// missing attribute gives an empty string, and float.Parse then throws.
				foreach (XmlElement point in stroke.GetElementsByTagName("Point"))
					points.Add(new Point(float.Parse(point.GetAttribute("X"), CultureInfo.InvariantCulture), float.Parse(point.GetAttribute("Y"), CultureInfo.InvariantCulture), strokeId));
				strokeId++;
			}
			// The returned points are already normalized by the Gesture constructor.
			return new Gesture(points.ToArray(), document.DocumentElement.GetAttribute("Name"));
		}

		public static Gesture ReadGestureFromFile(string fileName)
		{
			return ReadGestureFromXML(File.ReadAllText(fileName));
		}
	}
}
