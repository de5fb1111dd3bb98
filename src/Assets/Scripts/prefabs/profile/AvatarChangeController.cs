/*
 * Lets the player step through every base avatar and preview or apply it together with clothing
 * that fits its sex. SetData must run first. It finds the current avatar's position in the list
 * and splits the active non-avatar items into a map for the current sex and a map of counterparts
 * for the other sex. AvatarChangeLeft and AvatarChangeRight wrap the index around and send the
 * page's preview image the chosen avatar plus the matching map. OnAvatarChangeClicked hands that
 * same map to the page controller.
 */
using drataVio.models;
using static drataVio.models.Constants;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace prefabs.profile
{
	public class AvatarChangeController : MonoBehaviour
	{	
		public AvatarPageController controller;
		
		private List<AvatarItem> _allAvatars;
		private int _currentIndex = 0;
		
		private Dictionary<string, AvatarItem> _maleItems;
		private Dictionary<string, AvatarItem> _femaleItems;
		
		private void Awake()
		{
			// Sorting by sex first keeps all avatars of one sex together, so stepping through the
			// list passes every avatar of one sex before reaching the other.
			_allAvatars = Models.con.avatarItems.Values.Where(v => v.slot == "avatar").OrderBy(v => v.sex).ThenBy(v => v.slotID).ToList();
		}
		
		public void SetData(Dictionary<string, AvatarItem> actives)
		{
			var currentAvatar = actives["avatar"];
			
			// If SetData is called before Awake has run, the list is built here instead.
			if (_allAvatars == null)
				Awake();
			
			// If the current avatar is not in the list, _currentIndex keeps its previous value.
			for (var i = 0; i < _allAvatars.Count; ++i)
			{
				if (_allAvatars[i].id == currentAvatar.id)
				{
					_currentIndex = i;
					break;
				}
			}
			
			var currentItems = actives
				.Where(e => e.Value.slot != "avatar")
				.ToDictionary(
					e => e.Key,
					e => e.Value);
			// Holds counterparts for the other sex: for each current item, one item in the same
			// slot with a different sex.
			var missingItems = new Dictionary<string, AvatarItem>();
			
			foreach (var item in currentItems.Values)
			{
				var candidate = FindAnyCandidate(item);
				if (candidate == null)
					continue;
					
				missingItems.Add(candidate.slot, candidate);
			}
			
			if (currentAvatar.sex == "male")
			{
				_maleItems = currentItems;
				_femaleItems = missingItems;
			}
			else
			{
				_femaleItems = currentItems;
				_maleItems = missingItems;
			}
			
		}
		/// <summary>
		/// Scans the whole catalogue for items in the same slot with a different sex. An equal
		/// slotID returns at once; otherwise it returns the first such item seen, or null if none
		/// exists. Example: male hair with slotID 3 maps to female hair with slotID 3 when there is
		/// one.
		/// </summary>
		private AvatarItem FindAnyCandidate(AvatarItem item)
		{
			var missingCandidates = new List<AvatarItem>();

			foreach (var cItem in Models.con.avatarItems.Values)
			{
				if (cItem.sex == item.sex ||
					cItem.slot != item.slot)
					continue;

				if (cItem.slotID == item.slotID)
					return cItem;

				missingCandidates.Add(cItem);
			}

			return missingCandidates.FirstOrDefault();
		}
		
		public void AvatarChangeLeft()
		{
			--_currentIndex;
			if (_currentIndex < 0)
				_currentIndex = _allAvatars.Count - 1;
			UpdateAvatarPreview();
		}

		public void AvatarChangeRight()
		{
			++_currentIndex;
			if (_currentIndex >= _allAvatars.Count)
				_currentIndex = 0;
			UpdateAvatarPreview();
		}
		
		private void UpdateAvatarPreview()
		{
			var newAvatar = _allAvatars[_currentIndex];
			// Copying leaves the stored per-sex map unchanged when the avatar entry is added.
			var items = new Dictionary<string, AvatarItem>(newAvatar.sex == "male" ? _maleItems : _femaleItems);
			items.Add("avatar", newAvatar);
			
			controller.previewImage.SetData(items);
		}

		public void OnAvatarChangeClicked()
		{
			var newAvatar = _allAvatars[_currentIndex];
			var items = new Dictionary<string, AvatarItem>(newAvatar.sex == "male" ? _maleItems : _femaleItems);
			items.Add("avatar", newAvatar);
			
			controller.ChangeAvatar(items);
		}
	}
}
