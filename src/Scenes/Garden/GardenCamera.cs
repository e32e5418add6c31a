/*
 * Controls the garden's orthographic camera. It keeps the zoom factor vScale, its allowed range,
 * and a UI scrollbar in step with one another. Zoom comes from a two-finger pinch checked every
 * frame in Update, or from the scrollbar. Panning through MoveCamera is scaled and clamped by the
 * current zoom.
 */
using UnityEngine;

namespace Scenes.Garden
{
    public class GardenCamera : MonoBehaviour
    {
        /// <summary>
        /// The distance between the two fingers, recorded when the second finger touches down.
        /// Pinch deltas are measured from it.
        /// </summary>
        float backDist;

        [SerializeField] Camera targetCamera;
        [SerializeField] UnityEngine.UI.Scrollbar scrollBar;

        /// <summary>
        /// Zoom divides this size, so a larger scale means a closer view. At the default 1.13 the
        /// size is about 5.31.
        /// </summary>
        const float orgOrthoSize = 6f;

        float vScale    = 1.13f;
        float vScaleMin = 1.0f;
        float vScaleMax = 1.5f;

        const float vMin     = -5f;
        const float vMax     = 5f;

        public Camera target { get { return targetCamera; } }

        void Start()
        {
            SetScale(vScale);
            SetScaleToScrollbar(vScale);

            targetCamera.transform.localPosition = new Vector3(0, 0.25f, 0);
        }


        void Update()
        {
            ScaleGardenSize();
        }

        /// <summary>
        /// Clamps init into the new range, then pushes it to the camera and the scrollbar. For
        /// example, min 1, max 2 and init 3 gives 2.
        /// </summary>
        public void SetScaleRange(float min, float max, float init)
        {
            vScaleMin   = min;
            vScaleMax   = max;

            vScale      = init;

            if(vScale < min) vScale = min;
            else if(vScale > max) vScale = max;

            SetScale(vScale);
            SetScaleToScrollbar(vScale);
        }

        public void SetScale(float s)
        {
            var orthoSize = (orgOrthoSize / s);
            targetCamera.orthographicSize = orthoSize;

            vScale = s;
        }

        /// <summary>
        /// Maps the scale to 0..1 across the range. With min 1 and max 1.5, a scale of 1.13 gives
        /// 0.26.
        /// </summary>
        void SetScaleToScrollbar(float s)
        {
            var n = (s - vScaleMin) / (vScaleMax - vScaleMin);
            scrollBar.value = n;
        }

        /// <summary>
        /// The inverse of SetScaleToScrollbar. A bar value of 0.5 with the range 1..1.5 gives a
        /// scale of 1.25.
        /// </summary>
        public void SetScaleFromScrollBar(float barScale)
        {
            float n = barScale * (vScaleMax - vScaleMin) + vScaleMin;
            SetScale(n);
        }

        void ScaleGardenSize()
        {
            if (Input.touchCount >= 2)
            {
                var touch1 = Input.GetTouch(0);
                var touch2 = Input.GetTouch(1);

                //2本指タッチになった
                if (touch2.phase == TouchPhase.Began)
                {
                    backDist = Vector2.Distance(touch1.position, touch2.position);
                    return;
                }

                if (touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
                {
                    var nowDist = Vector2.Distance(touch1.position, touch2.position);

                    // The spread is divided by dpi × 40 so the zoom rate does not depend on screen
                    // density. At 160 dpi, a 320-pixel spread adds 0.05.
                    vScale += (nowDist - backDist) / (Screen.dpi * 40);

                    if(vScale > vScaleMax)      vScale = vScaleMax;
                    else if(vScale < vScaleMin) vScale = vScaleMin;

                    if(vScale != 0f){
                        SetScale(vScale);
                        SetScaleToScrollbar(vScale);
                        return;
                    }
                }

                return;
            }
        }

        /// <summary>
        /// Panning is skipped while two fingers are down, so a pinch does not also drag the view.
        /// With vScale 1.13, difScale is 2.13: a 100-pixel drag moves about 0.47 units, and the
        /// limits are ±10.65.
        /// </summary>
        public void MoveCamera(Vector2 delta)
        {
            if(2 <= Input.touchCount) return;

            var difScale = vScale + 1f;

            var pos = targetCamera.transform.localPosition;
            pos.x -= (delta.x / 100f) / difScale;
            pos.y -= (delta.y / 100f) / difScale;

            var min = vMin * difScale;
            var max = vMax * difScale;

            if(pos.x < min) pos.x = min;
            if(pos.x > max) pos.x = max;
            if(pos.y < min) pos.y = min;
            if(pos.y > max) pos.y = max;

            targetCamera.transform.localPosition = pos;
        }

    }
}
