using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.models;
using drataVio.models.profiles;
using scene;
using scene.ui;

/**
 *  Controller for the Medals.prefab. Displays the list of medals.
 */
namespace prefabs.profile
{
    public class MedalsPageController : MonoBehaviour, IProfilePage
    {
        /// <summary>
        /// Medals get IDs 0 to 28, one for each value below this count.
        /// </summary>
        private const int NUM_MEDALS = 29;

        // =========================================================================
        // PUBLIC INSTANCE VARIABLES (SET IN INSPECTOR)
        // =========================================================================
        public GameObject medalsContainer;
        public Medal medalPrefab;

        // =========================================================================
        // PRIVATE INSTANCE FIELDS
        // =========================================================================
        public ProfilePagesController _parent;
        private List<Medal> _medals;

        /// <summary>
        /// Instances are built once here and reused by every later refresh.
        /// </summary>
        void Awake()
        {
            // initialize list of medals instances (reuse instances afterwards)
            _medals = new List<Medal>();
            for (int i = 0; i < NUM_MEDALS; i++)
            {
                var medalInstance = medalsContainer.AddInstance<Medal>(this.medalPrefab);
                medalInstance.SetData(i);
                _medals.Add(medalInstance);
            }

            // _parent must already be assigned when Awake runs, because RefreshMedals reads its
            // user.
            RefreshMedals();
        }

        public void RefreshUser()
        {
            RefreshMedals();
        }

        public void RefreshGroup()
        {
            // no effect necessary
        }

        /** Enable medals based on achieved progress */
        private void RefreshMedals()
        {
            foreach (var medal in _medals)
            {
                // Medal N unlocks once iteration reaches N+1; iteration 3 unlocks IDs 0 to 2, and
                // iteration 0 or below unlocks none.
                medal.Unlocked(medal.medalID <= _parent.user.iteration - 1);
            }
        }

        /** go back to the user profile */
        public void BackToProfile()
        {
            _parent.ShowProfile();
        }
    }
}
