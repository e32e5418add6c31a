/*
 * Plays the system SE while a ScrollRect moves, throttled by elapsed time and by distance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Cri
{
    [RequireComponent(typeof(ScrollRect))]
    public class CriScrollHandler : CriUiHandler<ScrollRect>
    {
        [SerializeField]
        float _moveX = 0.0f;

        [SerializeField] float _repeat = 0.05f;

        [SerializeField]
        float _moveY = 0.01f;

        float _lastPlayed = 0;
        Vector2 _lastVec = Vector2.zero;

        protected override void AddEvent()
        {
            _ui.onValueChanged.AddListener(Test);
        }

        /// <summary>
        /// The first change plays at once. A later change plays only if more than _repeat seconds
        /// have passed and the normalized position has moved at least _moveX and _moveY since the
        /// last sound. Example: with the defaults, a vertical move of 0.005 stays silent until it
        /// reaches 0.01.
        /// </summary>
        void Test(Vector2 vec)
        {
            if (_lastPlayed == 0 || _lastVec == Vector2.zero)
            {
                _lastPlayed = Time.realtimeSinceStartup;
                _lastVec = vec;
                PlaySe();
                return;
            }
            
            var repeat = Time.realtimeSinceStartup - _lastPlayed;
            var dy = Mathf.Abs(_lastVec.y - vec.y);
            var dx = Mathf.Abs(_lastVec.x - vec.x);
            
            if (repeat > _repeat && dx >= _moveX && dy >= _moveY)
            {
                _lastPlayed = Time.realtimeSinceStartup;
                _lastVec = vec;
                PlaySe();
            }
        }
    }
}
