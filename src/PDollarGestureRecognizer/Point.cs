/*
 * One sampled point of a stroke: its position and the stroke it belongs to.
 */
namespace PDollarGestureRecognizer
{
	public class Point
	{
		public float X, Y;
		public int StrokeID;

		public Point(float x, float y, int strokeId)
		{
			X = x;
			Y = y;
			StrokeID = strokeId;
		}
	}
}
