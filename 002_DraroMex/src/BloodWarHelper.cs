/*
 * Maps a PlayerBloodWarState to the blood war scene the player should see, checking in priority
 * order: first upgrade, reward, upgrade, difficulty choice, then the home page.
 */
using UnityEngine;
using Britero;

public class BloodWarHelper
{
    public static string GetBloodWarSceneName(PlayerBloodWarState playerBloodWarState)
    {
        // The first-upgrade scene needs both flags. With only BloodWarStartFlag set, a pending
        // reward or upgrade still wins before the difficulty choice.
        if (playerBloodWarState.FirstUpgradeFlag == 1
            && playerBloodWarState.BloodWarStartFlag == 1)
        {
            return "BloodWarFirstAttributeUpgradeScene";
        }
        else
        {
            if (playerBloodWarState.RewardFlag == 1)
            {
                return "BloodWarGetAwardScene";
            }
            else
            {
                if (playerBloodWarState.UpgradeFlag == 1)
                {
                    return "BloodWarAttributeUpgradeScene";
                }
                else
                {
                    if (playerBloodWarState.BloodWarStartFlag == 1)
                    {
                        return "BloodWarChooseDifficultyScene";
                    }
                    else
                    {
                        return "BloodWarHomePageScene";
                    }
                }
            }
        }
    }
}
