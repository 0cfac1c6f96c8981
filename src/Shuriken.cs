/*
 * Drives one thrown projectile. After a short hidden delay it homes in on the enemy it was
 * assigned. On hitting that enemy it removes one mark, or all of them while the game's flash mode
 * is on, and grants the player a shuriken per mark. When the enemy has no marks left, it is killed
 * and counted off in the Game's enemy, flash and tutorial counters, and the power meter grows.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Shuriken : MonoBehaviour
{
    Game game;
    Player player;
    SpriteRenderer sprite;
    Enemy enemy;
    string shapeName;

    bool delayOver;

    public float speed = 15f;

    /// <summary>
    /// Must be set before the delay ends, since Update moves toward this enemy and only this
    /// enemy's collider counts as a hit.
    /// </summary>
    public Enemy setEnemy { set { enemy = value; } }

    public string setShapeName { set { shapeName = value; } }

    void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        game = GameObject.Find("Main Camera").GetComponent<Game>();
        player = GameObject.Find("Player").GetComponent<Player>();
        // The projectile is destroyed 1.5 s after spawning whether or not it hits, and stays
        // hidden until EndDelay reactivates it.
        Destroy(gameObject, 1.5f);
        gameObject.SetActive(false);

        // Invoke and deltaTime follow the time scale, so at half speed the delay is halved and the
        // speed doubled, keeping the same real-time wait and on-screen speed.
        if(Time.timeScale == 0.5f)
        {
            speed = speed * 2;
            Invoke("EndDelay", 0.1f);
        }
        else
        {
            Invoke("EndDelay", 0.2f);
        }
    }

    void EndDelay()
    {
        delayOver = true;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if(delayOver)
        {
            transform.position = Vector3.MoveTowards(transform.position, enemy.transform.position, speed * Time.deltaTime);
            // Spins 1800 degrees per second of game time while it moves.
            transform.Rotate(0, 0, Time.deltaTime * 1800);
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.GetComponent<Enemy>() == enemy && enemy.shapes.Count > 0)
        {
            // Flash mode clears every mark at once and leaves the projectile to its timed destroy;
            // otherwise the projectile is spent on the first mark.
            if(game.flash == true)
            {
                Debug.Log("Shape counter " + enemy.shapes.Count);
                foreach(var shape in enemy.shapes)
                {
                    Debug.Log("Sprite is " + shape.GetComponent<SpriteRenderer>().sprite);
                    Destroy(shape.gameObject);
                    player.AddShurikens();
                }
                enemy.shapes.Clear();
            }
            else
            {
                Destroy(gameObject);
                Destroy(enemy.shapes.First().gameObject);
                enemy.shapes.Remove(enemy.shapes.First());
                player.AddShurikens();
            }
            
            if(enemy.shapes.Count == 0)
            {
                enemy.isAlive = false;
                enemy.animator.SetInteger("State", 1);
                Destroy(enemy.gameObject, 1.5f);
                game.enemies.Remove(enemy);
                game.enemyCounter--;

                if(game.flash == true)
                {
					game.enemyFlashCounter--;
				}

                if(game.isTutorial == true)
                {
                    game.tutorialCounter++;
                }

                if(game.powerCounter < game.powerMax)
                {
                    game.powerCounter++;
                    // Integer math yields a percentage, so 3 of 10 gives 30. It reaches 100 only
                    // when the counter equals powerMax, which starts the slider's full-meter
                    // animation.
                    game.powerSlider.value = game.powerCounter * 100/game.powerMax;
                
                    if(game.powerSlider.value == 100f)
                    {
                        game.powerSlider.GetComponent<Animator>().SetInteger("State", 1); 
                    }
                }

                // The first four tutorial kills reset the guides and restart the tutorial; the
                // fifth hides them and spawns coins and a diamond.
                if(game.isTutorial == true && game.tutorialCounter < 5)
                {
                    game.messageText.text = "Draw vertical line";
                    game.messageText.GetComponent<Animator>().Play("Solid", -1, 0f);
                    game.redLine.SetActive(false);
                    game.blueLine.SetActive(false);
                    game.upTriangle.SetActive(false);
                    game.downTriangle.SetActive(false);
                    game.startTutorial();
                }
                else if(game.isTutorial == true && game.tutorialCounter == 5)
                {
                    game.flashLine.SetActive(false);
                    game.hintText.gameObject.SetActive(false);
                    game.generateCoins();
                    game.generateDiamond();
                }
            }

            // Flash mode ends once every enemy counted for it has been killed.
            if(game.flash == true && game.enemyFlashCounter == 0)
            {
                Debug.Log("Flash is false");
                game.flash = false; 
            }
        }
    }
}
