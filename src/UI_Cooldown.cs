/*
 * Drives a two-image cooldown bar. Start finds the empty and fill images by child index and shows
 * the fill full in the chosen color; UpdateFill then shows the share of the cooldown that has
 * passed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CosmeticBuffs
{
    public class UI_Cooldown : MonoBehaviour
    {
        public Image fill;
        public Image empty;
        public Color color;

        public void Start()
        {
            fill = transform.GetChild(1).gameObject.GetComponent<Image>();
            empty = transform.GetChild(0).gameObject.GetComponent<Image>();
            empty.enabled = fill.enabled = true;
            fill.fillAmount = 1;
            fill.color = color;
        }

        public void UpdateFill(float cd, float cdMax)
        {
            // fillAmount is 1 minus cd over cdMax, e.g. cd 75 of 300 gives 0.75, and cd equal to
            // cdMax gives 0.
            float status = cd / cdMax;

            status -= 1;

            status = Mathf.Abs(status);

            fill.fillAmount = status;
        }
    }
}
