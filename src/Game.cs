/*
 * Runs one round of a gesture-drawn fighting game. Each frame it records the pointer as a point
 * cloud, classifies it against XML gesture templates with PointCloudRecognizer and colours the
 * stroke by its current best match. On release, the final class becomes attacks on matching
 * enemies, a super punch, a coin pickup or a boost effect. Start picks the scripted tutorial or a
 * normal round from PlayerPrefs, loads missions and boost levels, and sets four deadlines that
 * Update advances to spawn enemies with coins, boosts and diamonds, and to raise the level.
 * GameOver stores results and mission progress in PlayerPrefs before fading to the Result scene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using PDollarGestureRecognizer;
using System.Linq;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    public Transform gestureOnScreenPrefab;
    /// <summary>
    /// Templates the recognizer compares each drawn cloud against; filled once in Start from
    /// bundled resources and user XML files.
    /// </summary>
    private List<Gesture> trainingSet = new List<Gesture>();
    /// <summary>
    /// Points of the gesture being drawn, across all strokes since the last release; cleared after
    /// each release.
    /// </summary>
    List<Point> points = new List<Point>();

    /// <summary>
    /// Screen-pixel rectangle inside which input is recorded; set to the whole screen in Start.
    /// </summary>
    Rect drawArea;
    RuntimePlatform platform;

    /// <summary>
    /// Number of vertices in the current stroke's LineRenderer, reset when a new stroke starts.
    /// </summary>
    int vertexCount = 0;

    /// <summary>
    /// Stroke index stamped on each Point; starts at -1 so the first press yields stroke 0, and is
    /// reset to -1 after every release.
    /// </summary>
    int strokeId = -1;
    /// <summary>
    /// Last known pointer position in screen pixels; keeps its old value on frames without a touch
    /// or held mouse button.
    /// </summary>
    Vector3 virtualKeyPosition = Vector2.zero;

    LineRenderer currentGestureLineRenderer;
    List<LineRenderer> gestureLinesRenderer = new List<LineRenderer>();

    string message;
    /// <summary>
    /// Set on release and consumed by the cleanup block in the same frame.
    /// </summary>
    bool recognized;
    string newGestureName = string.Empty;

    public Button button;
    public int level = 1;
    /// <summary>
    /// Game-time deadlines (Time.time) for the next enemy-and-coin spawn, boost spawn, level-up and
    /// diamond chance; each is pushed forward by its matching interval below when it passes.
    /// </summary>
    private float timeStampEnemyCoin, timeStampBoost, timeStampLevelUp, timeStampDiamond;
    /// <summary>
    /// Intervals in seconds for those deadlines; enemyCreatingSpeed is overwritten at every
    /// level-up.
    /// </summary>
    public float enemyCreatingSpeed = 4f, boostCreatingSpeed = 30f, levelUpSpeed = 10f, diamondCreatingSpeed = 120f;
    /// <summary>
    /// Power needed before a super punch; outside the tutorial Start sets it to 20 minus the first
    /// boost's level.
    /// </summary>
    public int powerMax = 4;
    public int maxEnemyInScene = 8;
    private bool isPause = false;
    /// <summary>
    /// Time scale saved by PauseGame so resuming restores a time freezer's 0.5 instead of forcing
    /// 1.
    /// </summary>
    private float timeScaleBeforePause = 1.0f;
    public bool isGameOver = false;
    public bool isTutorial = false;
    public bool isBoost = false;
    public bool magnet = false;
    public bool flash = false;
    /// <summary>
    /// Full visible world height and width, derived in Start from the camera's top-right corner.
    /// </summary>
    private float height, width;
    public int powerCounter;
    /// <summary>
    /// enemyCounter rises for every spawned enemy; generateRandomEnemies uses it as the spawn cap
    /// and the super punch copies it as its target count.
    /// </summary>
    public int tutorialCounter, enemyCounter;
    private bool wanderingAround = false;
    public float boostTime = 30f, enemyFlashCounter;
    /// <summary>
    /// Flags that make OnMusicStateChanged and OnSoundStateChanged skip their work once, during the
    /// status checks in Start.
    /// </summary>
    private bool checkMusic, checkSound;

    public AudioClip coinSound;
    public Player player;
    private Shuriken shuriken;
    private Enemy enemy;
    private Coin coin, diamond;
    private Boost boost;
    public List<Enemy> enemies = new List<Enemy>();
    public List<Coin> coins = new List<Coin>();
    /// <summary>
    /// Missions in progress, persisted under the key "on going missions list"; boostsList is read
    /// by index to size each boost effect.
    /// </summary>
    List<Missions> onGoingMissionsList;
    List<Boosts> boostsList;

    public Slider powerSlider;
    public Text messageText, hintText;
    public GameObject redLine, blueLine, upTriangle, downTriangle, flashLine, leftTriangle;
    public RectTransform boostPanel, missionCompletePanel, settingPanel;
    public Toggle soundToggle, musicToggle;

    /// <summary>
    /// Per-round usage counters that isMissionsComleted adds to mission progress at game over.
    /// </summary>
    private int superPunchCounter, boostCounter, timeFreezerCounter, extraLiveCounter, coinDoublerCounter, shieldCounter, magnetCounter;

    /// <summary>
    /// Loads the prefabs from Resources before Start, since Start may already spawn tutorial
    /// enemies through startTutorial.
    /// </summary>
    void Awake() {
        enemy = Resources.Load<Enemy>("Enemy");
        shuriken = Resources.Load<Shuriken>("Shuriken");
        coin = Resources.Load<Coin>("Coin");
        diamond = Resources.Load<Coin>("Diamond");
        boost = Resources.Load<Boost>("Boost");
    }

    void Start() {
        checkMusicStatus();
        checkSoundStatus();
        // "is first game" defaults to 1, so a device that never stored it starts with the
        // tutorial.
        if (PlayerPrefs.GetInt("is first game", 1) == 1) {
            isTutorial = true;
        }
        else {
            isTutorial = false;
        }
        if (isTutorial) {
            missionCompletePanel.GetChild(0).GetComponent<Text>().text = "Play first game";
            StartCoroutine(DoAnimation());
            // The tutorial run seeds three one-step missions and saves them, then calls
            // SetMissionsList and SetBoostsList before reading the boost list back.
            onGoingMissionsList = new List<Missions>();
            onGoingMissionsList.Add(new Missions(0, "Use Super punch for first time", 1, 1, "first super punch"));
            onGoingMissionsList.Add(new Missions(1, "Pass tutorial", 1, 1, "pass tutorial"));
            onGoingMissionsList.Add(new Missions(2, "Play first game", 1, 1, "first game"));
            new Missions().SaveMissionsList(onGoingMissionsList, "on going missions list");
            new Missions().SetMissionsList();
            new Boosts().SetBoostsList();
            boostsList = new Boosts().GetBoostsList("boosts list");
            // startTutorial runs before width and height are computed below, which is why it
            // measures the screen with its own locals.
            startTutorial();
        }
        else {
            onGoingMissionsList = new Missions().GetMissionsList("on going missions list");
            StartCoroutine(ShowOnGoingMissions());
            boostsList = new Boosts().GetBoostsList("boosts list");
            // A first boost at level 3 gives powerMax 17.
            powerMax = 20 - boostsList[0].level;
        }
        Vector2 rightTopCorner = new Vector2(1, 1);
        // The viewport corner (1,1) maps to the world top-right corner. Doubling its coordinates
        // gives the full visible size only when the camera is centred on the world origin, which
        // the spawn code assumes by placing objects around ±width/2 and ±height/2.
        Vector2 rightTopCornerInWorld = Camera.main.ViewportToWorldPoint(rightTopCorner);
        height = rightTopCornerInWorld.y * 2;
        width = rightTopCornerInWorld.x * 2;

        platform = Application.platform;
        drawArea = new Rect(0, 0, Screen.width, Screen.height);

        // Load pre-made gestures
        TextAsset[] gesturesXml = Resources.LoadAll<TextAsset>("GestureSet/10-stylus-MEDIUM/");
        // Every TextAsset in that resources folder is parsed as one gesture template.
        foreach (TextAsset gestureXml in gesturesXml)
            trainingSet.Add(GestureIO.ReadGestureFromXML(gestureXml.text));

        // Load user custom gestures
        string[] filePaths = Directory.GetFiles(Application.persistentDataPath, "*.xml");
        // Any XML file in the persistent data folder is also added as a template, so user-saved
        // gestures count alongside the bundled ones.
        foreach (string filePath in filePaths)
        {
            trainingSet.Add(GestureIO.ReadGestureFromFile(filePath));
        }

        // Each deadline is now plus its interval, so with enemyCreatingSpeed 4 the first enemy and
        // coin appear about 4 seconds in rather than on the first frame.
        timeStampEnemyCoin = Time.time;
        timeStampBoost = Time.time;
        timeStampLevelUp = Time.time;
        timeStampDiamond = Time.time;
        timeStampEnemyCoin += enemyCreatingSpeed;
        timeStampBoost += boostCreatingSpeed;
        timeStampLevelUp += levelUpSpeed;
        timeStampDiamond += diamondCreatingSpeed;
    }

    void Update()
    {
        // Nothing is drawn, classified or spawned while paused or after game over.
        if (!isPause && !isGameOver) {
            // On mobile the first touch drives the position; elsewhere the mouse position is
            // sampled only while the left button is held.
            if (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer) {
                if (Input.touchCount > 0)
                    virtualKeyPosition = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
            }
            else {
                if (Input.GetMouseButton(0)) {
                    virtualKeyPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
                }
            }
            // Strokes are only started and extended while the remembered position lies inside
            // drawArea.
            if (drawArea.Contains(virtualKeyPosition)) {
                // A press opens a new stroke with a fresh LineRenderer instance from the prefab, a
                // new stroke id and a vertex count of zero, while earlier strokes' points stay in
                // points.
                if (Input.GetMouseButtonDown(0)) {
                    ++strokeId;
                    Transform gestureOnScreen = Instantiate(gestureOnScreenPrefab, transform.position, transform.rotation);
                    currentGestureLineRenderer = gestureOnScreen.GetComponent<LineRenderer>();
                    gestureLinesRenderer.Add(currentGestureLineRenderer);
                    vertexCount = 0;
                }

                if (Input.GetMouseButton(0)) {
                    // The recognizer receives the y coordinate negated.
                    points.Add(new Point(virtualKeyPosition.x, -virtualKeyPosition.y, strokeId));

                    // Each held frame adds one vertex, placed 3 world units in front of the camera
                    // at the pointer's screen position.
                    currentGestureLineRenderer.SetVertexCount(++vertexCount);
                    currentGestureLineRenderer.SetPosition(vertexCount - 1, Camera.main.ScreenToWorldPoint(new Vector3(virtualKeyPosition.x, virtualKeyPosition.y, 3)));
                    // The whole cloud collected so far is reclassified every held frame, so the
                    // stroke colour shows the current best guess; flash and coin share one colour
                    // and an unlisted class stays white.
                    Gesture candidate = new Gesture(points.ToArray(), string.Empty);
                    Result result = PointCloudRecognizer.Classify(candidate, trainingSet.ToArray());
                    switch (result.GestureClass) {
                        case "vertical line":
                            currentGestureLineRenderer.startColor = new Color32(101, 190, 242, 255);
                            currentGestureLineRenderer.endColor = new Color32(101, 190, 242, 255);
                            break;
                        case "horizontal line":
                            currentGestureLineRenderer.startColor = new Color32(224, 56, 68, 255);
                            currentGestureLineRenderer.endColor = new Color32(224, 56, 68, 255);
                            break;
                        case "triangle up":
                            currentGestureLineRenderer.startColor = new Color32(238, 240, 74, 255);
                            currentGestureLineRenderer.endColor = new Color32(238, 240, 74, 255);
                            break;
                        case "triangle down":
                            currentGestureLineRenderer.startColor = new Color32(77, 227, 91, 255);
                            currentGestureLineRenderer.endColor = new Color32(77, 227, 91, 255);
                            break;
                        case "flash":
                            currentGestureLineRenderer.startColor = new Color32(255, 237, 36, 255);
                            currentGestureLineRenderer.endColor = new Color32(255, 237, 36, 255);
                            break;
                        case "coin":
                            currentGestureLineRenderer.startColor = new Color32(255, 237, 36, 255);
                            currentGestureLineRenderer.endColor = new Color32(255, 237, 36, 255);
                            break;
                        case "time divider":
                            currentGestureLineRenderer.startColor = new Color32(148, 64, 223, 255);
                            currentGestureLineRenderer.endColor = new Color32(148, 64, 223, 255);
                            break;
                        case "coin doubler":
                            currentGestureLineRenderer.startColor = new Color32(245, 166, 35, 255);
                            currentGestureLineRenderer.endColor = new Color32(245, 166, 35, 255);
                            break;
                        case "full live":
                            currentGestureLineRenderer.startColor = new Color32(215, 74, 109, 255);
                            currentGestureLineRenderer.endColor = new Color32(215, 74, 109, 255);
                            break;
                        case "magnet":
                            currentGestureLineRenderer.startColor = new Color32(215, 90, 74, 255);
                            currentGestureLineRenderer.endColor = new Color32(215, 90, 74, 255);
                            break;
                        case "shield":
                            currentGestureLineRenderer.startColor = new Color32(56, 184, 68, 255);
                            currentGestureLineRenderer.endColor = new Color32(56, 184, 68, 255);
                            break;
                        default:
                            currentGestureLineRenderer.startColor = Color.white;
                            currentGestureLineRenderer.endColor = Color.white;
                            break;
                    }
                }
            }

            // Release is when the gesture takes effect; the cloud is classified once more and that
            // result drives kills, boosts, the super punch and coins below.
            if (Input.GetMouseButtonUp(0)) {
                recognized = true;

                Gesture candidate = new Gesture(points.ToArray(), string.Empty);
                Result gestureResult = PointCloudRecognizer.Classify(candidate, trainingSet.ToArray());

                Debug.Log("Gesture is " + gestureResult.GestureClass);

                bool killedEnemy = false;
                bool isLeftEnemyKilled = false, isRightEnemyKilled = false, isGestureShape = false;
                // An enemy is hit when the class equals the sprite name of its first shape, except
                // during tutorial step 4, or when a flash is drawn with the power slider exactly
                // at 100, which targets every enemy in the list. Each hit launches its own
                // shuriken at that enemy from 0.7 units above the player.
                foreach (Enemy enemy in enemies) {
                    if ((gestureResult.GestureClass == enemy.shapes.First().GetComponent<SpriteRenderer>().sprite.name && tutorialCounter != 4) || gestureResult.GestureClass == "flash" && powerSlider.value == 100) {
                        isGestureShape = true;
                        // Side is judged by the sign of the enemy's x, with x = 0 counting as
                        // right.
                        if (enemy.transform.position.x < 0) {
                            isLeftEnemyKilled = true;
                        }
                        else {
                            isRightEnemyKilled = true;
                        }
                        Vector3 shurikenPosition = player.transform.position;
                        shurikenPosition.y += 0.7f;
                        Shuriken newShuriken = Instantiate(shuriken, shurikenPosition, shuriken.transform.rotation);
                        newShuriken.setShapeName = gestureResult.GestureClass;
                        newShuriken.setEnemy = enemy;
                        killedEnemy = true;
                        // Combo doubles once comboCounter reaches four times the current combo:
                        // with combo 1 it becomes 2 after 4 hits, then 4 after 8 more, and stays
                        // there because the combo < 4 test fails.
                        player.comboCounter++;
                        if (player.comboCounter % (player.combo * 4) == 0 && player.combo < 4) {
                            player.comboCounter = 0;
                            player.combo *= 2;
                        }
                    }
                }
                // Hits on both sides play the double kill, right-only hits the right punch and
                // left-only the plain punch; flash is left out because it has its own super punch
                // trigger below.
                if (isLeftEnemyKilled && isRightEnemyKilled && isGestureShape && gestureResult.GestureClass != "flash") {
                    player.GetComponent<Animator>().SetTrigger("double_kill");
                    player.GetComponent<AudioSource>().PlayOneShot(player.doubleShootSound);

                }
                else if (isRightEnemyKilled && isGestureShape && gestureResult.GestureClass != "flash") {
                    player.GetComponent<Animator>().SetTrigger("punch right");
                    player.GetComponent<AudioSource>().PlayOneShot(player.shootSounds[UnityEngine.Random.Range(0, player.shootSounds.Length)]);
                }
                else if (isGestureShape && gestureResult.GestureClass != "flash") {
                    player.GetComponent<Animator>().SetTrigger("punch");
                    player.GetComponent<AudioSource>().PlayOneShot(player.shootSounds[UnityEngine.Random.Range(0, player.shootSounds.Length)]);
                }

                // An active boost is taken when the class equals the first shape's sprite name on
                // the object named "Boost(Clone)", the name Unity gives an instance of the Boost
                // prefab. Each branch destroys that object, clears isBoost and counts the use, and
                // the timed ones schedule StopBoost.
                if (isBoost && gestureResult.GestureClass == GameObject.Find("Boost(Clone)").GetComponent<Boost>().shapes.First().GetComponent<SpriteRenderer>().sprite.name) {
                    player.GetComponent<AudioSource>().PlayOneShot(player.gotBoostSound);
                    player.GetComponent<Animator>().SetTrigger("boost");
                    // Time freezer halves Time.timeScale and the music pitch for 3 plus half the
                    // boostsList[1] level, so level 2 gives 4 seconds. Invoke counts scaled time,
                    // so at half speed that wait lasts twice as long in real time.
                    if (gestureResult.GestureClass == "time divider") {
                        hintText.gameObject.SetActive(true);
                        hintText.text = "Time Freezer!";
                        hintText.GetComponent<Animator>().Play("Fade out");
                        boostPanel.gameObject.SetActive(true);
                        boostPanel.GetComponent<Image>().color = new Color32(148, 64, 223, 50);
                        Time.timeScale = 0.5f;
                        GetComponent<AudioSource>().pitch = 0.5f;
                        isBoost = false;
                        Destroy(GameObject.Find("Boost(Clone)").GetComponent<Boost>().gameObject);
                        timeFreezerCounter++;
                        boostCounter++;
                        Invoke("StopBoost", 3.0f + boostsList[1].level / 2f);
                        Debug.Log("3.0f" + boostsList[1].level);
                    }
                    else if (gestureResult.GestureClass == "full live") {
                        hintText.gameObject.SetActive(true);
                        hintText.text = "Extra Live!";
                        hintText.GetComponent<Animator>().Play("Fade out");
                        player.lives += boostsList[2].level;
                        player.livesSlider.maxValue += boostsList[2].level;
                        player.livesSlider.value += boostsList[2].level;
                        isBoost = false;
                        Destroy(GameObject.Find("Boost(Clone)").GetComponent<Boost>().gameObject);
                        extraLiveCounter++;
                        boostCounter++;
                    }
                    else if (gestureResult.GestureClass == "coin doubler") {
                        hintText.gameObject.SetActive(true);
                        hintText.text = "Coin Doubler!";
                        hintText.GetComponent<Animator>().Play("Fade out");
                        boostPanel.gameObject.SetActive(true);
                        boostPanel.GetComponent<Image>().color = new Color32(245, 166, 35, 50);
                        player.coinIncreaser = 2;
                        isBoost = false;
                        Destroy(GameObject.Find("Boost(Clone)").GetComponent<Boost>().gameObject);
                        coinDoublerCounter++;
                        boostCounter++;
                        Invoke("StopBoost", 5f + boostsList[3].level);
                        Debug.Log("3.0f" + boostsList[3].level);
                    }
                    else if (gestureResult.GestureClass == "shield") {
                        hintText.gameObject.SetActive(true);
                        hintText.text = "Shield!";
                        hintText.GetComponent<Animator>().Play("Fade out");
                        boostPanel.gameObject.SetActive(true);
                        boostPanel.GetComponent<Image>().color = new Color32(56, 184, 68, 50);
                        player.immortal = true;
                        isBoost = false;
                        Destroy(GameObject.Find("Boost(Clone)").GetComponent<Boost>().gameObject);
                        shieldCounter++;
                        boostCounter++;
                        Invoke("StopBoost", 5f + boostsList[4].level);
                        Debug.Log("5.0f" + boostsList[4].level);
                    }
                    else if (gestureResult.GestureClass == "magnet") {
                        hintText.gameObject.SetActive(true);
                        hintText.text = "Magnet!";
                        hintText.GetComponent<Animator>().Play("Fade out");
                        boostPanel.gameObject.SetActive(true);
                        boostPanel.GetComponent<Image>().color = new Color32(215, 90, 74, 50);
                        magnet = true;
                        isBoost = false;
                        Destroy(GameObject.Find("Boost(Clone)").GetComponent<Boost>().gameObject);
                        magnetCounter++;
                        boostCounter++;
                        Invoke("StopBoost", 5f + boostsList[5].level);
                        Debug.Log("3.0f" + boostsList[5].level);
                    }
                }
                // A super punch needs the power slider exactly at 100. It copies the spawned-enemy
                // count into enemyFlashCounter, sets flash only if that count is above zero, and
                // empties the power meter and counter. A flash drawn below full power falls
                // through to the last branch instead.
                if (gestureResult.GestureClass == "flash" && powerSlider.value == 100) {
                    flash = enemyCounter > 0;
                    enemyFlashCounter = enemyCounter;
                    player.GetComponent<AudioSource>().PlayOneShot(player.superShootSound);
                    player.GetComponent<Animator>().SetTrigger("super punch");
                    powerSlider.GetComponent<Animator>().SetInteger("State", 0);
                    powerSlider.value = 0;
                    powerCounter = 0;
                    superPunchCounter++;
                    boostCounter++;
                    // In the tutorial the first super punch also sets powerMax from the first
                    // boost's level and shows its mission panel.
                    if (isTutorial) {
                        powerMax = 20 - boostsList[0].level;
                        missionCompletePanel.GetChild(0).GetComponent<Text>().text = "Use Super punch for first time";
                        StartCoroutine(DoAnimation());
                    }
                }
                else if (gestureResult.GestureClass == "coin") {
                    foreach (Coin coin in coins) {
                        for (int i = 0; i < 3; i++) {
                            player.GetComponent<AudioSource>().PlayOneShot(coinSound);
                        }
                        // The diamond flag picks between AddDiamond and AddCoins on the player.
                        if (coin.diamond) {
                            player.AddDiamond();
                        }
                        else {
                            player.AddCoins();
                        }
                        Destroy(coin.gameObject);
                        if (!isTutorial) {
                            coins.Remove(coin);
                            break;
                        }
                    }
                    // A coin gesture at tutorial step 8 ends the tutorial. The deadlines restart
                    // from now, so spawners that were idle during the tutorial begin on their
                    // normal intervals rather than all firing at once.
                    if (tutorialCounter == 8 && isTutorial) {
                        coins.Clear();
                        isTutorial = false;
                        leftTriangle.SetActive(false);
                        hintText.gameObject.SetActive(true);
                        hintText.text = "Here you go!";
                        hintText.GetComponent<Animator>().Play("Fade out");
                        missionCompletePanel.GetChild(0).GetComponent<Text>().text = "Pass tutorial";
                        StartCoroutine(DoAnimation());

                        timeStampEnemyCoin = Time.time;
                        timeStampBoost = Time.time;
                        timeStampLevelUp = Time.time;
                        timeStampDiamond = Time.time;
                        timeStampEnemyCoin += enemyCreatingSpeed;
                        timeStampBoost += boostCreatingSpeed;
                        timeStampLevelUp += levelUpSpeed;
                        timeStampDiamond += diamondCreatingSpeed;
                    }
                }
                else {
                    // Any other class, or a partial-power flash, resets the combo to 1 when no
                    // enemy was hit and redraws the shuriken text.
                    if (!killedEnemy) {
                        player.combo = 1;
                        player.shurikensText.text = player.shurikens + "   x" + player.combo;
                    }
                }

                // recognized was set at the top of this block, so cleanup runs on every release:
                // the next press starts again at stroke 0 and all stroke objects are destroyed.
                if (recognized) {
                    recognized = false;
                    strokeId = -1;
                    points.Clear();
                    foreach (LineRenderer lineRenderer in gestureLinesRenderer) {
                        lineRenderer.SetVertexCount(0);
                        Destroy(lineRenderer.gameObject);
                    }
                    gestureLinesRenderer.Clear();
                }
            }
            // Every levelUpSpeed seconds the level rises and the enemy interval becomes 2.5 -
            // level/10 with a floor of 1: level 2 gives 2.3 seconds, level 15 gives 1.0 and from
            // level 16 on it stays at 1.
            if (timeStampLevelUp < Time.time && !isTutorial) {
                level++;
                Debug.Log("Level up");
                if (2.5f - level / 10f >= 1f) {
                    enemyCreatingSpeed = 2.5f - level / 10f;
                }
                else {
                    enemyCreatingSpeed = 1f;
                }
                timeStampLevelUp += levelUpSpeed;
                Debug.Log("Time stamp = " + timeStampLevelUp + ", speed = " + levelUpSpeed);
            }
            // Deadlines advance by one interval per frame rather than being reset to now, so when
            // several intervals have passed the spawns catch up one per frame.
            if (timeStampEnemyCoin < Time.time && !isTutorial) {
                generateCoins();
                generateRandomEnemies();
                timeStampEnemyCoin += enemyCreatingSpeed;
            }
            if (timeStampBoost < Time.time && !isTutorial) {
                Debug.Log("Boost created");
                generateBoost();
                timeStampBoost += boostCreatingSpeed;
            }
            if (timeStampDiamond < Time.time && !isTutorial) {
                // After each diamond interval there is an even chance, from Random.Range(0, 2), of
                // one diamond.
                if (UnityEngine.Random.Range(0, 2) == 0)
                    generateDiamond();
                timeStampDiamond += diamondCreatingSpeed;
            }
        }
    }

    /// <summary>
    /// Spawns enemies for tutorial step tutorialCounter using local width and height, since Start
    /// calls it before the fields are set.
    /// </summary>
    public void startTutorial() {
        Vector2 rightTopCorner = new Vector2(1, 1);
        Vector2 rightTopCornerInWorld = Camera.main.ViewportToWorldPoint(rightTopCorner);
        float height = rightTopCornerInWorld.y * 2;
        float width = rightTopCornerInWorld.x * 2;
        Debug.Log("Count = " + tutorialCounter);
        // Steps 0 to 3 spawn one enemy each, from the left on even steps and mirrored from the
        // right on odd steps. Its y is random within a third of the height either side of centre
        // and its x is one unit past the screen edge.
        if (tutorialCounter < 4) {
            enemyCounter++;
            float[] from = { -width / 2 - 1, width / 2 + 1 };
            Vector3 position = new Vector3(from[(tutorialCounter + 2) % 2], UnityEngine.Random.Range(-height / 3, height / 3), -1);
            Enemy newEnemy = Instantiate(enemy, position, enemy.transform.rotation);
            newEnemy.setLevel = level;
            newEnemy.setTutorialCounter = tutorialCounter;
            if (tutorialCounter % 2 != 0) {
                newEnemy.transform.GetComponent<SpriteRenderer>().flipX = true;
            }
            enemies.Add(newEnemy);
        }
        else {
            // Step 4 and later spawn four enemies at once, alternating left, right, left, right,
            // each given its index through setEnemyFlashIndex. Step 4 is also where Update refuses
            // matches by the enemy's shape.
            for (int i = 0; i < 4; i++) {
                enemyCounter++;
                float[] from = { -width / 2 - 1, width / 2 + 1 };
                Vector3 position = new Vector3(from[(i + 2) % 2], UnityEngine.Random.Range(-height / 3, height / 3), -1);
                Enemy newEnemy = Instantiate(enemy, position, enemy.transform.rotation);
                newEnemy.setLevel = level;
                newEnemy.setTutorialCounter = tutorialCounter;
                newEnemy.setEnemyFlashIndex = i;
                if ((i + 2) % 2 != 0) {
                    newEnemy.transform.GetComponent<SpriteRenderer>().flipX = true;
                }
                enemies.Add(newEnemy);
            }
        }
    }

    /// <summary>
    /// Spawns one enemy just off a random side while enemyCounter is at most maxEnemyInScene,
    /// counting it in enemyCounter.
    /// </summary>
    public void generateRandomEnemies() {
        int enemyRandomShape = UnityEngine.Random.Range(1, level);
        int fromRandomPosition = UnityEngine.Random.Range(0, 2);
        if (enemyCounter <= maxEnemyInScene) {
            // (x + 3) % 2 swaps the random side, 0 to 1 and 1 to 0, so both sides stay equally
            // likely.
            fromRandomPosition = (fromRandomPosition + 3) % 2;
            enemyCounter++;
            float[] from = { -width / 2 - 1, width / 2 + 1 };
            // Normal enemies use the full screen height and z = -2, unlike tutorial enemies at z =
            // -1.
            Vector3 position = new Vector3(from[fromRandomPosition], UnityEngine.Random.Range(-height / 2, height / 2), -2);
            Enemy newEnemy = Instantiate(enemy, position, enemy.transform.rotation);
            newEnemy.setLevel = level;
            newEnemy.setTutorialCounter = tutorialCounter;
            if (fromRandomPosition != 0) {
                newEnemy.transform.GetComponent<SpriteRenderer>().flipX = true;
            }
            enemies.Add(newEnemy);
        }
    }

    /// <summary>
    /// Drops a coin from the top edge at a random x kept one unit inside each side; the coin joins
    /// coins so the coin gesture can collect it.
    /// </summary>
    public void generateCoins() {
        Vector3 position = new Vector3(UnityEngine.Random.Range(-width / 2 + 1, width / 2 - 1), height / 2, -1);
        Coin newCoin = Instantiate(coin, position, coin.transform.rotation);
        coins.Add(newCoin);
    }
    /// <summary>
    /// Diamonds share the coin list and are told apart by the Coin's diamond flag when collected.
    /// </summary>
    public void generateDiamond() {
        Vector3 position = new Vector3(UnityEngine.Random.Range(-width / 2 + 1, width / 2 - 1), height / 2, -1);
        Coin newCoin = Instantiate(diamond, position, diamond.transform.rotation);
        coins.Add(newCoin);
    }

    /// <summary>
    /// Spawns one boost just off a random side, between the centre and a third of the height above
    /// it. It raises isBoost, which Update checks before matching the boost's shape; the instance
    /// is found later by name, not stored.
    /// </summary>
    private void generateBoost() {
        isBoost = true;
        Debug.Log("Boost " + isBoost);
        int fromRandomPosition = UnityEngine.Random.Range(0, 2);
        float[] from = { -width / 2 - 1, width / 2 + 1 };
        Vector3 position = new Vector3(from[fromRandomPosition], UnityEngine.Random.Range(0, height / 3), -1);
        Boost boost = Instantiate(this.boost, position, this.boost.transform.rotation);
        boost.setLevel = level;
        if (fromRandomPosition != 0) {
            boost.transform.GetComponent<SpriteRenderer>().flipX = true;
        }
    }

    /// <summary>
    /// Time.timeScale is reset first because a pause or time freezer may have left it at 0 or 0.5,
    /// and the value is global, so it carries into the next scene.
    /// </summary>
    public void ExitGame() {
        Time.timeScale = 1.0f;
        Initiate.Fade("Main", Color.black, 1.0f);
    }

    public void RestartGame() {
        Time.timeScale = 1.0f;
        Initiate.Fade("Game", Color.black, 1.0f);
    }

    /// <summary>
    /// Toggles pause. Pausing stores the current time scale and freezes time, and the Animator on
    /// Normal update mode stops the player animation too. Resuming restores the stored scale and
    /// switches the Animator to UnscaledTime, so it runs at full speed even under a time freezer.
    /// </summary>
    public void PauseGame() {
        if (!isPause) {
            timeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0.0f;
            settingPanel.gameObject.SetActive(true);
            player.GetComponent<Animator>().updateMode = AnimatorUpdateMode.Normal;
            isPause = true;
        }
        else {
            Time.timeScale = timeScaleBeforePause;
            settingPanel.gameObject.SetActive(false);
            player.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
            isPause = false;
        }
    }

    /// <summary>
    /// The high score keeps the larger of the stored value and this round's shurikens; the result
    /// keys hold only this round, while the shurikens, coins and diamonds totals accumulate across
    /// rounds.
    /// </summary>
    public void GameOver() {
        if (PlayerPrefs.GetInt("high score") < player.shurikens) {
            PlayerPrefs.SetInt("high score", player.shurikens);
        }
        PlayerPrefs.SetInt("result shurikens", player.shurikens);
        PlayerPrefs.SetInt("result coins", player.coins);
        PlayerPrefs.SetInt("result diamonds", player.diamonds);
        PlayerPrefs.SetInt("shurikens", PlayerPrefs.GetInt("shurikens") + player.shurikens);
        PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + player.coins);
        PlayerPrefs.SetInt("diamonds", PlayerPrefs.GetInt("diamonds") + player.diamonds);
        // Mission progress is updated and saved before the fade to the Result scene starts.
        isMissionsComleted();

        Initiate.Fade("Result", Color.black, 1.0f);
    }

    /// <summary>
    /// Ends whichever timed boost is running by resetting every boost effect at once, including
    /// time scale and music pitch.
    /// </summary>
    private void StopBoost() {
        boostPanel.gameObject.SetActive(false);
        magnet = false;
        player.immortal = false;
        player.coinIncreaser = 1;
        Time.timeScale = 1.0f;
        GetComponent<AudioSource>().pitch = 1.0f;
    }

    /// <summary>
    /// Adds this round's matching counter to each mission's progress by keyword; "kill enemy no
    /// coin" counts kills only when no coin was collected, and other keywords leave progress
    /// unchanged. Each mission at or past its target raises the completed count stored in
    /// PlayerPrefs and shows its title on the panel; with several completions the panel ends on the
    /// last one. The list is saved back whether or not anything changed.
    /// </summary>
    public void isMissionsComleted() {
        int missionsCompleted = 0;
        foreach (Missions missions in onGoingMissionsList) {
            if (missions.keyWord == "super punch") {
                missions.from += superPunchCounter;
            }
            else if (missions.keyWord == "kill enemy") {
                missions.from += player.kills;
            }
            else if (missions.keyWord == "coin") {
                missions.from += player.coins;
            }
            else if (missions.keyWord == "boost") {
                missions.from += boostCounter;
            }
            else if (missions.keyWord == "time freezer") {
                missions.from += timeFreezerCounter;
            }
            else if (missions.keyWord == "extra live") {
                missions.from += extraLiveCounter;
            }
            else if (missions.keyWord == "coin doubler") {
                missions.from += coinDoublerCounter;
            }
            else if (missions.keyWord == "shield") {
                missions.from += shieldCounter;
            }
            else if (missions.keyWord == "magnet") {
                missions.from += magnetCounter;
            }
            else if (missions.keyWord == "kill enemy no coin" && player.coins == 0) {
                missions.from += player.kills;
            }
            if (missions.from >= missions.to) {
                Debug.Log("Completed missions " + missionsCompleted);
                missionsCompleted++;
                PlayerPrefs.SetInt("completed missions counter", missionsCompleted);
                missionCompletePanel.GetChild(0).GetComponent<Text>().text = missions.title;
                missionCompletePanel.GetChild(1).GetComponent<Text>().text = "Mission Complete!";
                StartCoroutine(DoAnimation());
            }
        }
        new Missions().SaveMissionsList(onGoingMissionsList, "on going missions list");
    }

    /// <summary>
    /// Plays the panel's "Fade in" animation; callers set the panel text before starting it.
    /// </summary>
    IEnumerator DoAnimation() {
        missionCompletePanel.GetComponent<Animator>().Play("Fade in");
        yield return new WaitForSeconds(2.5f);
    }

    /// <summary>
    /// Shows each ongoing mission in turn, 3.5 seconds apart, with "*" in its title replaced by its
    /// target, so a title "Collect * coins" with target 50 reads "Collect 50 coins".
    /// </summary>
    IEnumerator ShowOnGoingMissions() {
        foreach (Missions mission in onGoingMissionsList) {
            missionCompletePanel.GetChild(0).GetComponent<Text>().text = mission.title.Replace("*", mission.to.ToString());
            missionCompletePanel.GetChild(1).GetComponent<Text>().text = "Mission";
            missionCompletePanel.GetComponent<Animator>().Play("Fade in");
            yield return new WaitForSeconds(3.5f);
        }
    }

    /// <summary>
    /// Writes the music toggle state to PlayerPrefs and mutes or unmutes this object's AudioSource.
    /// While checkMusic is true neither happens and the call only clears the flag, so the first
    /// call after checkMusicStatus changes nothing.
    /// </summary>
    public void OnMusicStateChanged() {
        if (musicToggle.isOn && !checkMusic) {
            PlayerPrefs.SetInt("music", 1);
            GetComponent<AudioSource>().mute = false;
        }
        else if (!checkMusic) {
            PlayerPrefs.SetInt("music", 0);
            GetComponent<AudioSource>().mute = true;
        }
        checkMusic = false;
    }

    /// <summary>
    /// Sets the toggle from the stored preference, where a never-saved "music" reads as 0 and shows
    /// the toggle off, with checkMusic raised so the following call does not write the preference
    /// back.
    /// </summary>
    private void checkMusicStatus() {
        checkMusic = true;
        if (PlayerPrefs.GetInt("music") == 1) {
            musicToggle.isOn = true;
            OnMusicStateChanged();
        }
        else {
            musicToggle.isOn = false;
            OnMusicStateChanged();
        }
    }

    /// <summary>
    /// Same pattern as the music handler, applied to the player's AudioSource and the "sound"
    /// preference.
    /// </summary>
    public void OnSoundStateChanged() {
        if (soundToggle.isOn && !checkSound) {
            PlayerPrefs.SetInt("sound", 1);
            player.GetComponent<AudioSource>().mute = false;
        }
        else if (!checkSound) {
            PlayerPrefs.SetInt("sound", 0);
            player.GetComponent<AudioSource>().mute = true;
        }
        checkSound = false;
    }

    /// <summary>
    /// Mirrors checkMusicStatus for sound, with checkSound guarding the call.
    /// </summary>
    private void checkSoundStatus() {
        checkSound = true;
        if (PlayerPrefs.GetInt("sound") == 1) {
            soundToggle.isOn = true;
            OnSoundStateChanged();
        }
        else {
            soundToggle.isOn = false;
            OnSoundStateChanged();
        }
    }
}
