/*
 * Keeps an avatar logo in sync with the user model: while enabled, each user change redraws the
 * logo from the current user.
 */
using UnityEngine;
using UnityEngine.UI;

using scene;
using scene.ui;
using drataVio.models;
using drataVio.core;
using drataVio.core.actions;

namespace prefabs
{
	public class AvatarController : MonoBehaviour
	{
		public Logo logo;

		private void OnEnable()
		{
			User.Changed += OnUserChanged;
		}

		private void OnDisable()
		{
			User.Changed -= OnUserChanged;
		}

		private void OnUserChanged(object sender, ChangedArgs<User> e)
		{
			logo.SetData(Models.user, true);
		}
	}
}
