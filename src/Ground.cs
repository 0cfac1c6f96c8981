/*
 * Destroys any coin that enters this trigger and removes it from the game's coins list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ground : MonoBehaviour {
	public Game game;

	void OnTriggerEnter2D(Collider2D collider) {
		Coin coin = collider.GetComponent<Coin> ();

		if (coin) {
			Destroy (coin.gameObject);
			this.game.coins.Remove (coin);
		}
	}
}
