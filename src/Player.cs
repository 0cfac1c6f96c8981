/*
 * Tracks one run's player stats and reacts to collisions. Touching a live enemy costs a life
 * unless the player is immortal, and touching a coin while the game's magnet is on collects it.
 * Shuriken, coin and diamond counts are kept in fields and shown in their Text labels. When lives
 * reach zero, the death animation starts and Game.GameOver is called four seconds later. Start
 * reads the saved level progress and, on a first game, writes the starting values to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour 
{
	public int levelCounter;
	public int level;
	public int nextLevel = 3;
	public int lives = 5; 
	public int kills;
	public int shurikens;
	public int coins;
	public int diamonds;
	/// <summary>
	/// Number of coins added for each collected coin.
	/// </summary>
	public int coinIncreaser = 1;
	public int comboCounter;
	public int combo = 1;
	public bool immortal;
	public Text shurikensText;
	public Text coinsText;
	public Text diamondsText;
	public Game game;
	public AudioClip[] shootSounds;
	public AudioClip	[]damageSounds;
	public AudioClip	doubleShootSound;
	public AudioClip	superShootSound;
	public AudioClip	gotBoostSound; 
	public AudioClip	deathSound;
	public Slider livesSlider;
	 
	void Start()
	{
		level = PlayerPrefs.GetInt ("player level", 0);
		nextLevel = PlayerPrefs.GetInt("player next level", 3);
		levelCounter = PlayerPrefs.GetInt ("player level counter", 0);

		if (PlayerPrefs.GetInt ("is first game", 1) == 1) 
		{
			PlayerPrefs.SetInt ("player level", 0);
			PlayerPrefs.SetInt ("player next level", 3);
			PlayerPrefs.SetInt ("player level counter", 0);
			PlayerPrefs.SetInt ("shurikens", 0);
			PlayerPrefs.SetInt ("coins", 0);
			PlayerPrefs.SetInt ("diamonds", 0);
		}

	}

	void OnTriggerEnter2D(Collider2D collider) 
	{
		Enemy enemy = collider.GetComponent <Enemy> ();
		Coin coin = collider.GetComponent <Coin> ();

		// Enemies whose isAlive is false pass through without effect.
		if (enemy && enemy.isAlive) 
		{
			Destroy(enemy.gameObject);
			game.enemies.Remove(enemy);
			game.enemyCounter--;

			// Immortality skips the life loss and also the damage reaction below.
			if (!immortal) 
			{
				lives -= 1;
				livesSlider.value -= 1;
			}

			// At zero lives the death sound plays and DoAnimation starts, instead of the damage
			// reaction.
			if (lives == 0) 
			{
				game.isGameOver = true;
				GetComponent<AudioSource>().PlayOneShot(deathSound);
				StartCoroutine(DoAnimation());
			}
			else if (!game.isGameOver && !immortal) 
			{
				GetComponent<Animator>().SetTrigger("damage");
				GetComponent<AudioSource>().PlayOneShot(damageSounds[Random.Range (0, damageSounds.Length)]);
			}
		}

		// Without the magnet, touching a coin here does nothing.
		if (coin && game.magnet) 
		{
			AddCoins ();
			GetComponent<AudioSource>().PlayOneShot(game.coinSound);
			GetComponent<AudioSource>().PlayOneShot(game.coinSound);
			GetComponent<AudioSource>().PlayOneShot(game.coinSound);
			Destroy (coin.gameObject);
			game.coins.Remove (coin);
		}
	}

	public void AddShurikens() 
	{	
		kills += 1;
		// Each kill adds the current combo; for example, 7 shurikens with combo 2 become 9, and
		// the label reads "9   x2".
		shurikens += combo;
		shurikensText.text = shurikens + "   x" + combo;
	}

	public void AddCoins()
	{
		coins += coinIncreaser;
		coinsText.text = coins.ToString();
	}
	
	public void AddDiamond()
	{
		diamonds += 1;
		diamondsText.text = diamonds.ToString();
	}

	private bool IsPowerOfTwo(ulong x)
	{
		// Subtracting 1 flips the lowest set bit and every bit below it, so the AND is zero only
		// when at most one bit is set. For example, 8 & 7 is 0 and 6 & 5 is 4, and 0 also gives
		// true.
		return (x & (x - 1)) == 0;
	}

	IEnumerator DoAnimation()
	{
		game.isGameOver = true;
		// Unscaled time lets the death animation run even if the time scale changes.
		GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
		GetComponent<Animator>().SetTrigger("death");
		game.GetComponent<AudioSource> ().Stop ();

		// GameOver is invoked by name after 4 seconds, so the private method must keep the name
		// GameOver.
		Invoke ("GameOver", 4f); 

		yield return new WaitForSeconds(1.5f);
	}

	private void GameOver()
	{
		game.GameOver ();
	}
}
