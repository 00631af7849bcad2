/*
 * Drives both of TopInfoBar's countdowns every frame, each only while its flag is on and InfoBar
 * is set. TopInfoBar.Create sets all three.
 */
using UnityEngine;

public class TopInfoBarUpdater : MonoBehaviour
{
    public bool EnableUpdateThew { get; set; }
    public bool EnableUpdateEnergy { get; set; }
    public TopInfoBar InfoBar { get; set; }

    // Update is called once per frame
    void Update()
    {
        if (EnableUpdateThew && InfoBar != null)
        {
            InfoBar.UpdateTimeThew();
        }
        if (EnableUpdateEnergy && InfoBar != null)
        {
            InfoBar.UpdateTimeEnergy();
        }
    }
}
