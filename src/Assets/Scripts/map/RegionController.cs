/*
 * Controls one map region: a solid region object shown in overview, and child sector objects that
 * replace it when zoomed in. SetDisplayMode colours the region by state and records whether it is
 * the current iteration. UpdateSectors colours each sector from the map model. The sector list is
 * filled in Start, so sector work is skipped before then, except in GetSectorIndex, which uses the
 * list directly.
 */
using UnityEngine;
using drataVio.core;
using System.Collections.Generic;
using System.Linq;
using drataVio.models;

namespace drataVio.map
{
	public class RegionController : MonoBehaviour, IRegionController
	{
		public GameObject sectorContainer;
		public GameObject region;

		private List<GameObject> _sectors = null;
		public int sort;

		private bool _isCurrentIteration = false;

		
		public bool isCurrentIteration
		{
			get { return _isCurrentIteration; }
		}

		public bool isUnlockedOutpost
		{
			// sort is zero-based while iterations and outpost keys are one-based: sort 2 is region
			// 3, unlocked once the iteration reaches 4.
			get { return models.Models.user.iteration > sort + 1 && isOutpost; }
		}

		public bool isOutpost
		{
			get { return models.Models.con.outposts.ContainsKey(sort + 1); }
		}

		public string getOutpostTag()
		{
			if (!isUnlockedOutpost)
				return "outpost";

			// Uses the ware type of the first transport tied to this outpost; with no such
			// transport the plain tag is returned.
			string wareType = models.Models.map.transports.Values.Where(v => v.outpostID == (sort + 1)).Select(v => v.wareType).FirstOrDefault();
			if (string.IsNullOrEmpty(wareType))
			{
				return "outpost";
			}
			return "outpost." + wareType;
		}

		void Start()
		{
			_sectors = sectorContainer.Children().ToList();
			HideSectors();
		}

		public void SetDisplayMode(RegionDisplayMode mode = RegionDisplayMode.DEFAULT)
		{
			switch(mode)
			{
				case RegionDisplayMode.CONQUERED:
					HideSectors();
					region.GetComponent<Renderer>().material.color = MapColors.conqueredRegion;
					break;
				case RegionDisplayMode.CONQUERED_OUTPOST:
					HideSectors();
					region.GetComponent<Renderer>().material.color = MapColors.conqueredOutpostRegion;
					break;
				case RegionDisplayMode.OUTPOST:
					region.GetComponent<Renderer>().material.color = MapColors.outpostRegion;
					break;
				case RegionDisplayMode.CURRENT:
					region.GetComponent<Renderer>().material.color = MapColors.currentRegion;
					break;
				default:
					region.GetComponent<Renderer>().material.color = MapColors.defaultRegion;
					break;
			}

			_isCurrentIteration = mode == RegionDisplayMode.CURRENT;
		}

		public void ShowSectors()
		{
			UpdateSectors();

			if(_sectors != null)
			{
				foreach(GameObject sector in _sectors)
				{
					sector.SetActive(true);
				}
			}

			region.SetActive(false);
		}

		public void UpdateSectors()
		{
			if(_sectors == null) return;

			int index = 0;
			foreach(GameObject sector in _sectors)
			{
				// Sector objects are paired with model sectors by child order, so the container's
				// children must be in the same order as map.sectors.
				models.Map.Sector modelSector = models.Models.map.sectors[index];
				Material mat = sector.GetComponent<Renderer>().materials[1];
				if(mat != null)
				{
					if(modelSector.IsBattleActive())
					{
						mat.color = MapColors.battledSector;
					}
					else if(modelSector.dtLiberation != null)
					{
						mat.color = MapColors.conqueredSector;
					}
					else
					{
						mat.color = MapColors.freeSector;
					}
				}
				index++;
			}
		}

		public int GetSectorIndex(GameObject sector)
		{
			return _sectors.IndexOf(sector);
		}

		public void HideSectors()
		{
			region.SetActive(true);
			if(_sectors != null)
			{
				foreach(GameObject sector in _sectors)
				{
					sector.SetActive(false);
				}
			}
		}
	}
}
