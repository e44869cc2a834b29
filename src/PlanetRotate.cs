/*
 * Spins the object about its own Y axis at speed degrees per scaled second.
 */
using UnityEngine;

public class PlanetRotate : MonoBehaviour
{
    public int speed = 1;
    
    void Update()
    {
        transform.Rotate(Vector3.up * Time.deltaTime * speed);
    }
}
