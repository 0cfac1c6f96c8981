/*
 * A coin, or a diamond when diamond is set. It falls from where the Game spawned it until the
 * Ground's trigger removes it; under the magnet it flies to the player, whose trigger collects it.
 * In the tutorial it shows the coin guide.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    public bool diamond;

    public float speed = 1f;

    Game game;
    Transform player;

    void Start()
    {
        game = GameObject.Find("Main Camera").GetComponent<Game>();
        player = GameObject.Find("Player").transform;
        if(game.isTutorial)
        {
            game.leftTriangle.SetActive(true);
        }
    }

    void Update()
    {
        if(game.magnet)
        {
            transform.position = Vector3.MoveTowards(transform.position, player.position, speed * 8 * Time.deltaTime);
        }
        else
        {
            transform.position = transform.position + Vector3.down * (speed * Time.deltaTime);
        }
    }
}
