// Stands in for the Unity player: sets the screen, builds the scenes and prefabs in code (there are
// no engine scene files), loads the first scene and runs frames of 1/60 s while it reads commands
// from standard input, one a line: click, toggle, draw, tap, wait, show. See README.md.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
	/// <summary>
	/// Every frame advances game time by exactly this amount, unlike the Unity player, whose
	/// deltaTime follows the real time between frames.
	/// </summary>
	const float Frame = 1f / 60f;

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "Main");
		string line;
		// Frames advance only when a command runs them, so game time stands still between
		// commands, while the Unity player keeps running frames on its own.
		while ((line = Console.ReadLine()) != null)
			Execute(line);
	}

	public static void Start(string scene)
	{
		Engine.Reset();
		// The screen is fixed at a 1080 by 1920 portrait here, while in the Unity player its size
		// comes from the device's display or window.
		Screen.width = 1080;
		Screen.height = 1920;
		Prefabs();
		Engine.RegisterScene("Main", BuildMain);
		Engine.RegisterScene("Game", BuildGame);
		Engine.RegisterScene("Result", BuildResult);
		Engine.RegisterScene("Demo", () => Script<DemoScript>("Demo").scene = "Main");
		SceneManager.LoadScene(scene);
		Run(2);
	}

	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
			Engine.Step(Frame);
	}

	public static void Execute(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 1 ? words[1] : "";
		try
		{
			Command(words.FirstOrDefault(), rest);
		}
		catch (Exception e)
		{
			Console.WriteLine("cannot " + line + ": " + (e.InnerException ?? e).Message);
		}
	}

	static void Command(string command, string rest)
	{
		switch (command)
		{
			case "click":
				string[] call = rest.Split(' ', 2);
				string[] target = call[0].Split('.');
				var script = Object.FindObjectsOfType<MonoBehaviour>().First(b => b.GetType().Name == target[0]);
				MethodInfo method = script.GetType().GetMethod(target[1]);
				method.Invoke(script, method.GetParameters().Select(p => Convert.ChangeType(call[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
				Run(1);
				break;
			case "toggle":
				Toggle toggle = GameObject.Find(rest).GetComponent<Toggle>();
				toggle.isOn = !toggle.isOn;
				Run(1);
				break;
			case "draw":
				Vector3[] points = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(','))
					.Select(p => new Vector3(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture))).ToArray();
				foreach (Vector3 point in points)
				{
					Input.SetMouse(true, point);
					Run(1);
				}
				Input.SetMouse(false, points.Last());
				Run(1);
				break;
			case "tap":
				string[] xy = rest.Split(' ');
				Execute("draw " + xy[0] + "," + xy[1]);
				break;
			case "wait":
				Run((int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / Frame));
				break;
			case "show":
				Show();
				break;
			case null:
				break;
			default:
				Console.WriteLine("unknown command: " + command);
				break;
		}
	}

	static string Path(Transform t) => t.parent ? Path(t.parent) + "/" + t.name : t.name;

	static void Show()
	{
		Console.WriteLine("scene " + Engine.scene + ", panels open: " + string.Join(", ", Object.FindObjectsOfType<RectTransform>().Where(t => t.name.EndsWith("Panel")).Select(t => t.name)));
		foreach (Text t in Object.FindObjectsOfType<Text>())
			Console.WriteLine("text " + Path(t.transform) + ": " + t.text);
		foreach (Slider s in Object.FindObjectsOfType<Slider>())
			Console.WriteLine("slider " + Path(s.transform) + ": " + s.value + "/" + s.maxValue);
		foreach (Toggle t in Object.FindObjectsOfType<Toggle>())
			Console.WriteLine("toggle " + t.name + ": " + (t.isOn ? "on" : "off"));
		foreach (Image i in Object.FindObjectsOfType<Image>().Where(i => i.sprite))
			Console.WriteLine("image " + i.name + ": " + i.sprite.name);
		foreach (Animator a in Object.FindObjectsOfType<Animator>().Where(a => a.state != null || a.GetInteger("State") != 0))
			Console.WriteLine("animator " + a.name + ": " + a.state + ", State " + a.GetInteger("State"));
		foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>().Where(m => m is Enemy || m is Coin || m is Boost))
			Console.WriteLine(m.name + " at " + m.transform.position + " marks: " + string.Join(", ", Enumerable.Range(0, m.transform.childCount).Select(i => m.transform.GetChild(i).name)));
	}

	static void Prefabs()
	{
		Engine.RegisterPrefab("Enemy", Prefab("Enemy", typeof(Animator), typeof(Enemy)));
		Engine.RegisterPrefab("Coin", Prefab("Coin", typeof(Coin)));
		GameObject diamond = Prefab("Diamond", typeof(Coin));
		diamond.GetComponent<Coin>().diamond = true;
		Engine.RegisterPrefab("Diamond", diamond);
		Engine.RegisterPrefab("Boost", Prefab("Boost", typeof(Boost)));
		GameObject shuriken = Prefab("Shuriken", typeof(Shuriken));
		shuriken.GetComponent<Collider2D>().size = new Vector2(0.5f, 0.5f);
		Engine.RegisterPrefab("Shuriken", shuriken);
		Engine.RegisterPrefab("GestureOnScreen", new GameObject("GestureOnScreen", typeof(LineRenderer)));
	}

	static GameObject Prefab(string name, params Type[] components) =>
		new GameObject(name, new[] { typeof(SpriteRenderer), typeof(Collider2D) }.Concat(components).ToArray());

	static T Script<T>(string name) where T : MonoBehaviour => new GameObject(name).AddComponent<T>();

	// The scene's camera holds its script and the music.
	static T Camera<T>() where T : MonoBehaviour
	{
		var camera = new GameObject("Main Camera", typeof(UnityEngine.Camera), typeof(AudioSource));
		camera.transform.position = new Vector3(0, 0, -10);
		camera.GetComponent<AudioSource>().Play();
		return camera.AddComponent<T>();
	}

	// Sets every public field of the script that the scene fills, to an object named after the field.
	static void Wire(MonoBehaviour script, params object[] given)
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			object value = given.FirstOrDefault(f.FieldType.IsInstanceOfType);
			if (value == null && f.FieldType == typeof(AudioClip))
				value = new AudioClip { name = f.Name };
			else if (value == null && f.FieldType == typeof(AudioClip[]))
				value = new[] { new AudioClip { name = f.Name } };
			else if (value == null && f.FieldType == typeof(GameObject))
				value = UI(f.Name).gameObject;
			else if (value == null && f.FieldType == typeof(RectTransform))
				value = UI(f.Name);
			else if (value == null && f.FieldType == typeof(Image))
				value = UI(f.Name).GetComponent<Image>();
			else if (value == null && typeof(Component).IsAssignableFrom(f.FieldType))
				value = UI(f.Name).gameObject.AddComponent(f.FieldType);
			if (value != null)
				f.SetValue(script, value);
		}
	}

	static RectTransform UI(string name, Transform parent = null, params Type[] components)
	{
		var o = new GameObject(name, new[] { typeof(RectTransform), typeof(Animator), typeof(Image) }.Concat(components).ToArray());
		o.transform.parent = parent;
		return (RectTransform)o.transform;
	}

	static void Close(params Object[] objects)
	{
		foreach (Object o in objects)
			((o as Component)?.gameObject ?? (GameObject)o).SetActive(false);
	}

	static void MissionRows(Transform missionPanel)
	{
		UI("title", missionPanel, typeof(Text));
		for (int i = 1; i <= 3; i++)
		{
			Transform row = UI("mission " + i, missionPanel);
			UI("text", row, typeof(Text));
			UI("slider", row, typeof(Slider));
		}
	}

	static void BoostRows(Transform boostsPanel)
	{
		UI("title", boostsPanel, typeof(Text));
		Transform content = UI("content", UI("viewport", UI("scroll", boostsPanel)));
		for (int i = 0; i < 6; i++)
		{
			Transform row = UI("boost " + i, content);
			UI("text", row, typeof(Text));
			Transform buy = UI("buy", row);
			UI("icon", buy);
			UI("cost", buy, typeof(Text));
		}
	}

	static void MissionComplete(Transform missionCompletePanel)
	{
		UI("title", missionCompletePanel, typeof(Text));
		UI("state", missionCompletePanel, typeof(Text));
	}

	static void Store(Component coinsShopPanel)
	{
		Script<IAPManager>("IAPManager");
		Close(coinsShopPanel);
	}

	static void BuildMain()
	{
		Main main = Camera<Main>();
		Wire(main, Script<LocalizationManager>("LocalizationManager"));
		main.languagePanel.parent = main.mainSettingsPanel.parent = main.settingPanel;
		main.musicToggle.onValueChanged.AddListener(on => main.OnMusicStateChanged());
		main.soundToggle.onValueChanged.AddListener(on => main.OnSoundStateChanged());
		MissionRows(main.missionPanel);
		BoostRows(main.boostsPanel);
		Store(main.coinsShopPanel);
		Close(main.settingPanel, main.languagePanel);
	}

	static void BuildGame()
	{
		Game game = Camera<Game>();
		var playerObject = new GameObject("Player", typeof(Animator), typeof(AudioSource), typeof(Collider2D));
		playerObject.transform.position = new Vector3(0, -3.8f, -1);
		Player player = playerObject.AddComponent<Player>();
		Ground ground = Script<Ground>("Ground");
		ground.gameObject.AddComponent<Collider2D>().size = new Vector2(12, 1);
		ground.transform.position = new Vector3(0, -5, -1);
		Wire(game, player, Resources.Load<Transform>("GestureOnScreen"));
		Wire(player, game);
		Wire(ground, game);
		game.powerSlider.maxValue = 100;
		player.livesSlider.maxValue = 5;
		player.livesSlider.value = 5;
		game.musicToggle.onValueChanged.AddListener(on => game.OnMusicStateChanged());
		game.soundToggle.onValueChanged.AddListener(on => game.OnSoundStateChanged());
		MissionComplete(game.missionCompletePanel);
		Close(game.settingPanel, game.boostPanel, game.hintText, game.redLine, game.blueLine, game.upTriangle, game.downTriangle, game.flashLine, game.leftTriangle);
	}

	static void BuildResult()
	{
		ResultPage page = Camera<ResultPage>();
		Wire(page);
		page.playerLevelSlider.maxValue = 3;
		MissionRows(page.missionPanel);
		BoostRows(page.boostsPanel);
		MissionComplete(page.missionCompletePanel);
		Store(page.coinsShopPanel);
		Close(page.scorePanel, page.buttonsPanel);
	}
}
