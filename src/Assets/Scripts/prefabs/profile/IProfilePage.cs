/*
 * Profile pages expose one refresh for user data and one for group data.
 */
namespace prefabs.profile
{
    public interface IProfilePage
    {
        void RefreshUser();
        void RefreshGroup();
    }
}
