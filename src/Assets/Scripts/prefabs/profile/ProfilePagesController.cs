/*
 * Switches between profile sub-pages inside one full-screen window and keeps the shown user
 * current. Each Show method hides all pages, activates one, records it as the active page, then
 * resolves the user. An explicit user replaces the current one; otherwise the current user is
 * kept, or the own user is used if none is set. The own user refreshes through User and Group
 * change events, while another user is refreshed once when selected.
 */
namespace prefabs.profile {
	using transitions;
    using drataVio.core;
    using drataVio.models;
    using drataVio.models.profiles;

    public class ProfilePagesController : FullscreenWindow {
		public ProfilePageController profile;
		public MedalsPageController medals;
		public AchievementsPageController achievements;
		public AvatarPageController avatar;
		public ShowRoomPageController showRoom;
		public BikeBuilderPageController bikeBuilder;

        /// <summary>
        /// The page that receives refresh calls; it stays null until a Show method runs.
        /// </summary>
        private IProfilePage _activePage;

		public IUserProfileable user;

		void OnDisable() { // Called, when object hided or application is in background
			if (user.IsMyUser()) {
				ChangeEventSource<User>.Changed -= OnUserChanged;
				ChangeEventSource<Group>.Changed -= OnGroupChanged;
			}

			user = null;
		}
		
		public void SetUser(IUserProfileable user) {
			// The old subscription is removed first, so switching users never leaves handlers
			// attached twice or attached for another user.
			if (this.user != null && this.user.IsMyUser()) {
				ChangeEventSource<User>.Changed -= OnUserChanged;
				ChangeEventSource<Group>.Changed -= OnGroupChanged;
			}

			this.user = user;

			// The own user gets no refresh here; updates arrive from the change events.
			if (user.IsMyUser()) {
				ChangeEventSource<User>.Changed += OnUserChanged;
				ChangeEventSource<Group>.Changed += OnGroupChanged;
			}
			else {
				RefreshUser();
				RefreshGroup();
			}
		}
		
		/// <summary>
		/// Wenn ein User angegeben wird, dann diesen auch setzen.
		/// Sonst muss Models.user gesetzt werden.
		/// </summary>
		/// <param name="user">Optional.</param>
		private void MaybeSetUser(IUserProfileable user = null) {
			if (user != null) {
				SetUser(user);
			}
			else if (this.user == null) {
				SetUser(Models.user);
			}
			else {
				RefreshUser();
				RefreshGroup();
			}
		}
		
		public void OnUserChanged(object sender, ChangedArgs<User> args) {
			// Keeps the new user object from the event so that later refreshes use it.
			user = args.Now;
			RefreshUser();
		}
		
		public void OnGroupChanged(object sender, ChangedArgs<Group> args) {
			RefreshGroup();
		}
		
		private void RefreshUser() {
			if (_activePage != null)
				_activePage.RefreshUser();
		}
		
		private void RefreshGroup() {
			if (_activePage != null)
				_activePage.RefreshGroup();
		}
		
		private void HideAll() {
			profile.SetActive(false);
			medals.SetActive(false);
			achievements.SetActive(false);
			avatar.SetActive(false);
			showRoom.SetActive(false);
			bikeBuilder.SetActive(false);
		}

		public ProfilePageController ShowProfile(IUserProfileable user = null) {
			// Hiding the pages and setting _activePage before MaybeSetUser makes the refresh reach
			// the page just shown.
			HideAll();

			_activePage = profile;
			profile.SetActive(true);
			
			MaybeSetUser(user);
			
			return profile;
		}

		public MedalsPageController ShowMedals(IUserProfileable user = null) {
			HideAll();

			_activePage = medals;
			medals.SetActive(true);

			MaybeSetUser(user);
			
			return medals;
		}

		public AchievementsPageController ShowAchievements(IUserProfileable user = null) {
			HideAll();

			_activePage = achievements;
			achievements.SetActive(true);

			MaybeSetUser(user);
			
			return achievements;
		}

		public AvatarPageController ShowAvatar(IUserProfileable user = null) {
			HideAll();

			_activePage = avatar;
			avatar.SetActive(true);

			MaybeSetUser(user);
			
			return avatar;
		}

		public ShowRoomPageController ShowShowRoom(IUserProfileable user = null) {
			HideAll();

			_activePage = showRoom;
			showRoom.SetActive(true);

			MaybeSetUser(user);
			
			return showRoom;
		}

		public BikeBuilderPageController ShowBikeBuilder(IUserProfileable user = null) {
			HideAll();

			_activePage = bikeBuilder;
			bikeBuilder.SetActive(true);

			MaybeSetUser(user);
			
			return bikeBuilder;
		}

		public void Close() {
			HideAll();
			FullscreenWindow.Hide();
		}
	}
}
