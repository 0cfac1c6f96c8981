/*
 * A boost crossing the screen from the side the Game spawned it on, carrying one mark: the boost
 * the player gets by drawing it. Past the far side it tells the Game there is no boost and goes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Boost : MonoBehaviour
{
    public List<Shape> shapes = new List<Shape>();

    public float speed = 1f;

    Game game;
    int level;
    float direction, edge;
    string[] shapeNames = { "time divider", "full live", "coin doubler", "shield", "magnet" };

    public int setLevel { set { level = value; } }

    void Start()
    {
        game = GameObject.Find("Main Camera").GetComponent<Game>();
        edge = Camera.main.ViewportToWorldPoint(new Vector2(1, 1)).x + 1;
        direction = transform.position.x < 0 ? 1 : -1;
        shapes.Add(Shape.Create(gameObject, shapeNames[Random.Range(0, shapeNames.Length)], 0));
    }

    void Update()
    {
        transform.position = transform.position + Vector3.right * (direction * (speed + level * 0.1f) * Time.deltaTime);
        if(transform.position.x * direction > edge)
        {
            game.isBoost = false;
            Destroy(gameObject);
        }
    }
}
