/*
 * Runs the after-round screen. Start loads currencies, round results, level progress, both mission
 * lists and the boosts from PlayerPrefs and draws them. CheckCompletedMissions then either plays
 * the mission-complete sequence or shows the score and buttons straight away. DoAnimation walks
 * the active missions, announces each finished one, swaps in a replacement from the pool and
 * triggers LevelUp to advance the level meter. Skip, boost and diamond purchases change the cached
 * coins and diamonds, write them back to PlayerPrefs and redraw through DisplayCurrencyPanel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResultPage : MonoBehaviour
{
    /// <summary>
    /// Pool of inactive missions; replacements are drawn from it at random, and finished missions
    /// may return to it with a doubled target.
    /// </summary>
    private List<Missions> missionsList;
    /// <summary>
    /// Active missions; DisplayMissions reads only the first three entries.
    /// </summary>
    private List<Missions> onGoingMissionsList;
    private List<Boosts> boostsList;
    public Text shurikensText;
    public Text coinsText;
    public Text diamondsText;
    public Text shurikenTextResult;
    public Text coinTextResult;
    public Text diamondsTextResult;
    public Text levelUpText;
    public Text playerLevelText;
    public Text playerLevelSliderText;
    public Slider playerLevelSlider;
    public RectTransform missionPanel;
    public RectTransform missionCompletePanel;
    public RectTransform boostsPanel;
    public RectTransform scorePanel;
    public RectTransform buttonsPanel;
    public RectTransform coinsShopPanel;
    public RectTransform tabPanel;
    public GameObject player;

    /// <summary>
    /// Mirrors the Animator State of the panel (true for 1), so each click of the same button
    /// alternates between open and closed.
    /// </summary>
    bool isMissionPanelOpen;

    bool isBoostPanelOpen;

    bool isDiamondsPanelOpen;

    /// <summary>
    /// playerLevelCounter counts completed missions toward the next level and playerNextLevel is
    /// how many are needed; the two also drive the slider.
    /// </summary>
    int playerLevel;
    int playerNextLevel;
    int playerLevelCounter;

    int coins;
    int diamonds;

    void Start()
    {

        coins = PlayerPrefs.GetInt("coins");
        diamonds = PlayerPrefs.GetInt("diamonds");
        DisplayCurrencyPanel();


		// Shurikens
        shurikenTextResult.text = "Score: " + PlayerPrefs.GetInt("result shurikens").ToString();
        // Coins
        coinTextResult.text = PlayerPrefs.GetInt("result coins").ToString();
        // Diamonds
        diamondsTextResult.text = PlayerPrefs.GetInt("result diamonds").ToString();

        playerLevel = PlayerPrefs.GetInt("player level");
        playerNextLevel = PlayerPrefs.GetInt("player next level");
        playerLevelCounter = PlayerPrefs.GetInt("player level counter");

        playerLevelText.text = "Level " + playerLevel;
        playerLevelSliderText.text = playerLevelCounter + "/" + playerNextLevel;
        playerLevelSlider.maxValue = playerNextLevel;
        playerLevelSlider.value = playerLevelCounter;

        // Both lists must be loaded before CheckCompletedMissions, since DoAnimation and
        // DisplayMissions index into them.
        missionsList = new Missions().GetMissionsList("missions list");
        onGoingMissionsList = new Missions().GetMissionsList("on going missions list");

        boostsList = new Boosts().GetBoostsList("boosts list");
        DisplayBoosts();

        CheckCompletedMissions();
    }

    public void OnAddButtonClicked()
    {
        Debug.Log("Check");
        coinsShopPanel.gameObject.SetActive(true);
    }

    public void OnCloseCoinsShopButtonClicked()
    {
        coinsShopPanel.gameObject.SetActive(false);
    }

    public void OnMissionsPanelButtonClicked()
    {
        if(!isMissionPanelOpen)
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

    public void OnTabPanelButtonClicked()
    {
        if(!isDiamondsPanelOpen)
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

    public void OnBoostButtonClicked()
    {
        if(!isBoostPanelOpen)
        {
            boostsPanel.GetComponent<Animator>().SetInteger("State", 1);
            isBoostPanelOpen = true;
        }
        else
        {
            boostsPanel.GetComponent<Animator>().SetInteger("State", 0);
            isBoostPanelOpen = false;
        }
    }

    public void OnHomeButtonClicked ()
    {
        Initiate.Fade("Main", Color.black, 0.5f);
    }

    public void OnPlayButtonClicked ()
    {
        Initiate.Fade("Game", Color.black, 0.5f);
    }

    void CheckCompletedMissions()
    {

        foreach(Missions mission in onGoingMissionsList)
        {   
            Debug.Log(mission.MissionToString());
        }

        // The key's presence means completions are waiting to be animated. In that case
        // DoAnimation deletes the key when its count reaches zero and reveals the buttons and
        // score panel itself.
        if(PlayerPrefs.HasKey("completed missions counter"))
        {
            StartCoroutine(DoAnimation());
        }
        else
        {
            buttonsPanel.gameObject.SetActive(true);
            scorePanel.gameObject.SetActive(true);
            DisplayMissions();
        }

    }

    /// <summary>
    /// Also reloads the cached coins and diamonds from PlayerPrefs, so callers save new totals
    /// first and then call this to keep the text and the fields in step.
    /// </summary>
    void DisplayCurrencyPanel()
    {
        shurikensText.text = PlayerPrefs.GetInt("shurikens").ToString();
        coinsText.text = PlayerPrefs.GetInt("coins").ToString();
        diamondsText.text = PlayerPrefs.GetInt("diamonds").ToString();

        coins = PlayerPrefs.GetInt("coins");
        diamonds = PlayerPrefs.GetInt("diamonds");
    }

    void DisplayBoosts()
    {
        // Expects at least six boosts and six rows under this fixed child path; each row shows the
        // title with its level, plus the current coin cost.
        for(int i = 0; i < 6; i++)
        {
            boostsPanel.GetChild(1).GetChild(0).GetChild(0).GetChild(i).GetChild(0).GetComponent<Text>().text = boostsList[i].title + ", Level " + boostsList[i].level;
            boostsPanel.GetChild(1).GetChild(0).GetChild(0).GetChild(i).GetChild(1).GetChild(1).GetComponent<Text>().text = boostsList[i].coinCost.ToString();
        }
    }

    void DisplayMissions()
    {
        for(int i = 0; i < 3; i++)
        {
			// Every '*' in the title becomes the mission's target. The slider's maximum is the
			// target and its value is the progress, so 3 of 10 fills it 30 percent.
			missionPanel.GetChild(i+1).GetChild(0).GetComponent<Text>().text = onGoingMissionsList[i].title.Replace("*", onGoingMissionsList[i].to.ToString());
            
            missionPanel.GetChild(i+1).GetChild(1).GetComponent<Slider>().maxValue = onGoingMissionsList[i].to;
            missionPanel.GetChild(i+1).GetChild(1).GetComponent<Slider>().value = onGoingMissionsList[i].from;
        }
    }

    /// <summary>
    /// Costs 2 diamonds. Sets the chosen mission's progress to its target so DoAnimation treats it
    /// as complete, and sets the counter to 1 so that run stops after one completion. Does nothing
    /// while earlier completions are still being animated.
    /// </summary>
    public void OnSkipMissionButton(int buttonId) 
    {
        if(diamonds >= 2 && !PlayerPrefs.HasKey("completed missions counter"))
        {
            onGoingMissionsList[buttonId].from = onGoingMissionsList[buttonId].to;

            PlayerPrefs.SetInt("completed missions counter", 1);
            StartCoroutine(DoAnimation());
            diamonds = diamonds - 2;
            PlayerPrefs.SetInt("diamonds", diamonds);
            DisplayMissions();
            DisplayCurrencyPanel();
        }
    }

    /// <summary>
    /// Each purchase raises the level by one and doubles the next price; for example, a 100-coin
    /// boost at level 1 becomes level 2 costing 200. The list is saved before redrawing.
    /// </summary>
    public void OnBuyBoostButton(int buttonId)
    {
        if(coins >= boostsList[buttonId].coinCost)
        {
            Debug.Log("Coins = " + coins);
            boostsList[buttonId].level = boostsList[buttonId].level + 1;
            coins = coins - boostsList[buttonId].coinCost;
            boostsList[buttonId].coinCost = boostsList[buttonId].coinCost * 2;
            Debug.Log("Coins = " + coins);
            new Boosts().SaveBoostsList(boostsList, "boosts list");
            PlayerPrefs.SetInt("coins", coins);
            DisplayBoosts();
            DisplayCurrencyPanel();
        }
    }

    public void OnCoinsBuyButton(int coinPrice)
    {
        // Maps the button's coin amount to the matching store purchase; any other amount buys
        // nothing before the panel is refreshed.
        if(coinPrice == 1000)
            IAPManager.Instance.Buy1000Coins();
        else if(coinPrice == 5000)
            IAPManager.Instance.Buy5000Coins();
        else if(coinPrice == 15000)
            IAPManager.Instance.Buy15000Coins();
        else if(coinPrice == 50000)
            IAPManager.Instance.Buy50000Coins();

        DisplayCurrencyPanel();
    }

    public void OnDiamondsBuyButton(int diamondPrice)
    {
        int coinPrice = 0;

        // Exchange table: 10, 25, 50 or 100 diamonds cost 2000, 4000, 8000 or 15000 coins.
        if(diamondPrice == 10)
            coinPrice = 2000;
        else if(diamondPrice == 25)
            coinPrice = 4000;
        else if(diamondPrice == 50)
            coinPrice = 8000;
        else if(diamondPrice == 100)
            coinPrice = 15000;

        if(coins >= coinPrice)
        {
            coins = coins - coinPrice;
            diamonds = diamonds + diamondPrice;
            PlayerPrefs.SetInt("coins", coins);
            PlayerPrefs.SetInt("diamonds", diamonds);
            DisplayCurrencyPanel();
        }
    }

    IEnumerator DoAnimation()
    {
        // Iterates over a copy made by ToList, because the loop body both adds to and removes from
        // onGoingMissionsList.
        foreach(var mission in onGoingMissionsList.ToList())
        {
            if(mission.from >= mission.to)
            {
                missionCompletePanel.GetChild(0).GetComponent<Text>().text = mission.title.Replace("*", mission.to.ToString());
                
                missionCompletePanel.GetComponent<Animator>().PlayInFixedTime("Fade in");
                // LevelUp fires 1.8 s into the fade, before the 2.2 s wait ends, so each completed
                // mission adds one step to the level meter while its banner shows.
                Invoke("LevelUp", 1.8f);
				yield return new WaitForSeconds(2.2f);
                PlayerPrefs.SetInt("completed missions counter", PlayerPrefs.GetInt("completed missions counter") - 1);
                
                
                // Random.Range with int arguments excludes the upper bound, so index always lies
                // within missionsList.
                int index = UnityEngine.Random.Range(0, missionsList.Count());
                onGoingMissionsList.Add(missionsList[index]);
                missionsList.RemoveAt(index);

                // The key defaults to 1 when absent. After the first game, a finished mission goes
                // back to the pool reset to 0 with double its target, so a target of 10 becomes
                // 20.
                if(PlayerPrefs.GetInt("is first game", 1) != 1)
                {
						mission.from = 0;
						mission.to = mission.to * 2;
						missionsList.Add(mission);
                        Debug.Log("Hello world");
                }

                onGoingMissionsList.Remove(mission);
                // Both lists are saved after every rotation, so each completion is persisted even
                // if the sequence is cut short.
                new Missions().SaveMissionsList(missionsList, "missions list");
                new Missions().SaveMissionsList(onGoingMissionsList, "on going missions list");

                // When the last pending completion has been handled, the key is removed and the
                // missions panel is redrawn with the new lineup. CheckCompletedMissions reads a
                // missing key as nothing to animate.
                if(PlayerPrefs.GetInt("completed missions counter") == 0)
                {
                    PlayerPrefs.DeleteKey("completed missions counter");
                    DisplayMissions();
                    break;
                }
            }
        }

		// Runs whether the loop broke early or ran out. It marks the first game as over and
		// reveals the end-of-round controls.
		PlayerPrefs.SetInt("is first game", 0);
        buttonsPanel.gameObject.SetActive(true);
        scorePanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called once per completed mission. When the counter reaches the target, the level rises and
    /// the target grows by one; for example, 3 of 3 at level 2 gives level 3 with 0 of 4.
    /// </summary>
    void LevelUp()
    {
        Debug.Log("Level up");
        playerLevelCounter++;
        PlayerPrefs.SetInt("player level counter", playerLevelCounter);
        playerLevelSlider.value = playerLevelCounter;
        playerLevelSliderText.text = playerLevelCounter + "/" + playerNextLevel;

		player.GetComponent<Animator>().SetTrigger("boost");

        if(playerLevelCounter == playerNextLevel)
        {
            Debug.Log("Player up");
            playerLevel++;
            playerNextLevel++;
            playerLevelCounter = 0;

            PlayerPrefs.SetInt("player level", playerLevel);
            PlayerPrefs.SetInt("player next level", playerNextLevel);
            PlayerPrefs.SetInt("player level counter", playerLevelCounter);

            playerLevelText.text = "Level " + playerLevel;
            playerLevelSlider.maxValue = playerNextLevel;
            playerLevelSlider.value = playerLevelCounter;
            playerLevelSliderText.text = playerLevelCounter + "/" + playerNextLevel;
            levelUpText.GetComponent<Animator>().Play("Fade in");
        }
    }
}
