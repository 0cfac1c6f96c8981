/*
 * A named point cloud, normalized as $P does: resampled to a fixed count of points, scaled to the
 * unit box keeping its proportions, and moved so that its centroid is the origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDollarGestureRecognizer
{
	public class Gesture
	{
		public const int SAMPLING_RESOLUTION = 32;

		public Point[] Points;
		public string Name;

		public Gesture(Point[] points, string gestureName = "")
		{
			Name = gestureName;
			Points = TranslateToOrigin(Scale(Resample(points, SAMPLING_RESOLUTION)));
		}

		static Point[] Scale(Point[] points)
		{
			float minX = points.Min(p => p.X), minY = points.Min(p => p.Y);
			float size = Math.Max(points.Max(p => p.X) - minX, points.Max(p => p.Y) - minY);
			if (size == 0f)
				size = 1f;
			return points.Select(p => new Point((p.X - minX) / size, (p.Y - minY) / size, p.StrokeID)).ToArray();
		}

		static Point[] TranslateToOrigin(Point[] points)
		{
			float cx = points.Average(p => p.X), cy = points.Average(p => p.Y);
			return points.Select(p => new Point(p.X - cx, p.Y - cy, p.StrokeID)).ToArray();
		}

		// Points evenly spaced along the strokes; the jump from one stroke to the next is not part of the path.
		static Point[] Resample(Point[] points, int n)
		{
			float interval = PathLength(points) / (n - 1);
			var source = new List<Point>(points);
			var result = new List<Point> { source[0] };
			float walked = 0f;
			for (int i = 1; i < source.Count && interval > 0f; i++)
			{
				if (source[i].StrokeID != source[i - 1].StrokeID)
					continue;
				float d = Distance(source[i - 1], source[i]);
				if (walked + d >= interval && d > 0f)
				{
					float t = (interval - walked) / d;
					var q = new Point(source[i - 1].X + t * (source[i].X - source[i - 1].X), source[i - 1].Y + t * (source[i].Y - source[i - 1].Y), source[i].StrokeID);
					result.Add(q);
					source.Insert(i, q);
					walked = 0f;
				}
				else
					walked += d;
			}
			while (result.Count < n)
				result.Add(source[source.Count - 1]);
			return result.Take(n).ToArray();
		}

		static float PathLength(Point[] points)
		{
			float length = 0f;
			for (int i = 1; i < points.Length; i++)
				if (points[i].StrokeID == points[i - 1].StrokeID)
					length += Distance(points[i - 1], points[i]);
			return length;
		}

		internal static float Distance(Point a, Point b) => (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
	}
}
