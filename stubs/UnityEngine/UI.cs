// Stand-in for the Unity engine's UnityEngine.UI: the widgets keep their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class Image : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Button : Component
	{
	}

	public class Slider : Component
	{
		float current;
		public float minValue, maxValue = 1f;

		public float value { get => current; set => current = Math.Clamp(value, minValue, maxValue); }
	}

	public class Toggle : Component
	{
		bool on = true;
		public ToggleEvent onValueChanged = new ToggleEvent();

		// A new value raises onValueChanged, as in Unity.
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value)
					return;
				on = value;
				onValueChanged.Invoke(on);
			}
		}

		public class ToggleEvent
		{
			readonly List<Action<bool>> listeners = new List<Action<bool>>();

			public void AddListener(Action<bool> call) => listeners.Add(call);
			public void Invoke(bool value) => listeners.ForEach(l => l(value));
		}
	}
}
