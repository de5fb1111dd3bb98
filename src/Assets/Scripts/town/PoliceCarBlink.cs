/*
 * Alternates a red and a blue light every half second; each toggle flips both, so exactly one is
 * lit at a time.
 */
using UnityEngine;

namespace drataVio.town
{
    public class PoliceCarBlink : MonoBehaviour
    {
        public Light redLight;
        public Light blueLight;

        private void Start()
        {
            redLight.enabled = false;
            blueLight.enabled = true;
            InvokeRepeating("BlinkingRed", 0, 0.5f);
        }

        private void BlinkingRed()
        {
            redLight.enabled = !redLight.enabled;
            blueLight.enabled = !blueLight.enabled;
        }
    }
}
