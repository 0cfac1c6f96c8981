/*
 * An enemy carrying marks, the gesture classes the player must draw in order. While alive it walks
 * toward the player, faster as the level grows; the Player's trigger does the damage. In the
 * tutorial each step brings one mark and its guide, and step 4 brings the four enemies for the
 * flash; tutorial enemies stop short of the player, since the tutorial only goes on with kills.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public List<Shape> shapes = new List<Shape>();
    public bool isAlive = true;
    public Animator animator;

    public float speed = 0.6f;

    Game game;
    Transform player;
    int level, tutorialCounter, enemyFlashIndex;
    string[] shapeNames = { "vertical line", "horizontal line", "triangle up", "triangle down" };

    public int setLevel { set { level = value; } }

    public int setTutorialCounter { set { tutorialCounter = value; } }

    public int setEnemyFlashIndex { set { enemyFlashIndex = value; } }

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        game = GameObject.Find("Main Camera").GetComponent<Game>();
        player = GameObject.Find("Player").transform;
        if(game.isTutorial && tutorialCounter < 4)
        {
            GameObject[] guides = { game.blueLine, game.redLine, game.upTriangle, game.downTriangle };
            guides[tutorialCounter].SetActive(true);
            game.messageText.text = "Draw " + shapeNames[tutorialCounter];
            shapes.Add(Shape.Create(gameObject, shapeNames[tutorialCounter], 0));
        }
        else if(game.isTutorial)
        {
            game.flashLine.SetActive(true);
            game.hintText.gameObject.SetActive(true);
            game.hintText.text = "Draw flash";
            shapes.Add(Shape.Create(gameObject, shapeNames[enemyFlashIndex], 0));
        }
        else
        {
            int count = Random.Range(1, Mathf.Min(level, 4) + 1);
            for(int i = 0; i < count; i++)
            {
                shapes.Add(Shape.Create(gameObject, shapeNames[Random.Range(0, shapeNames.Length)], i));
            }
        }
    }

    void Update()
    {
        if(!isAlive || (game.isTutorial && Vector3.Distance(transform.position, player.position) < 2.5f))
        {
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, player.position, (speed + level * 0.1f) * Time.deltaTime);
    }
}
