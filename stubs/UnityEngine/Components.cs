// Stand-in for the Unity engine: renderers, animator, audio, assets, collider, camera and GUI.
// Nothing is drawn or played: the settings the game reads back (colours, sprites, animator state, mute,
// volume) keep their last value, so a reader or a test can see it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) => this.text = text;

		public string text { get; }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public static Texture2D whiteTexture { get; } = new Texture2D();
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public bool flipX;
	}

	public class LineRenderer : Component
	{
		public Color startColor = Color.white, endColor = Color.white;

		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
	}

	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	public class Animator : Component
	{
		public string state;
		public AnimatorUpdateMode updateMode;
		Dictionary<string, int> integers;

		public void SetTrigger(string name) => state = name;
		public void SetInteger(string name, int value) => (integers ??= new Dictionary<string, int>())[name] = value;
		public int GetInteger(string name) => integers != null && integers.TryGetValue(name, out int value) ? value : 0;
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => state = stateName;
		public void PlayInFixedTime(string stateName) => state = stateName;
	}

	public class AudioSource : Component
	{
		float level = 1f;
		public bool mute;
		public float pitch = 1f;

		public float volume { get => level; set => level = Mathf.Clamp01(value); }

		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
	}

	// A box whose centre is the transform's position.
	public class Collider2D : Component
	{
		public Vector2 size = new Vector2(1, 1);
	}

	// Orthographic, as a 2D game's camera is.
	public class Camera : Component
	{
		public float orthographicSize = 5f;

		public static Camera main => GameObject.Find("Main Camera")?.GetComponent<Camera>();

		public Vector3 ViewportToWorldPoint(Vector3 position) => transform.position + new Vector3(
			(position.x - 0.5f) * 2 * orthographicSize * Screen.width / Screen.height, (position.y - 0.5f) * 2 * orthographicSize, position.z);

		public Vector3 ScreenToWorldPoint(Vector3 position) =>
			ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
	}

	public static class GUI
	{
		public static Color color = Color.white;

		// GUI's y runs from the top of the screen.
		public static bool Button(Rect position, string text) =>
			Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));

		public static void DrawTexture(Rect position, Texture image) { }
	}
}
