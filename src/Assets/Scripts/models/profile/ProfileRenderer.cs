/*
 * Runs a caller-supplied action for each profile kind through visitor dispatch. Callers chain
 * User, Npc, Group and Admin to register handlers, then call Render, where the profile's Accept
 * picks the matching Visit overload. A kind left without a handler throws NotImplementedException
 * when rendered.
 */
namespace drataVio.models.profiles
{
    public sealed class ProfileRenderer : IProfileView
    {
        public delegate void UserProfileRenderer(IUserProfile profile);
        public delegate void NpcProfileRenderer(INpcProfile profile);
        public delegate void GroupProfileRenderer(IGroupProfile profile);
        public delegate void AdminProfileRenderer(IAdminProfile profile);

        /// <summary>
        /// Default for every handler; method group conversion lets this IProfile method fill each
        /// narrower delegate type.
        /// </summary>
        private static void NotImplementedRenderer(IProfile profile) {
            throw new System.NotImplementedException();
        }

        private UserProfileRenderer _userRenderer = NotImplementedRenderer;
        private NpcProfileRenderer _npcRenderer = NotImplementedRenderer;
        private GroupProfileRenderer _groupRenderer = NotImplementedRenderer;
        private AdminProfileRenderer _adminRenderer = NotImplementedRenderer;

        /// <summary>
        /// Each registration replaces the previous handler and returns this so calls can be
        /// chained.
        /// </summary>
        public ProfileRenderer User(UserProfileRenderer renderer) {
            _userRenderer = renderer;
            return this;
        }
        public ProfileRenderer Npc(NpcProfileRenderer renderer) {
            _npcRenderer = renderer;
            return this;
        }
        public ProfileRenderer Group(GroupProfileRenderer renderer) {
            _groupRenderer = renderer;
            return this;
        }
        public ProfileRenderer Admin(AdminProfileRenderer renderer) {
            _adminRenderer = renderer;
            return this;
        }

        /// <summary>
        /// The handler is chosen by the profile's runtime type through Accept, not by the declared
        /// IProfile type.
        /// </summary>
        public void Render(IProfile profile) {
            profile.Accept(this);
        }

        public void Visit(IUserProfile profile) {
            _userRenderer(profile);
        }

        public void Visit(INpcProfile profile) {
            _npcRenderer(profile);
        }

        public void Visit(IGroupProfile profile) {
            _groupRenderer(profile);
        }

        public void Visit(IAdminProfile profile) {
            _adminRenderer(profile);
        }
    }
}
