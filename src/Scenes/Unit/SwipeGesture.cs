/*
 * Turns a press and release of mouse button 0 into left or right swipe events. Update records
 * where the press began, and on release measures the move and sends it through one of two subjects
 * that hold their observers. Callers subscribe to OnSwipeLeft or OnSwipeRight and dispose the
 * returned handle to stop listening.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scenes.Unit
{
    /// <summary>
    /// Reports a horizontal swipe anywhere on the screen: a press and release that moved more
    /// sideways than up or down, by at least minDistance pixels. The value sent is the move.
    /// </summary>
    public class SwipeGesture : MonoBehaviour
    {
        /// <summary>
        /// Keeps its observers and sends each value to all of them.
        /// </summary>
        public class Subject<T> : IObservable<T>
        {
            private List<IObserver<T>> observers = new List<IObserver<T>>();

            public IDisposable Subscribe(IObserver<T> observer)
            {
                observers.Add(observer);
                return new Subscription(() => observers.Remove(observer));
            }

            public void OnNext(T value)
            {
                // Iterates over a copy, so an observer may unsubscribe inside OnNext without
                // breaking the loop.
                foreach (var observer in observers.ToArray())
                {
                    observer.OnNext(value);
                }
            }

            private class Subscription : IDisposable
            {
                private Action dispose;

                public Subscription(Action dispose)
                {
                    this.dispose = dispose;
                }

                public void Dispose()
                {
                    // The action is cleared after its first run, so disposing twice removes the
                    // observer only once.
                    if (dispose != null)
                    {
                        dispose();
                        dispose = null;
                    }
                }
            }
        }

        [SerializeField]
        private float minDistance = 50f;

        private Subject<Vector2> onSwipeLeft = new Subject<Vector2>();
        private Subject<Vector2> onSwipeRight = new Subject<Vector2>();

        private Vector3 pressPosition;
        private bool pressing;

        public IObservable<Vector2> OnSwipeLeft
        {
            get { return onSwipeLeft; }
        }

        public IObservable<Vector2> OnSwipeRight
        {
            get { return onSwipeRight; }
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                pressPosition = Input.mousePosition;
                pressing = true;
            }
            // A release is ignored unless this component saw the press; a press and release in the
            // same frame still count.
            if (!pressing || !Input.GetMouseButtonUp(0))
            {
                return;
            }
            pressing = false;
            var move = Input.mousePosition - pressPosition;
            // With minDistance 50, a move of (80, 30) is a right swipe; (40, 10) is too short and
            // (60, 70) is more vertical. Equal sideways and vertical moves are rejected too.
            if (Math.Abs(move.x) < minDistance || Math.Abs(move.x) <= Math.Abs(move.y))
            {
                return;
            }
            // A move of exactly zero cannot reach here, so only negative x goes left.
            if (move.x < 0)
            {
                onSwipeLeft.OnNext(new Vector2(move.x, move.y));
            }
            else
            {
                onSwipeRight.OnNext(new Vector2(move.x, move.y));
            }
        }
    }
}
