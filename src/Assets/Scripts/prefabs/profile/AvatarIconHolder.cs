/*
 * Builds a lookup from numeric sprite names to icon sprites and lets item views wait for it. A
 * handler subscribed before Awake is queued and runs once the lookup exists; one subscribed
 * afterwards runs immediately.
 */
using UnityEngine;
using System.Collections.Generic;

namespace prefabs.profile
{	
	public class AvatarIconHolder : MonoBehaviour
	{
		public delegate void LoadIconDelegate(AvatarIconHolder resources);
		
		private LoadIconDelegate _loadResource;
		private bool _loaded = false;
		
		public event LoadIconDelegate LoadResourceEvent
		{
			add
			{
				if (_loaded)
					value.Invoke(this);
				else
					_loadResource += value;
			}
			remove
			{
				_loadResource -= value;
			}
		}
		
		public Sprite[] avatarIcons;
		
		public Dictionary<int, Sprite> avatarIconsNamed;
		
		private void Awake()
		{
			TranslateSprites(avatarIcons, out avatarIconsNamed);
			_loaded = true;
			if (_loadResource != null)
			{
				_loadResource(this);
				// Removing every queued handler after the call makes each one run only once.
				foreach (LoadIconDelegate d in _loadResource.GetInvocationList())
					_loadResource -= d;
			}
		}

		static void TranslateSprites(Sprite[] origin, out Dictionary<int, Sprite> target)
		{
			target = new Dictionary<int, Sprite>(origin.Length);
			foreach (var sprite in origin)
				target.Add(int.Parse(sprite.name), sprite);
		}
	}
}
