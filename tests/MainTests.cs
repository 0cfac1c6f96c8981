/*
 * xUnit tests for the main menu, the shop, the store listener and the demo scene, played through
 * the same host helpers as the game tests. Each test starts with fresh or returning-player prefs.
 * It clicks named handlers, sometimes with an argument, and then checks widgets, saved prefs, the
 * mission and boost lists read back through Missions and Boosts, and the log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Play;

public class MainTests
{
	[Fact]
	public void FirstStart_SoundOnAndMenusHidden()
	{
		// With no saved prefs, music and sound are saved as 1, both toggles are on and the menu's
		// audio plays.
		Start();
		Main main = Find<Main>();
		Assert.Equal((1, 1), (Pref("music"), Pref("sound")));
		Assert.True(main.musicToggle.isOn && main.soundToggle.isOn && !main.GetComponent<AudioSource>().mute);
		Assert.False(main.missionPanel.gameObject.activeSelf || main.currencyPanel.gameObject.activeSelf || main.boostButton.gameObject.activeSelf);
	}

	[Fact]
	public void LaterStart_ShowsCurrenciesMissionsAndBoosts()
	{
		Start(veteran: true, coins: 300, diamonds: 5);
		Main main = Find<Main>();
		Assert.Equal("300", main.coinsText.text);
		Assert.Equal("5", main.diamondsText.text);
		// The fourth child of the mission panel is a mission row: its first child holds the text,
		// and its slider's maximum is the mission target, 5.
		Assert.Equal("Collect 5 coins", Text(main.missionPanel.GetChild(3).GetChild(0)));
		Assert.Equal(5, main.missionPanel.GetChild(3).GetChild(1).GetComponent<UnityEngine.UI.Slider>().maxValue);
		// Walks into the boosts panel to its sixth row, which must read Magnet at level 1 with
		// price 100.
		Transform row = main.boostsPanel.GetChild(1).GetChild(0).GetChild(0).GetChild(5);
		Assert.Equal(("Magnet, Level 1", "100"), (Text(row.GetChild(0)), Text(row.GetChild(1).GetChild(1))));
	}

	[Fact]
	public void Play_FadesMusicAndScene()
	{
		Start();
		AudioSource music = Find<Main>().GetComponent<AudioSource>();
		Do("click Main.OnPlayButtonClicked");
		// Right after the click the music has begun to fade and the fader is visible. The scene
		// changes between 0.9 and 1.1 seconds, and the fader is gone a second later.
		Assert.True(music.volume < 1f);
		Assert.True(Find<Fader>().alpha > 0f);
		Do("wait 0.9");
		Assert.Equal("Main", Engine.scene);
		Do("wait 0.2");
		Assert.Equal("Game", Engine.scene);
		Assert.NotNull(Find<Game>());
		Do("wait 1");
		Assert.Null(Find<Fader>());
	}

	[Fact]
	public void Panels_OpenAndCloseOrSlide()
	{
		Start(veteran: true);
		Main main = Find<Main>();
		Do("click Main.OnSettingsButtonClicked");
		Assert.True(main.settingPanel.gameObject.activeSelf);
		Do("click Main.OnCloseButtonClicked", "click Main.OnAddButtonClicked");
		Assert.False(main.settingPanel.gameObject.activeSelf);
		Assert.True(main.coinsShopPanel.gameObject.activeSelf);
		Do("click Main.OnCloseCoinsShopButtonClicked");
		Assert.False(main.coinsShopPanel.gameObject.activeSelf);
		foreach (var (button, panel) in new[] { ("MissionsPanel", main.missionPanel), ("Boost", main.boostsPanel), ("TabPanel", main.tabPanel) })
		{
			Do($"click Main.On{button}ButtonClicked");
			// Each panel's Animator int "State" is expected to be 1 after the first click and 0
			// after the second.
			Assert.Equal(1, panel.GetComponent<Animator>().GetInteger("State"));
			Do($"click Main.On{button}ButtonClicked");
			Assert.Equal(0, panel.GetComponent<Animator>().GetInteger("State"));
		}
	}

	[Fact]
	public void SkipMission_CostsTwoDiamondsAndDoublesItsTarget()
	{
		Start(veteran: true, diamonds: 3);
		Do("click Main.OnSkipMissionButton 1");
		var onGoing = new Missions().GetMissionsList("on going missions list");
		var pool = new Missions().GetMissionsList("missions list");
		// Skipping costs 2 of the 3 diamonds, leaving 1, and raises the level counter to 1.
		Assert.Equal((1, 1), (Pref("diamonds"), Pref("player level counter")));
		Assert.Equal(3, onGoing.Count);
		Assert.DoesNotContain(onGoing, m => m.id == 1);
		// The skipped mission goes back to the pool with target 20, and a new mission keeps three
		// on going.
		Assert.Equal(20, pool.Single(m => m.id == 1).to);
		// With only 1 diamond left this skip must change nothing.
		Do("click Main.OnSkipMissionButton 0");
		Assert.Equal(1, Pref("diamonds"));
		Assert.Equal(onGoing[0].id, new Missions().GetMissionsList("on going missions list")[0].id);
	}

	[Fact]
	public void BuyBoost_RaisesLevelAndDoublesPrice()
	{
		Start(veteran: true, coins: 150);
		Do("click Main.OnBuyBoostButton 1", "click Main.OnBuyBoostButton 1");
		Boosts boost = new Boosts().GetBoostsList("boosts list")[1];
		// Level 2 after two clicks means one purchase: 150 - 100 leaves 50 coins, short of the
		// doubled price of 200. The second click must therefore do nothing.
		Assert.Equal((2, 200, 50), (boost.level, boost.coinCost, Pref("coins")));
		Assert.Equal("50", Find<Main>().coinsText.text);
	}

	[Fact]
	public void BuyCoins_StoreAnswersUnpaid()
	{
		Start(veteran: true, coins: 10);
		Do("click Main.OnCoinsBuyButton 1000");
		// The store never charges, so the purchase must end in OnPurchaseFailed and leave the
		// coins at 10.
		Assert.Contains("OnPurchaseFailed: FAIL. Product: 'coins1000'", Log.ToString());
		Assert.Equal(10, Pref("coins"));
		// A paid purchase, played by test code alone.
		IAPManager store = Find<IAPManager>();
		store.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("coins5000", ProductType.Consumable))));
		store.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("gems", ProductType.Consumable))));
		// coins5000 adds 5000 to the 10 coins, and the unknown "gems" adds nothing: 5010.
		Assert.Equal(5010, Pref("coins"));
	}

	[Fact]
	public void BuyDiamonds_ForCoins()
	{
		Start(veteran: true, coins: 5000);
		Do("click Main.OnDiamondsBuyButton 25", "click Main.OnDiamondsBuyButton 10");
		// The first click costs 4000 of the 5000 coins, leaving 1000. The 10-diamond click must
		// then leave both values unchanged.
		Assert.Equal((1000, 25), (Pref("coins"), Pref("diamonds")));
		Assert.Equal("25", Find<Main>().diamondsText.text);
	}

	[Fact]
	public void Toggles_SavedAndMuteMusic()
	{
		Start(veteran: true);
		// A returning player starts muted. The toggles' new values must survive reloading the Main
		// scene.
		Assert.True(Find<Main>().GetComponent<AudioSource>().mute);
		Do("toggle musicToggle", "toggle soundToggle");
		Assert.Equal((1, 1), (Pref("music"), Pref("sound")));
		Assert.False(Find<Main>().GetComponent<AudioSource>().mute);
		Host.Start("Main");
		Assert.True(Find<Main>().musicToggle.isOn && Find<Main>().soundToggle.isOn);
		Assert.False(Find<Main>().GetComponent<AudioSource>().mute);
	}

	[Fact]
	public void Language_LoadsSavesAndSetsFlag()
	{
		Start(veteran: true);
		Do("click Main.OnLanguageButton", "click Main.OnLanguageButtonChanged es.json");
		Assert.Equal("es", Find<Main>().languageImage.sprite.name);
		Host.Start("Main");
		Assert.Equal("es", LocalizationManager.instance.GetLocalizedValue("id"));
		// A missing language file must be logged, must leave the flag sprite empty and must keep
		// the settings panel open.
		Do("click Main.OnLanguageButtonChanged missing.json");
		Assert.Contains("Cannot find file", Log.ToString());
		Assert.Null(Find<Main>().languageImage.sprite);
		Assert.True(Find<Main>().mainSettingsPanel.gameObject.activeSelf);
	}

	[Fact]
	public void Store_InitializesAndRestoreIsNotSupported()
	{
		Start();
		Find<IAPManager>().RestorePurchases();
		// Restoring purchases is expected to log that it is not supported here.
		Assert.Contains("RestorePurchases FAIL. Not supported on this platform.", Log.ToString());
	}

	[Fact]
	public void Demo_StartFadesToScene()
	{
		Start("Demo");
		// A tap on the demo screen, then 2.5 seconds, must lead to the Main scene.
		Do("tap 50 1900", "wait 2.5");
		Assert.Equal("Main", Engine.scene);
	}
}
