/*
 * Runs the main menu: it loads saved progress from PlayerPrefs, fills the currency, mission and
 * boost panels, and handles the menu buttons. Button handlers change the private coin, diamond,
 * mission and boost fields, write them back to PlayerPrefs, and then redraw through the Display
 * methods. DisplayCurrencyPanel also reloads coins and diamonds from PlayerPrefs, so the fields
 * stay in step with the saved values. On a first game the lists are never loaded, and the mission,
 * currency and boost UI is hidden. Music and sound toggles are synced from the saved settings at
 * start, using flags that make the change handlers skip one call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Main : MonoBehaviour {

	public Text shurikensText;
	public Text coinsText;
	public Text diamondsText;
	public RectTransform settingPanel;
	public RectTransform mainSettingsPanel;
	public RectTransform languagePanel;
	public RectTransform missionPanel;
	public RectTransform boostsPanel;
	public RectTransform coinsShopPanel;
	public RectTransform currencyPanel;
	public RectTransform boostButton;
	public RectTransform tabPanel;
	public LocalizationManager localizationManager;
	public Toggle soundToggle;
	public Toggle musicToggle;
	public Image languageImage;
	
	/// <summary>
	/// Holds the missions not in play; OnSkipMissionButton draws replacements from this list and
	/// puts skipped missions back into it.
	/// </summary>
	private List<Missions> missionsList;
	/// <summary>
	/// Holds the missions shown in the panel, and DisplayMissions reads its first three entries.
	/// </summary>
	private List<Missions> onGoingMissionsList;
	private List<Boosts> boostsList;
	private int coins;
	private int diamonds;
	private int playerLevel;
	/// <summary>
	/// Number of LevelUp calls needed for the next player level; playerLevelCounter counts up to
	/// this value.
	/// </summary>
	private int playerNextLevel;
	private int playerLevelCounter;
	private bool isMissionPanelOpen;
	private bool isBoostPanelOpen;
	private bool isDiamondsPanelOpen;
	/// <summary>
	/// While true, the next OnSoundStateChanged or OnMusicStateChanged call leaves PlayerPrefs and
	/// muting alone and only clears the flag.
	/// </summary>
	private bool checkSound;
	private bool checkMusic;

	
	void Awake()
	{
	}

	void Start () {
		// A missing "is first game" key counts as 1, so a fresh install takes this branch.
		if (PlayerPrefs.GetInt ("is first game", 1) == 1) //first time
		{
			//default values
			PlayerPrefs.SetInt("music", 1);
			PlayerPrefs.SetInt("sound", 1);

			//not available in the first game
			missionPanel.gameObject.SetActive (false);
			currencyPanel.gameObject.SetActive (false);
			boostButton.gameObject.SetActive (false);

			PlayerPrefs.SetInt("music", 1);
			PlayerPrefs.SetInt("sound", 1);
		}
		else //not the first time
		{
			//Initialize data
			coins = PlayerPrefs.GetInt ("coins");
			diamonds = PlayerPrefs.GetInt ("diamonds");
			playerLevel = PlayerPrefs.GetInt ("player level", 0);
			playerNextLevel = PlayerPrefs.GetInt ("player next level", 3);
			playerLevelCounter = PlayerPrefs.GetInt ("player level counter", 0);

			// The three lists are read only here and stay null on a first game, so the handlers
			// that index them rely on this branch having run.
			missionsList = new Missions ().GetMissionsList ("missions list");
			onGoingMissionsList = new Missions ().GetMissionsList ("on going missions list");
			boostsList = new Boosts ().GetBoostsList ("boosts list");

			DisplayCurrencyPanel ();
			DisplayMissions ();
			DisplayBoosts ();
		}

		// These run on every start, so the toggles match the saved settings.
		checkMusicStatus ();
		checkSoundStatus ();


	}

	public void OnPlayButtonClicked ()
	{
		Debug.Log ("Play button clicked");
		// The music fade and the scene fade both last one second.
		StartCoroutine (FadeOut (GetComponent<AudioSource>(), 1.0f));
		Initiate.Fade ("Game", Color.black, 1.0f);
	}

	public void OnBoostButtonClicked()
	{
		if (!isBoostPanelOpen) 
		{
			// The Animator's State parameter is 1 for open and 0 for closed, and the bool
			// remembers which value was last sent.
			boostsPanel.GetComponent<Animator>().SetInteger("State", 1);
			isBoostPanelOpen = true;
		} 
		else 
		{
			boostsPanel.GetComponent<Animator>().SetInteger("State", 0);
			isBoostPanelOpen = false;
		}
	}

	public void OnAddButtonClicked()
	{
		coinsShopPanel.gameObject.SetActive (true);
	}

	public void OnCloseCoinsShopButtonClicked()
	{
		coinsShopPanel.gameObject.SetActive (false);
	}

	public void OnMissionsPanelButtonClicked()
	{
		if (!isMissionPanelOpen) 
		{
			missionPanel.GetComponent<Animator>().SetInteger("State", 1);
			isMissionPanelOpen = true;
		} 
		else 
		{
			missionPanel.GetComponent<Animator>().SetInteger("State", 0);
			isMissionPanelOpen = false;
		}
	}

	public void OnSettingsButtonClicked ()
	{
		settingPanel.gameObject.SetActive (true);
	}

	public void OnCloseButtonClicked()
	{
		settingPanel.gameObject.SetActive (false);
	}

	private void DisplayBoosts()
	{
		// Expects at least six boosts and a fixed hierarchy. Child 1, then child 0, then child 0
		// holds one row per boost. In each row, child 0 is the title text and child 1's child 1 is
		// the cost text.
		for (int i = 0; i < 6; i++) 
		{
			boostsPanel.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetChild (0).GetComponent<Text> ().text = boostsList [i].title + ", Level " + boostsList[i].level;
			boostsPanel.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetChild (1).GetChild (1).GetComponent<Text> ().text = boostsList [i].coinCost.ToString ();
		}
	}

	private void DisplayMissions()
	{
		// Rows sit at missionPanel children 1 to 3, so onGoingMissionsList must hold at least
		// three missions.
		for (int i = 0; i < 3; i++) 
		{
			Debug.Log (onGoingMissionsList[i].ToString());
			// The "*" in the title is replaced by the target; for example, "Kill * enemies" with
			// to = 10 shows "Kill 10 enemies". The slider then runs from 0 to the target, with
			// from as the progress.
			missionPanel.GetChild (i + 1).GetChild (0).GetComponent<Text> ().text = onGoingMissionsList[i].title.Replace("*", onGoingMissionsList[i].to.ToString());
			missionPanel.GetChild (i + 1).GetChild (1).GetComponent<Slider> ().maxValue = onGoingMissionsList[i].to;
			missionPanel.GetChild (i + 1).GetChild (1).GetComponent<Slider> ().value = onGoingMissionsList[i].from;
		}
	}

	private void DisplayCurrencyPanel()
	{
		shurikensText.text = PlayerPrefs.GetInt ("shurikens").ToString();
		coinsText.text = PlayerPrefs.GetInt ("coins").ToString ();
		diamondsText.text = PlayerPrefs.GetInt ("diamonds").ToString ();
		// Reloading the fields from PlayerPrefs picks up balances changed elsewhere, such as coins
		// added by a purchase.
		coins = PlayerPrefs.GetInt ("coins");
		diamonds = PlayerPrefs.GetInt ("diamonds");
	}

	public void OnSkipMissionButton(int buttonId)
	{
		// Skipping costs two diamonds and also counts toward the player level through LevelUp.
		if (diamonds >= 2 ) 
		{
			LevelUp ();

			//change mission
			int index = Random.Range(0, missionsList.Count());
			// Appending first keeps buttonId pointing at the skipped mission. For example, [a, b,
			// c] with buttonId 1 becomes [a, b, c, d] and then [a, c, d], so the new mission takes
			// the last row.
			onGoingMissionsList.Add (missionsList [index]);
			missionsList.RemoveAt (index);

			//update data
			onGoingMissionsList [buttonId].from = 0;
			onGoingMissionsList [buttonId].to *= 2;
			missionsList.Add (onGoingMissionsList [buttonId]);
			onGoingMissionsList.RemoveAt (buttonId);
			new Missions ().SaveMissionsList (missionsList, "missions list");
			new Missions ().SaveMissionsList (onGoingMissionsList, "on going missions list");

			diamonds -= 2;
			PlayerPrefs.SetInt ("diamonds", diamonds);
			DisplayMissions ();
			DisplayCurrencyPanel ();
		}
	}

	public void OnTabPanelButtonClicked()
	{
		if (!isDiamondsPanelOpen) 
		{
			tabPanel.GetComponent<Animator>().SetInteger("State", 1);
			isDiamondsPanelOpen = true;
		} 
		else 
		{
			tabPanel.GetComponent<Animator>().SetInteger("State", 0);
			isDiamondsPanelOpen = false;
		}
	}
		
	private void LevelUp()
	{
		Debug.Log ("Level up");
		playerLevelCounter++;
		PlayerPrefs.SetInt("player level counter", playerLevelCounter);

		// With nextLevel 3, the third call raises the level, sets nextLevel to 4 and restarts the
		// counter, so each level needs one more call than the one before.
		if (playerLevelCounter == playerNextLevel) 
		{
			Debug.Log ("Player up");
			playerLevel++;
			playerNextLevel++;
			playerLevelCounter = 0;
			PlayerPrefs.SetInt ("player level", playerLevel);
			PlayerPrefs.SetInt ("player next level", playerNextLevel);
			PlayerPrefs.SetInt ("player level counter", playerLevelCounter);
		}
	}

	public void OnBuyBoostButton(int buttonId)
	{
		// Each purchase raises the boost's level and doubles its price. For example, a cost of 100
		// with 250 coins leaves 150 coins and a next cost of 200.
		if (coins >= boostsList [buttonId].coinCost) 
		{
			Debug.Log ("Coins = " + coins);
			boostsList [buttonId].level++;
			coins -= boostsList [buttonId].coinCost;
			boostsList [buttonId].coinCost *= 2;
			Debug.Log ("Coins = " + coins);
			new Boosts().SaveBoostsList(boostsList, "boosts list");
			PlayerPrefs.SetInt ("coins", coins);
			DisplayBoosts ();
			DisplayCurrencyPanel ();
		}
	}

	public void OnCoinsBuyButton(int coinPrice)
	{
		// Only the four pack sizes start a purchase, and the coins are added later by
		// IAPManager.ProcessPurchase.
		if(coinPrice == 1000)
		{
			IAPManager.Instance.Buy1000Coins();
		}
		else if (coinPrice == 5000) 
		{
			IAPManager.Instance.Buy5000Coins();
		}
		else if (coinPrice == 15000) 
		{
			IAPManager.Instance.Buy15000Coins();
		}
		else if (coinPrice == 50000) 
		{
			IAPManager.Instance.Buy50000Coins();
		}
		
		DisplayCurrencyPanel ();
	}

	public void OnDiamondsBuyButton(int diamondPrice)
	{
		// Each diamond pack has a fixed coin price; for example, 25 diamonds cost 4000 coins.
		int coinPrice = 0;

		if (diamondPrice == 10) 
		{
			coinPrice = 2000;
		} 
		else if(diamondPrice == 25)
		{
			coinPrice = 4000;
		}
		else if(diamondPrice == 50)
		{
			coinPrice = 8000;
		}
		else if(diamondPrice == 100)
		{
			coinPrice = 15000;
		}
		
		if (coins >= coinPrice) 
		{
			coins -= coinPrice;
			diamonds += diamondPrice;
			PlayerPrefs.SetInt ("coins", coins);
			PlayerPrefs.SetInt ("diamonds", diamonds);
			DisplayCurrencyPanel ();
		}
	}

	/// <summary>
	/// Lowers the volume by startVolume * deltaTime / FadeTime each frame, so it reaches zero after
	/// about FadeTime seconds. For example, a volume of 1 over 1 second at 60 fps drops about 0.017
	/// per frame.
	/// </summary>
	static IEnumerator FadeOut(AudioSource audioSource, float FadeTime) {
		float startVolume = audioSource.volume;
		
		while (audioSource.volume > 0) 
		{
			audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
			yield return null;
		}

		// The volume is restored after stopping, so the next playback starts at the old level.
		audioSource.Stop ();
		audioSource.volume = startVolume;
	}

	public void OnMusicStateChanged()
	{
		// Outside the start-up sync, the toggle state is saved and applied as the mute of this
		// object's AudioSource.
		if (musicToggle.isOn && !checkMusic) 
		{
			PlayerPrefs.SetInt ("music", 1);
			//turn on music
			GetComponent<AudioSource> ().mute = false;
		} 
		else if(!checkMusic)
		{
			PlayerPrefs.SetInt ("music", 0);
			//turn off music
			GetComponent<AudioSource> ().mute = true;
		}

		// Clearing the flag lets later user changes to the toggle take effect.
		checkMusic = false;
	}

	private void checkMusicStatus()
	{
		// While this is true, the next OnMusicStateChanged call skips saving and muting and only
		// clears the flag.
		checkMusic = true;
		// Any value other than 1, including a missing key, shows music as off.
		if (PlayerPrefs.GetInt ("music") == 1) 
		{
			//Default : the music will be on at the first time
			musicToggle.isOn = true;
			// Method that turn off-on in-mute music
			OnMusicStateChanged();
		} 
		else
		{
			//User turned off the music
			musicToggle.isOn = false;
			OnMusicStateChanged();
		}
	}

	/// <summary>
	/// This handler only saves the preference; nothing in this class plays or mutes sound.
	/// </summary>
	public void OnSoundStateChanged()
	{
		if (soundToggle.isOn && !checkSound) 
		{
			PlayerPrefs.SetInt ("sound", 1);
		} 
		else if(!checkSound)
		{
			PlayerPrefs.SetInt ("sound", 0);
		}

		checkSound = false;
	}

	private void checkSoundStatus()
	{
		checkSound = true;
		if (PlayerPrefs.GetInt ("sound") == 1) 
		{
			//Default : the sound will be on at the first time
			soundToggle.isOn = true;
			OnSoundStateChanged();
		} 
		else
		{
			//User turned off the sound
			soundToggle.isOn = false;
			OnSoundStateChanged();
		}
	}

	public void OnLanguageButton()
	{
		 // Swaps the main settings content for the language list, and OnLanguageButtonChanged
		 // swaps it back.
		 mainSettingsPanel.gameObject.SetActive (false);
		 languagePanel.gameObject.SetActive (true);
	}

	public void OnLanguageButtonChanged(string fileName)
	{
		Debug.Log ("File name " + fileName);
		// The chosen file name is saved before the text loads. The flag sprite is then looked up
		// by the loaded "id" entry under Resources/Sprites/Language.
		PlayerPrefs.SetString ("language", fileName);
		LocalizationManager.instance.LoadLocalizedText (fileName);
		languageImage.sprite = Resources.Load<Sprite>("Sprites/Language/" + LocalizationManager.instance.GetLocalizedValue("id"));
		Debug.Log ("Language is " + languageImage.sprite);
		Debug.Log ("Id is " +  LocalizationManager.instance.GetLocalizedValue ("id"));
		languagePanel.gameObject.SetActive (false);
		mainSettingsPanel.gameObject.SetActive (true);

		// On a first game, the whole settings panel closes once a language is picked.
		if (PlayerPrefs.GetInt ("is first game", 1) == 1)
		{
			settingPanel.gameObject.SetActive (false);
		}
	}
}
