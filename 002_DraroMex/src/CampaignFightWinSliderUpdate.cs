/*
 * Animates a Slider forward to a target fraction over 0.8 seconds. It wraps from full to empty
 * when the target is lower and makes one full lap when the target is equal. init sets the distance
 * and speed, and Update advances the value each frame and clamps the final step.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignFightWinSliderUpdate : MonoBehaviour {
    private Slider m_sliderExp;
    private float m_targetPrecent;
    private float m_speed;
    private float m_diffPercent;

    public void init(float precent) {
        m_sliderExp = GetComponent<Slider>();
        m_targetPrecent = precent;
        var currentPercent = m_sliderExp.value;
        if (m_targetPrecent > currentPercent) {
            m_diffPercent = m_targetPrecent - currentPercent;
        } else if (m_targetPrecent < currentPercent) {
            // Example: going from 0.6 to 0.14 travels 0.4 up to full plus 0.14, so 0.54 in total.
            m_diffPercent = m_targetPrecent + 1f - currentPercent;
        } else {
            m_diffPercent = 1f;
        }
        m_speed = m_diffPercent / 0.8f;
    }

    private void Update() {
        if (m_diffPercent > 0f) {
            float deltaPrecent = m_speed * Time.deltaTime;
            m_diffPercent -= deltaPrecent;
            if (m_diffPercent < 0f) {
                deltaPrecent += m_diffPercent;
                m_diffPercent = 0f;
            }
            float value = m_sliderExp.value;
            value += deltaPrecent;
            if (value > 1f) {
                value--;
            }
            m_sliderExp.value = value;
        }
    }
}
