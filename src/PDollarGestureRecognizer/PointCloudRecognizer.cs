/*
 * The $P point-cloud recognizer: a candidate gets the class of the training gesture whose cloud
 * it matches at the least cost. Matching is greedy: from several starting points, each point of
 * one cloud takes the nearest unmatched point of the other, earlier matches weighing more.
 */
using System;

namespace PDollarGestureRecognizer
{
	public class PointCloudRecognizer
	{
		public static Result Classify(Gesture candidate, Gesture[] trainingSet)
		{
			float best = float.MaxValue;
			string gestureClass = "";
			foreach (Gesture template in trainingSet)
			{
				float distance = GreedyCloudMatch(candidate.Points, template.Points);
				if (distance < best)
				{
					best = distance;
					gestureClass = template.Name;
				}
			}
			return new Result { GestureClass = gestureClass, Score = gestureClass == "" ? 0f : Math.Max((2f - best) / 2f, 0f) };
		}

		static float GreedyCloudMatch(Point[] points1, Point[] points2)
		{
			int n = points1.Length;
			int step = (int)Math.Floor(Math.Pow(n, 0.5));
			float min = float.MaxValue;
			for (int start = 0; start < n; start += step)
				min = Math.Min(min, Math.Min(CloudDistance(points1, points2, start), CloudDistance(points2, points1, start)));
			return min;
		}

		static float CloudDistance(Point[] points1, Point[] points2, int start)
		{
			int n = points1.Length;
			bool[] matched = new bool[n];
			float sum = 0f;
			for (int k = 0; k < n; k++)
			{
				Point p = points1[(start + k) % n];
				int index = -1;
				float min = float.MaxValue;
				for (int j = 0; j < n; j++)
				{
					float d = Gesture.Distance(p, points2[j]);
					if (!matched[j] && d < min)
					{
						min = d;
						index = j;
					}
				}
				matched[index] = true;
				sum += (1f - (float)k / n) * min;
			}
			return sum;
		}
	}
}
