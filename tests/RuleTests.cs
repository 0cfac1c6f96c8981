using System.Linq;
using PDollarGestureRecognizer;
using UnityEngine;
using Xunit;

public class RuleTests
{
	static Gesture[] TrainingSet() =>
		Resources.LoadAll<TextAsset>("GestureSet/10-stylus-MEDIUM/").Select(t => GestureIO.ReadGestureFromXML(t.text)).ToArray();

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
	public void Gestures_OnePointOrCoincidentPoints_GiveAResult()
	{
		foreach (string points in new[] { "5,5", "5,5 5,5 5,5" })
		{
			Result result = PointCloudRecognizer.Classify(Stroke(points), TrainingSet());
			Assert.NotEmpty(result.GestureClass);
			Assert.False(float.IsNaN(result.Score));
		}
	}

	[Fact]
	public void Boosts_DefaultsAndRoundTrip()
	{
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory().FullName;
		new Boosts().SetBoostsList();
		var list = new Boosts().GetBoostsList("boosts list");
		Assert.Equal(new[] { "Super punch", "Time freezer", "Extra live", "Coin doubler", "Shield", "Magnet" }, list.Select(b => b.title));
		Assert.All(list, b => Assert.Equal((1, 100), (b.level, b.coinCost)));
		list[5].level = 3;
		list[5].coinCost = 400;
		new Boosts().SaveBoostsList(list, "other");
		var read = new Boosts().GetBoostsList("other");
		Assert.Equal((5, "Magnet", 3, 400), (read[5].id, read[5].title, read[5].level, read[5].coinCost));
	}
}
