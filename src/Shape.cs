/*
 * Holds a settable reference to a parent object; its update methods are empty.
 */
using UnityEngine;

public class Shape : MonoBehaviour
{
    private GameObject parent;

    public GameObject Parent { set { parent = value; } }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {   
    }
}
