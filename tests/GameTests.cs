/*
 * xUnit tests that run the game scenes through a host and check their state afterwards. Each test
 * starts a scene, sometimes as a returning player with saved coins, and feeds it steps: clicks,
 * waits, toggles, strokes drawn from the Strokes table and frames run one by one. It then checks
 * Game, Player, enemies, coins, the log and the saved prefs. Spawn builds an enemy that carries
 * exactly the marks a test wants, so a stroke's effect on it is known in advance.
 */
using System.Linq;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

public class GameTests
{
	/// <summary>
	/// Both properties search the scene again on every access, so after a restart they return the
	/// new scene's objects. PauseResumeRestartExit relies on this when it compares the old Game
	/// with the new one.
	/// </summary>
	static Game game => Find<Game>();
	static Player player => Find<Player>();

	/// <summary>
	/// Has Game generate an enemy and runs two frames, then takes the newest enemy. It adds one
	/// shape per mark, numbered from 1, and drops the shape at index 0, which comes before the
	/// added ones. The enemy's own first mark is thereby replaced by the requested ones.
	/// </summary>
	static Enemy Spawn(params string[] marks)
	{
		game.generateRandomEnemies();
		Host.Run(2);
		Enemy enemy = game.enemies.Last();
		for (int i = 0; i < marks.Length; i++)
			enemy.shapes.Add(Shape.Create(enemy.gameObject, marks[i], i + 1));
		enemy.shapes.RemoveAt(0);
		return enemy;
	}

	[Fact]
	public void Tutorial_WalksThroughItsSteps()
	{
		Start();
		Do("click Main.OnPlayButtonClicked", "wait 2.5");
		// Each tutorial step pairs the stroke the message asks for with the guide object that must
		// show while the step waits and hide once it is drawn.
		var steps = new[] { ("vertical line", game.blueLine), ("horizontal line", game.redLine), ("triangle up", game.upTriangle), ("triangle down", game.downTriangle) };
		foreach (var (shape, guide) in steps)
		{
			Assert.Equal("Draw " + shape, game.messageText.text);
			Assert.True(guide.activeSelf);
			Assert.Equal(shape, game.enemies.Single().shapes.Single().name);
			Draw(shape);
			Do("wait 1");
			Assert.False(guide.activeSelf);
		}
		// After the four steps the tutorial is expected to hold four enemies and a full power
		// slider, ready for the flash stroke.
		Assert.Equal(4, game.enemies.Count);
		Assert.Equal(100, game.powerSlider.value);
		Assert.True(game.flashLine.activeSelf && game.hintText.gameObject.activeSelf);
		Draw("flash");
		Do("wait 1");
		Assert.Empty(game.enemies);
		Assert.False(game.flashLine.activeSelf);
		Assert.Equal(2, game.coins.Count);
		Assert.True(game.leftTriangle.activeSelf);
		Draw("coin");
		// One coin stroke must give the hint text, one coin and one diamond together, and must end
		// the tutorial.
		Assert.Equal(("Here you go!", 1, 1), (game.hintText.text, player.coins, player.diamonds));
		Assert.False(game.isTutorial || game.leftTriangle.activeSelf);
		Do("wait 5");
		Assert.NotEmpty(game.enemies);
	}

	[Fact]
	public void Drawing_StrokeTakesTheColourOfItsClass()
	{
		Start("Game", veteran: true);
		// Each "x,y" point of the stroke is fed as a held mouse position for one frame. The line
		// is checked while the button is still down, and it must be gone two frames after release.
		foreach (string p in Strokes["triangle up"].Split(' '))
		{
			Input.SetMouse(true, new Vector3(float.Parse(p.Split(',')[0]), float.Parse(p.Split(',')[1])));
			Host.Run(1);
		}
		// Color32 converts by dividing each byte by 255, so the line colour must match those
		// quotients exactly.
		Assert.Equal(new Color32(238, 240, 74, 255), (Color)Find<LineRenderer>().startColor);
		Input.SetMouse(false, Vector3.zero);
		Host.Run(2);
		Assert.Null(Find<LineRenderer>());
	}

	[Fact]
	public void RegularRound_SpawnsAndAnnouncesMissions()
	{
		Start("Game", veteran: true);
		Assert.Equal("Use 1 Super punch", game.missionCompletePanel.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
		Do("wait 4.5");
		Assert.Single(game.enemies);
		Assert.Single(game.coins);
		Assert.Equal("Kill 10 enemies", game.missionCompletePanel.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
		Do("wait 6");
		Assert.Equal(2, game.level);
		// One level up must have shortened the spawn interval below its starting 4 seconds.
		Assert.True(game.enemyCreatingSpeed < 4f);
		game.level = 25;
		// A negative limit keeps enemies from spawning while the level is forced ahead. At level
		// 26 the interval is expected to be exactly 1 second.
		game.maxEnemyInScene = -1;
		Do("wait 10");
		Assert.Equal((26, 1f), (game.level, game.enemyCreatingSpeed));
	}

	[Fact]
	public void Attack_RemovesMarksKillsAndCombos()
	{
		Start("Game", veteran: true);
		// Two marks: the first stroke must remove only the first mark and leave the enemy alive.
		Enemy enemy = Spawn("triangle up", "vertical line");
		Draw("triangle up");
		Do("wait 1");
		Assert.Equal("vertical line", enemy.shapes.Single().name);
		Assert.True(enemy.isAlive);
		Draw("vertical line");
		Do("wait 1");
		Assert.False(enemy.isAlive);
		Assert.Equal((2, 2), (player.shurikens, player.kills));
		// One kill is expected to fill 100 / powerMax of the power slider.
		Assert.Equal(100 / game.powerMax, game.powerSlider.value);
		Enemy left = Spawn("horizontal line"), right = Spawn("horizontal line");
		left.transform.position = new Vector3(-1, 0, -1);
		// So close above the player that its shuriken starts overlapping it.
		right.transform.position = player.transform.position + new Vector3(0.3f, 1.4f);
		Draw("horizontal line");
		Assert.Equal("double_kill", player.GetComponent<Animator>().state);
		Assert.Equal(2, player.combo);
		Do("wait 1");
		// The two earlier shurikens plus four from the double kill: 2 + 2 * 2 = 6.
		Assert.Equal(2 + 2 * 2, player.shurikens);
		// Drawn twice before the first shuriken lands: the second finds no mark left.
		Spawn("triangle down");
		Draw("triangle down");
		Draw("triangle down");
		Do("wait 1");
		// Script messages log their exceptions instead of throwing, so the log is the only place a
		// failure would show.
		Assert.DoesNotContain("Exception", Log.ToString());
		Draw("magnet");
		Assert.Equal(1, player.combo);
		Do("wait 0.5");
		// Unity's overloaded == makes a destroyed enemy equal null even though this variable still
		// holds it.
		Assert.True(enemy == null);
	}

	[Fact]
	public void SuperPunch_ClearsEveryMark()
	{
		Start("Game", veteran: true);
		Enemy a = Spawn("triangle up", "vertical line"), b = Spawn("triangle down");
		a.transform.position = new Vector3(1, -1, -1);
		b.transform.position = new Vector3(-3.5f, 3.5f, -1);
		game.powerSlider.value = 100;
		Draw("flash");
		// Drawn while the flash shurikens fly: it lands on a, already dead, before b is hit.
		Draw("triangle up");
		Do("wait 1");
		Assert.False(a.isAlive || b.isAlive);
		Assert.Empty(a.shapes);
		// After the flash both enemies are dead, and the expected counters are enemyCounter 0,
		// powerCounter 2 and 3 shurikens.
		Assert.Equal((0, 2, 3), (game.enemyCounter, game.powerCounter, player.shurikens));
		Assert.False(game.flash);
		// With no enemy to count off, flash mode would never end.
		game.powerSlider.value = 100;
		Draw("flash");
		Assert.False(game.flash);
	}

	[Fact]
	public void Boosts_GiveTheirEffectForTheirTime()
	{
		Start("Game", veteran: true);
		// generateBoost is private, so it is reached by reflection.
		MethodInfo generateBoost = typeof(Game).GetMethod("generateBoost", BindingFlags.NonPublic | BindingFlags.Instance);
		// No enemy spawns, so only the boosts change the lives.
		game.maxEnemyInScene = -1;
		// Takes every Strokes key after the sixth as a boost mark, so it relies on the order of
		// that table.
		foreach (string mark in Strokes.Keys.Skip(6))
		{
			generateBoost.Invoke(game, null);
			Host.Run(1);
			Boost boost = Find<Boost>();
			// Gives the boost's first shape the sprite name of the mark about to be drawn; the
			// switch below checks the effect under that same name.
			boost.shapes[0].GetComponent<SpriteRenderer>().sprite.name = mark;
			int lives = player.lives;
			Draw(mark);
			Assert.True(boost == null && !game.isBoost, mark);
			// Any mark not listed here falls to the last arm and must have turned the magnet on.
			Assert.True(mark switch
			{
				"time divider" => Time.timeScale == 0.5f,
				"coin doubler" => player.coinIncreaser == 2,
				"full live" => player.lives == lives + 1,
				"shield" => player.immortal,
				_ => game.magnet,
			}, mark);
			// Eight seconds later every boost effect must be back to its normal value.
			Do("wait 8");
			Assert.True(Time.timeScale == 1f && player.coinIncreaser == 1 && !player.immortal && !game.magnet);
		}
		// A boost that is never drawn must vanish on its own within 9 seconds.
		generateBoost.Invoke(game, null);
		Do("wait 9");
		Assert.True(!game.isBoost && Find<Boost>() == null);
	}

	[Fact]
	public void Coins_CollectedLostOrPulledByMagnet()
	{
		Start("Game", veteran: true);
		game.generateCoins();
		Do("wait 0.1");
		Draw("coin");
		Assert.Equal(1, player.coins);
		Assert.Empty(game.coins);
		game.generateDiamond();
		// An uncollected diamond must disappear within 9.5 seconds and give the player nothing.
		Do("wait 9.5");
		Assert.DoesNotContain(game.coins, c => c.diamond);
		Assert.Equal(0, player.diamonds);
		// With the magnet on, the coins left on screen must reach the player without a stroke.
		game.magnet = true;
		Do("wait 2");
		Assert.Empty(game.coins);
		Assert.True(player.coins > 1);
	}

	[Fact]
	public void DamageAndDeath_SaveTheRoundAndShowResult()
	{
		Start("Game", veteran: true, coins: 40);
		player.immortal = true;
		// Lives, enemy count and enemyCounter must stay at 5, 0 and 0 while the player is
		// immortal, although the enemy still reaches the player.
		Spawn().transform.position = player.transform.position + new Vector3(1.5f, 0);
		Do("wait 2");
		Assert.Equal((5, 0, 0), (player.lives, game.enemies.Count, game.enemyCounter));
		player.immortal = false;
		player.coins = 3;
		player.shurikens = 7;
		Spawn().transform.position = player.transform.position + new Vector3(1.5f, 0);
		Do("wait 2");
		Assert.Equal(4, player.lives);
		player.lives = 1;
		Spawn().transform.position = player.transform.position + new Vector3(1.5f, 0);
		Do("wait 2");
		Assert.True(game.isGameOver);
		Do("wait 6");
		Assert.Equal("Result", Engine.scene);
		// High score and result shurikens take the round's 7 shurikens. Saved coins become the
		// starting 40 plus the round's 3, which is 43.
		Assert.Equal((7, 7, 3, 43), (Pref("high score"), Pref("result shurikens"), Pref("result coins"), Pref("coins")));
		// The third on-going mission is expected to show progress 3, the round's coin count.
		Assert.Equal(3, new Missions().GetMissionsList("on going missions list")[2].from);
	}

	[Fact]
	public void PauseResumeRestartExit()
	{
		Start("Game", veteran: true);
		Do("click Game.PauseGame");
		Assert.True(Time.timeScale == 0f && game.settingPanel.gameObject.activeSelf);
		Do("click Game.PauseGame");
		Assert.True(Time.timeScale == 1f && !game.settingPanel.gameObject.activeSelf);
		Game first = game;
		Do("click Game.RestartGame", "wait 2.5");
		// The old Game counts as null once the restart has destroyed it, while the property finds
		// the new one.
		Assert.True(first == null && game != null);
		Do("click Game.PauseGame", "click Game.ExitGame", "wait 2.5");
		Assert.Equal("Main", Engine.scene);
	}

	[Fact]
	public void Toggles_MuteMusicAndSound()
	{
		Start("Game", veteran: true);
		// A returning player starts with music and sound off, so one toggle turns them on and
		// saves 1. The second toggle mutes both sources again.
		Do("toggle musicToggle", "toggle soundToggle");
		Assert.Equal((1, 1), (Pref("music"), Pref("sound")));
		Assert.False(game.GetComponent<AudioSource>().mute || player.GetComponent<AudioSource>().mute);
		Do("toggle musicToggle", "toggle soundToggle");
		Assert.True(game.GetComponent<AudioSource>().mute && player.GetComponent<AudioSource>().mute);
	}

	[Fact]
	public void UserGestures_AreRecognized()
	{
		Start("Main");
		// The gesture file is written before the Game scene starts, so that scene can load it. The
		// drawn points trace the same square shape at screen scale.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "square.xml"),
			"<Gesture Name=\"square\"><Stroke><Point X=\"0\" Y=\"0\"/><Point X=\"0\" Y=\"9\"/><Point X=\"9\" Y=\"9\"/><Point X=\"9\" Y=\"0\"/><Point X=\"0\" Y=\"0\"/></Stroke></Gesture>");
		Host.Start("Game");
		Do("draw 300,1300 300,900 700,900 700,1300 300,1300");
		// Only the log from the first "Gesture is" onward is searched.
		Assert.Contains("Gesture is square", Log.ToString().Substring(Log.ToString().IndexOf("Gesture is")));
	}
}
