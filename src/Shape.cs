/*
 * Holds a settable reference to a parent object; its update methods are empty. Create makes a mark
 * above an enemy or boost: a child whose sprite, named after the gesture class, is the one to draw.
 */
using UnityEngine;

public class Shape : MonoBehaviour
{
    private GameObject parent;

    public GameObject Parent { set { parent = value; } }

    public static Shape Create(GameObject parent, string shapeName, int index)
    {
        GameObject mark = new GameObject(shapeName);
        mark.transform.parent = parent.transform;
        mark.transform.localPosition = new Vector3(0, 0.8f + index * 0.5f, 0);
        mark.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Shapes/" + shapeName);
        Shape shape = mark.AddComponent<Shape>();
        shape.Parent = parent;
        return shape;
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {   
    }
}
