/*
 * Keeps its GameObject visible only while the Facebook SDK reports no logged-in user. Start
 * applies this once and subscribes to the handler's login-change event, and OnDestroy
 * unsubscribes.
 */
using Facebook.Unity;
using UnityEngine;

namespace Belrino.Mahjong
{
    public class FBConnectButtonHider : MonoBehaviour 
    {
        private static FBHandler FBHandler { get { return DataFramework.Instance.FBHandler; } }

        private void Start()
        {
            gameObject.SetActive(!FB.IsLoggedIn);

            FBHandler.LoggedInChanged += OnLoginChanged;
        }

        private void OnLoginChanged(bool value, bool onInit)
        {
            // Both event arguments are ignored, and the login state is read again from the SDK.
            gameObject.SetActive(!FB.IsLoggedIn); 
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
                FBHandler.LoggedInChanged -= OnLoginChanged;
        }
    }
}
