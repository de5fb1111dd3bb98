/*
 * Maps a profile to a value of type T with one selector per profile kind, using the same visitor
 * dispatch as ProfileRenderer. Selectors are registered by chained calls; Select runs Accept and
 * returns what the matching Visit stored. Kinds without a selector throw NotImplementedException.
 */
namespace drataVio.models.profiles
{
    public sealed class ProfileSelector<T> : IProfileView
    {
        public delegate T UserProfileSelector(IUserProfile profile);
        public delegate T NpcProfileSelector(INpcProfile profile);
        public delegate T GroupProfileSelector(IGroupProfile profile);
        public delegate T AdminProfileSelector(IAdminProfile profile);

        private static T NotImplementedSelector(IProfile profile) {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Carries the result from Visit back to Select and keeps the last value between calls, so
        /// nested Select calls on one instance overwrite it.
        /// </summary>
        private T _selected;
        private UserProfileSelector _userSelector = NotImplementedSelector;
        private NpcProfileSelector _npcSelector = NotImplementedSelector;
        private GroupProfileSelector _groupSelector = NotImplementedSelector;
        private AdminProfileSelector _adminSelector = NotImplementedSelector;

        public ProfileSelector<T> User(UserProfileSelector selector) {
            _userSelector = selector;
            return this;
        }
        public ProfileSelector<T> Npc(NpcProfileSelector selector) {
            _npcSelector = selector;
            return this;
        }
        public ProfileSelector<T> Group(GroupProfileSelector selector) {
            _groupSelector = selector;
            return this;
        }
        public ProfileSelector<T> Admin(AdminProfileSelector selector) {
            _adminSelector = selector;
            return this;
        }

        /// <summary>
        /// Relies on Accept calling back into Visit before returning; otherwise the previous
        /// result, or default(T) on first use, comes back.
        /// </summary>
        public T Select(IProfile profile) {
            profile.Accept(this);
            return _selected;
        }

        public void Visit(IUserProfile profile) {
            _selected = _userSelector(profile);
        }

        public void Visit(INpcProfile profile) {
            _selected = _npcSelector(profile);
        }

        public void Visit(IGroupProfile profile) {
            _selected = _groupSelector(profile);
        }

        public void Visit(IAdminProfile profile) {
            _selected = _adminSelector(profile);
        }
    }
}
