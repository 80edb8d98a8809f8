/*
 * A component whose Start and Update methods are both empty, so it has no effect.
 */
using UnityEngine;

public class PizzaBoxInteract : MonoBehaviour
{
    void Start()
    {
        
    }
    void Update()
    {
        
    }
}
