/*
 * Shows one party of a battle: role icon, name, logo, rank, the start, losses and current
 * counters, and a row of booster icons. The parts that depend on the profile are filled by double
 * dispatch: UpdateView calls _profile.Accept(this), which calls back the matching Visit overload.
 * The SetData overload that takes units subscribes to each unit model's AmountChanged event, so
 * the losses and current counters update live as units lose men. The booster lists are static and
 * are built in OnEnable, which has to run before that SetData overload reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

using drataVio.models;
using drataVio.models.profiles;
using static drataVio.models.Constants;

using prefabs;

namespace battle
{
	public class BattlePartyOverlayController : MonoBehaviour, IProfileView
	{
		public Sprite attackerIcon;
		public Sprite defenderIcon;
		public Image roleIcon;
		public GameObject userContainer;
		public Transform boosterContainer;
		public Logo logo;
		public Text username;
		public Image rankIcon;
		public Text rankName;
		public Text start;
		public Text losses;
		public Text current;
		
		private IProfile _profile;
		private int _start;
		private int _losses;
		private int _current;
		/// <summary>
		/// A per-instance flag, so each new instance rebuilds the shared static lists on its first
		/// OnEnable.
		/// </summary>
		private bool _initialized;
		
		private static Color32 activeColor;
		private static Color32 inactiveColor;
		private static List<BoosterItem> attackBoosters;
		private static List<BoosterItem> defenseBoosters;
		
		
		private void OnEnable()
		{
		    if(_initialized) return;
			
			activeColor = new Color32(255, 255, 255, 255);
			// Alpha 96 of 255 dims the boosters that the party did not use.
			inactiveColor = new Color32(255, 255, 255, 96);
			
			// The order of these lists decides which child of boosterContainer shows which
			// booster.
			attackBoosters = new List<BoosterItem>() { 
				Models.con.boosterItems ["powerOffensive"],
				Models.con.boosterItems ["healthOffensive"],
				Models.con.boosterItems ["medEvac"],
				Models.con.boosterItems ["lootBonus"]
			};
			
			defenseBoosters = new List<BoosterItem>() { 
				Models.con.boosterItems ["powerDefensive"], 
				Models.con.boosterItems ["healthDefensive"]
			};
			
			_initialized = true;
		}
		
		/// <summary>
		/// For a party without unit controllers, current stays equal to start because nothing
		/// updates it. The booster row is hidden after UpdateView, which overrides the
		/// Visit(IUserProfile) call that shows it.
		/// </summary>
		public void SetData(IProfile profile, int start)
		{
			_profile = profile;
			_start = start;
        	_losses = 0;
			_current = start;
			
			UpdateView ();
			boosterContainer.gameObject.SetActive (false);
		}
		
		public void SetData(IProfile profile, List<UnitController> units, bool isAttacker, List<string> boosters)
		{
			_profile = profile;
			// Start and current both begin at the total unit amount; for example, units of 10 and
			// 5 give 15.
			int sum = units.Sum(e => e.model.amount);
			_start = sum;
			_losses = 0;
			_current = sum;
			
			roleIcon.sprite = isAttacker ? attackerIcon : defenderIcon;
			UpdateView ();
			
			foreach(UnitController unit in units) {
				// GetDelta is old minus new, so a loss adds a positive value: an amount dropping
				// from 10 to 7 adds 3 to losses, and current becomes 15 − 3 = 12.
				unit.model.AmountChanged += (sender, e) => {					
					_losses += e.GetDelta ();
					_current = _start - _losses;
					losses.text = _losses.ToString ();
					current.text = _current.ToString ();
				};				
			}
			
			List<BoosterItem> currentBoosters = isAttacker ? attackBoosters : defenseBoosters;
			int i = 0;
			foreach(BoosterItem booster in currentBoosters) {
				// boosterContainer needs at least as many children as the list has entries (4 for
				// attackers, 2 for defenders).
				Transform itemTransform = boosterContainer.GetChild (i++);				
				Image icon = itemTransform.GetComponent<Image> ();
				icon.sprite = booster.icon;
				// A booster is shown at full opacity when its type is in the party's booster list
				// and dimmed otherwise.
				icon.color = (boosters.Contains (booster.type) ? activeColor : inactiveColor);
				itemTransform.gameObject.SetActive (true);
			}
			
			// Hides the slots left over; for a defender with two boosters these are children 2 and
			// up.
			while (i < boosterContainer.childCount)
				boosterContainer.GetChild (i++).gameObject.SetActive (false);
		}
		
		private void UpdateView()
		{
			start.text = _start.ToString();
			losses.text = _losses.ToString();
			current.text = _current.ToString();
			
			// Calls back one of the Visit overloads, chosen by the kind of profile.
			_profile.Accept(this);
		}
		
		// IProfileView

		
		public void Visit(IUserProfile profile)
		{
			userContainer.SetActive(true);
			username.text = profile.name;
			logo.SetData(profile, true);
			
			rankIcon.sprite = UserHelpers.RankIcon (profile);
			rankName.text = UserHelpers.RankText (profile);
			
			rankIcon.gameObject.SetActive (true);
			rankName.gameObject.SetActive (true);
			boosterContainer.gameObject.SetActive (true);			
		}


		public void Visit(INpcProfile profile)
		{
			userContainer.SetActive(true);
			username.text = profile.name;
			logo.SetData(profile, true);
			// NPC parties show no rank and no booster row.
			rankIcon.gameObject.SetActive (false);
			rankName.gameObject.SetActive (false);
			boosterContainer.gameObject.SetActive (false);
		}


		public void Visit(IGroupProfile profile)
		{
		}
		
		public void Visit(IAdminProfile profile)
		{
		}
	}
}
