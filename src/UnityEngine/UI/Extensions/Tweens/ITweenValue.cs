/*
 * An internal contract for a tweened value: applied per percentage, with duration, time-scale
 * choice and target check.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions.Tweens
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }

        float duration { get; }

        bool ValidTarget();

        void Finished();
    }
}
