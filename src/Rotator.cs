/*
 * Rotates the object about z by -10 degrees per second, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Rotator : MonoBehaviour
{
    private void Update()
    {
        transform.Rotate(new Vector3(0, 0, 1), Time.deltaTime*-10f);
    }
}
