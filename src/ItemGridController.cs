/*
 * Sets a placed grid piece's scale and Euler rotation; id is stored alongside.
 */
using UnityEngine;

public class ItemGridController : MonoBehaviour
{
    public string id;

    public void Init(Vector3 scl, Vector3 eulers)
    {
        transform.localScale = scl;
        transform.rotation = Quaternion.Euler(eulers);
    }
}
