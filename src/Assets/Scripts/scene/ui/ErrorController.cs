/*
 * Shows and hides two error panel objects, one for an unreachable network and one for an internal
 * JSON error.
 */
using drataVio;
using UnityEngine;

namespace scene {
    public class ErrorController :MonoBehaviour{
        public GameObject networkNotReachable;
        public GameObject internalJson;

        public void ShowNetworkNotReachable()
        {
            networkNotReachable.SetActive(true);
        }

        public void ShowInternalJson()
        {
            internalJson.SetActive(true);
        }

        public void HideAllErrors()
        {
            networkNotReachable.SetActive(false);
            internalJson.SetActive(false);
        }

        public bool IsShowingError()
        {
            // activeSelf reads each panel's own flag, even when a parent object is inactive.
            return networkNotReachable.activeSelf || internalJson.activeSelf;
        }
    }
}
