/*
 * Souvenir button holding a popup manager accessor and a trigger handler with an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    [RequireComponent(typeof(Button))]
    public class InterfaceSouvenirButton : MonoBehaviour
    {
        private static PopupManager PopupManager
        {
            get { return PopupManager.Instance; }
        }

        public void OnMessageButtonTriggered()
        {

        }
    }
}
