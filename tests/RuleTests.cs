/*
 * Checks the point-cloud recognizer against the 11 shipped training gestures. Each stroke in
 * Play.Strokes must classify as its own key, and a stroke of identical points must still give a
 * class.
 */
using System.Linq;
using PDollarGestureRecognizer;
using UnityEngine;
using Xunit;

public class RuleTests
{
	static Gesture[] TrainingSet() =>
		Resources.LoadAll<TextAsset>("GestureSet/10-stylus-MEDIUM/").Select(t => GestureIO.ReadGestureFromXML(t.text)).ToArray();

	/// <summary>
	/// The y value is negated, turning the y-up pixel strokes upside down.
	/// </summary>
	static Gesture Stroke(string points) =>
		new Gesture(points.Split(' ').Select(p => p.Split(',')).Select(p => new Point(float.Parse(p[0]), -float.Parse(p[1]), 0)).ToArray());

	[Fact]
	public void Gestures_DrawnByHand_AreRecognized()
	{
		Gesture[] set = TrainingSet();
		Assert.Equal(11, set.Length);
		foreach (var stroke in Play.Strokes)
			Assert.Equal(stroke.Key, PointCloudRecognizer.Classify(Stroke(stroke.Value), set).GestureClass);
	}

	[Fact]
	public void Gestures_CoincidentPoints_GiveAResult()
	{
		Assert.NotEmpty(PointCloudRecognizer.Classify(Stroke("5,5 5,5 5,5"), TrainingSet()).GestureClass);
	}
}
