/*
 * Creates a Fader object, gives it the target scene, colour and damp, then sets start to begin.
 */
using UnityEngine;

public static class Initiate
{
	public static void Fade(string scene, Color col, float damp)
	{
		GameObject init = new GameObject();
		init.name = "Fader";
		init.AddComponent<Fader>();
		Fader fad = init.GetComponent<Fader>();

		fad.fadeDamp = damp;
		fad.fadeScene = scene;
		fad.fadeColor = col;

		fad.start = true;
	}
}
