/*
 * Removes its own game object whenever OnAnimEnd is invoked.
 */
using UnityEngine;

public class FloatText : MonoBehaviour
{
    public FloatText ()
    {
    }

    void OnAnimEnd ()
    {
        Destroy (this.gameObject);
    }
}
