/*
 * Serializable settings holding a double-tap time and the still-pointer timeout InputService waits
 * before raising its resting event.
 */
using System;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    [Serializable]
    public class InputServiceSettings
    {
        [SerializeField] private float m_DoubleTapTimeInSeconds;
        [SerializeField] private float m_AtRestTimeoutInSeconds;

        public float DoubleTapTimeInSeconds
        {
            get { return m_DoubleTapTimeInSeconds; }
        }

        public float AtRestTimeoutInSeconds
        {
            get { return m_AtRestTimeoutInSeconds; }
        }
    }
}
