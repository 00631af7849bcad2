/*
 * Passes Unity's per-frame Update on to the assigned ActivityGetSupplies, and does nothing while
 * none is assigned.
 */
using UnityEngine;

public class GetSupplyUpdater : MonoBehaviour
{
    public ActivityGetSupplies ActivityGetSupply { get; set;}

    void Update()
    {
        if (ActivityGetSupply != null)
        {
            ActivityGetSupply.Update();
        }
    }
}
