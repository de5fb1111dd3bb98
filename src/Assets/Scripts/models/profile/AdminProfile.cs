/*
 * Profile for administrator posts: localized name, fixed image, and setters that ignore
 * assignments.
 */
namespace drataVio.models.profiles
{
    public class AdminProfile : IAdminProfile
    {
        public void Accept(IProfileView view) { view.Visit(this); }
        public string name { get { return Models.i18n.Get("admin"); } set { } }
        public string image { get { return "1.1.1"; } set { } }
    }
}
