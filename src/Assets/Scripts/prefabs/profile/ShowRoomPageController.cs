/*
 * Displays the bike of the parent's current user on its own page. RefreshUser redraws that bike.
 * RefreshGroup has nothing to update, since the page shows no group data. BackToProfile returns to
 * the profile page.
 */
using UnityEngine;
using drataVio.models.profiles;
using drataVio.models.types;
using scene;

/**
 * Controller for the Show Room page.
 */
namespace prefabs.profile
{
    public class ShowRoomPageController : MonoBehaviour, IProfilePage
    {
        // =========================================================================
        // PUBLIC INSTANCE VARIABLES (SET IN INSPECTOR)
        // =========================================================================
        public BikeImageController bike;

        // =========================================================================
        // PRIVATE INSTANCE FIELDS
        // =========================================================================
        public ProfilePagesController _parent;

        public void BackToProfile()
        {
            _parent.ShowProfile();
        }

        public void RefreshUser()
        {
            // This reads the parent's current user at call time, so it picks up the user set last
            // through the parent.
            bike.SetBike(_parent.user.bike);
        }

        public void RefreshGroup()
        {
            // no effect
        }
    }
}
