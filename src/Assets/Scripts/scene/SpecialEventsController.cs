/*
 * Shows or hides the xmas event UI whenever the user changes, subscribing to User.Changed in Start
 * and unsubscribing in OnDestroy.
 */
using drataVio.models;
using UnityEngine;

namespace scene
{
    public class SpecialEventsController : MonoBehaviour
    {
        public GameObject xmasContainer;
        public GameObject xmasRewardIndicator;

        void Start()
        {
            User.Changed += OnUserChanged;
        }

        void OnDestroy()
        {
            User.Changed -= OnUserChanged;
        }

        void OnUserChanged(object sender, ChangedArgs<User> args)
        {
            SetXmas(args.Now.xmasEvent);
        }

        void SetXmas(User.XmasEvent e)
        {
            xmasContainer.SetActive(e != null);
            if (e != null)
            {
                // The reward indicator turns on once stars reach the needed count, for example 5
                // of 5.
                xmasRewardIndicator.SetActive(e.stars >= e.starsNeeded);
            }
        }
    }
}
