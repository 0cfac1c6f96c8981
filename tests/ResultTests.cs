/*
 * Tests for the result scene. Most tests seed a returning player with Play.Start, change prefs
 * directly, then call Host.Start("Result") without a new temp folder or reset, so those prefs are
 * still there. Finish completes an on-going mission by index: it raises the mission's progress to
 * its target and sets the completed counter to 1. Commands sent through Do drive the page, and
 * "wait 2.5" lets a completion display or scene change finish before the test checks saved prefs,
 * mission lists and the page's UI.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class ResultTests
{
	/// <summary>
	/// Looked up on every access, so after each Host.Start it points at the newly loaded scene's
	/// page.
	/// </summary>
	static ResultPage page => Find<ResultPage>();

	static void Finish(int mission)
	{
		var onGoing = new Missions().GetMissionsList("on going missions list");
		// The index is a position in the on-going list, not a mission id.
		onGoing[mission].from = onGoing[mission].to;
		new Missions().SaveMissionsList(onGoing, "on going missions list");
		PlayerPrefs.SetInt("completed missions counter", 1);
	}

	[Fact]
	public void Results_ShowRoundCurrenciesLevelAndBoosts()
	{
		Start("Main", veteran: true, coins: 60, diamonds: 2);
		PlayerPrefs.SetInt("result shurikens", 7);
		PlayerPrefs.SetInt("result coins", 3);
		PlayerPrefs.SetInt("player level counter", 4);
		PlayerPrefs.SetInt("player next level", 5);
		Host.Start("Result");
		// Tuples compare element by element, so one assert checks all four texts.
		Assert.Equal(("Score: 7", "3", "60", "2"), (page.shurikenTextResult.text, page.coinTextResult.text, page.coinsText.text, page.diamondsText.text));
		// "player level" is never set here, so it reads 0, while the slider shows the counter over
		// the next-level threshold: 4 of 5.
		Assert.Equal(("Level 0", "4/5", 4f), (page.playerLevelText.text, page.playerLevelSliderText.text, page.playerLevelSlider.value));
		Assert.Equal("Time freezer, Level 1", Text(page.boostsPanel.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetChild(0)));
		Assert.True(page.buttonsPanel.gameObject.activeSelf && page.scorePanel.gameObject.activeSelf);
	}

	[Fact]
	public void CompletedMissions_AreReplacedAndRaiseTheLevel()
	{
		Start("Main", veteran: true);
		PlayerPrefs.SetInt("player level counter", 2);
		PlayerPrefs.SetInt("player next level", 3);
		// The counter is 2 and the threshold is 3, so one completion reaches 3: level becomes 1,
		// the threshold 4, and the counter 0, as checked below.
		Finish(0);
		Host.Start("Result");
		// The buttons stay hidden while the completion panel is showing.
		Assert.False(page.buttonsPanel.gameObject.activeSelf);
		Assert.Equal("Use 1 Super punch", Text(page.missionCompletePanel.GetChild(0)));
		Do("wait 2.5");
		Assert.True(page.buttonsPanel.gameObject.activeSelf && page.scorePanel.gameObject.activeSelf);
		Assert.Equal((1, 4, 0), (Pref("player level"), Pref("player next level"), Pref("player level counter")));
		Assert.Equal("Level 1", page.playerLevelText.text);
		Assert.DoesNotContain(new Missions().GetMissionsList("on going missions list"), m => m.id == 0);
		// The finished mission, id 0, is back in the pool, now with a target of 2.
		Assert.Equal(2, new Missions().GetMissionsList("missions list").Single(m => m.id == 0).to);
		Assert.False(PlayerPrefs.HasKey("completed missions counter"));
	}

	[Fact]
	public void FirstGame_FinishedMissionsLeaveThePool()
	{
		Start("Main", veteran: true);
		// The first-game flag changes what happens to finished missions.
		PlayerPrefs.SetInt("is first game", 1);
		Finish(2);
		Host.Start("Result");
		Do("wait 2.5");
		// Start left seven missions in the pool. One moves out as the replacement and the finished
		// one is not put back, leaving six.
		Assert.Equal(6, new Missions().GetMissionsList("missions list").Count);
		Assert.Equal(0, Pref("is first game"));
	}

	[Fact]
	public void SkipMission_CompletesItForTwoDiamonds()
	{
		Start("Result", veteran: true, diamonds: 5);
		// The second tap comes while the first completion is still shown: it does nothing.
		Do("click ResultPage.OnSkipMissionButton 1", "click ResultPage.OnSkipMissionButton 0", "wait 2.5");
		// A skip costs two diamonds and counts as one completion: 5 becomes 3, and the counter
		// becomes 1.
		Assert.Equal((3, 1), (Pref("diamonds"), Pref("player level counter")));
		Assert.DoesNotContain(new Missions().GetMissionsList("on going missions list"), m => m.id == 1);
		// The skipped mission is replaced, so three missions are still on-going.
		Assert.Equal(3, new Missions().GetMissionsList("on going missions list").Count);
		Assert.False(PlayerPrefs.HasKey("completed missions counter"));
		Do("click ResultPage.OnSkipMissionButton 0", "wait 2.5");
		Assert.Equal((1, 2), (Pref("diamonds"), Pref("player level counter")));
		// With only one diamond left, a skip changes nothing.
		Do("click ResultPage.OnSkipMissionButton 0", "wait 2.5");
		Assert.Equal((1, 2), (Pref("diamonds"), Pref("player level counter")));
	}

	[Fact]
	public void BuyAndPanels_AsInMain()
	{
		Start("Result", veteran: true, coins: 2150);
		Do("click ResultPage.OnBuyBoostButton 4", "click ResultPage.OnDiamondsBuyButton 10", "click ResultPage.OnDiamondsBuyButton 10", "click ResultPage.OnCoinsBuyButton 1000");
		Assert.Equal((2, 200), (new Boosts().GetBoostsList("boosts list")[4].level, new Boosts().GetBoostsList("boosts list")[4].coinCost));
		// These are the totals after all four purchases. Log captures the expected purchase
		// failure.
		Assert.Equal((50, 10), (Pref("coins"), Pref("diamonds")));
		Assert.Contains("OnPurchaseFailed", Log.ToString());
		Do("click ResultPage.OnAddButtonClicked", "click ResultPage.OnMissionsPanelButtonClicked", "click ResultPage.OnBoostButtonClicked", "click ResultPage.OnTabPanelButtonClicked");
		Assert.True(page.coinsShopPanel.gameObject.activeSelf);
		// Each panel button leaves its panel's animator State at 1.
		Assert.All(new[] { page.missionPanel, page.boostsPanel, page.tabPanel }, p => Assert.Equal(1, p.GetComponent<Animator>().GetInteger("State")));
		Do("click ResultPage.OnCloseCoinsShopButtonClicked");
		Assert.False(page.coinsShopPanel.gameObject.activeSelf);
	}

	[Fact]
	public void HomeAndPlay_LeadToTheirScenes()
	{
		Start("Result", veteran: true);
		Do("click ResultPage.OnHomeButtonClicked", "wait 2.5");
		Assert.Equal("Main", Engine.scene);
		Assert.Equal("Use 1 Super punch", Text(Find<Main>().missionPanel.GetChild(1).GetChild(0)));
		// Nothing is reset here, so the result scene loads with the state the home visit left.
		Host.Start("Result");
		Do("click ResultPage.OnPlayButtonClicked", "wait 2.5");
		Assert.Equal("Game", Engine.scene);
	}
}
