/*
 * Polls reachability every frame and reports changes through a static event shared by all
 * instances. Awake records the starting state, so a connection already present or absent at
 * startup raises nothing; Update raises the event only when the value differs from the last one
 * seen.
 */
using System;
using UnityEngine;

namespace BranoRio
{
    /// <summary>
    /// Watches the connection each frame and raises InternetAvailabilityChanged when it comes or
    /// goes.
    /// </summary>
    public class InternetChecker : MonoBehaviour
    {
        public static event Action<bool> InternetAvailabilityChanged;

        public static bool InternetAvailable
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        private bool _lastState;

        private void Awake()
        {
            _lastState = InternetAvailable;
        }

        private void Update()
        {
            if (_lastState != InternetAvailable)
            {
                _lastState = InternetAvailable;
                InternetAvailabilityChanged?.Invoke(_lastState);
            }
        }
    }
}
