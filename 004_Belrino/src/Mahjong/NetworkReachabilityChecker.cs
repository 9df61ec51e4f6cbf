/*
 * Polls Unity's internet reachability every ten seconds in a coroutine started in Start. It
 * reports only transitions into or out of NotReachable, plus the first reading. Each report sends
 * an analytics network event and raises NetworkReachabilityChanged.
 */
namespace Belrino.Mahjong
{
    using System.Collections;

    using AnalyticsDataDispatching;

    using UnityEngine;

    public class NetworkReachabilityChecker : MonoBehaviour
    {
        private const int SecondsBetweenChecks = 10;
        
        public event NetworkReachabilityChangedEventHandler NetworkReachabilityChanged;
        
        private NetworkReachability lastState;
        private bool initialized;

        public NetworkReachability LastState { get { return lastState; } }
        
        public delegate void NetworkReachabilityChangedEventHandler(object sender, NetworkReachabilityChangedEventArgs e);

        /// <summary>
        /// StopAllCoroutines stops every coroutine on this behaviour, so only one polling loop
        /// runs; restarting checks at once and resets the ten-second cycle.
        /// </summary>
        public void ForceCheck()
        {
            StopAllCoroutines();
            StartCoroutine(CheckReachability());
        }

        private void Start()
        {
            StartCoroutine(CheckReachability());
        }

        private IEnumerator CheckReachability()
        {
            while (true)
            {
                var state = Application.internetReachability;

                // A change between two reachable kinds, such as carrier data to local network,
                // neither fires nor updates lastState, so LastState can still hold the earlier
                // reachable kind.
                if (!initialized
                    || (state == NetworkReachability.NotReachable && lastState != NetworkReachability.NotReachable)
                    || (state != NetworkReachability.NotReachable && lastState == NetworkReachability.NotReachable))
                {
                    lastState = state;
                    initialized = true;

                    DataFramework.Instance.AnalyticsDataDispatcher.FireNetworkChanged(new AnalyticsNetworkData { NetworkStatus = state.ToString() }, AnalyticsFireMode.Instant);

                    if (NetworkReachabilityChanged != null)
                    {
                        NetworkReachabilityChanged.Invoke(this, new NetworkReachabilityChangedEventArgs(state));
                    }
                }

                // WaitForSeconds counts scaled time, so the interval stretches with
                // Time.timeScale.
                yield return new WaitForSeconds(SecondsBetweenChecks);
            }
        }
    }
}
