/*
 * Shakes its object by jumping localPosition to random offsets within plus or minus shakeRange for
 * 0.2 s after StartShake, then snaps it back to the origin.
 */
using UnityEngine;

namespace Scenes.Battle
{
    public class ShakeUnit : Core.BaseScript
    {
        const float SHAKE_START_TIME = 0.2f;
        const float SHAKE_INVERVAL = 0.04f;
        const int SHAKE_START_COUNT = 5;
        public float shakeRange = 0.25f;

        float _shakedTime;
        int _shakedCount;

        public void StartShake()
        {
            _shakedTime = SHAKE_START_TIME;
            _shakedCount = SHAKE_START_COUNT;
        }

        protected override void Update()
        {
            if (_shakedTime <= 0.0f)
            {
                _shakedTime = 0.0f;
                transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                return;
            }
            else if (_shakedCount * SHAKE_INVERVAL >= _shakedTime)
            {
                var posX = Random.Range(-shakeRange, shakeRange);
                var posY = Random.Range(-shakeRange, shakeRange);

                transform.localPosition = new Vector3(posX, posY, 0.0f);

                _shakedCount--;
            }

            _shakedTime -= Time.deltaTime;

        }
    }
}
