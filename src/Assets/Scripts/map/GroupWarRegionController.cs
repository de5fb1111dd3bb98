/*
 * Colors the sectors of a group-war region from Models.group.groupWar. Awake caches the sector
 * objects once. ShowSectors recolors them and hides the solid region object, and HideSectors shows
 * the region again. Sector objects and war data are matched by position, so the container's child
 * order must match the order of groupWar.sectors.
 */
using System.Collections.Generic;
using System.Linq;
using drataVio.core;
using drataVio.models;
using drataVio.models.profiles;
using UnityEngine;

namespace drataVio.map
{
    public class GroupWarRegionController : MonoBehaviour, IRegionController 
    {

        public enum DisplayMode : byte { DEFAULT, CONQUERED, CURRENT, OPPONENT, GROUP }

        // View
        public GameObject sectorContainer;
        public GameObject region;

        // Controller
        private List<GameObject> _sectors;

        private void Awake()
        {
            _sectors = sectorContainer.Children().ToList();
        }

    	public void SetDisplayMode(RegionDisplayMode mode = RegionDisplayMode.DEFAULT)
    	{
            // Whatever mode is passed, the region is tinted with MapColors.groupWarRegion.
            region.GetComponent<Renderer>().material.color = MapColors.groupWarRegion;
    	}

        public void ShowSectors()
        {
            UpdateSectors();

            region.SetActive(false);
        }

        public void UpdateSectors()
        {
            // Returns without changes before Awake has filled _sectors or when the group has no
            // current war.
            if (_sectors == null || Models.group.groupWar == null)
            {
                return;
            }

            var index = 0;
            foreach (var sector in _sectors)
            {
                // The i-th child reads groupWar.sectors[i], so the data needs at least as many
                // entries as there are sector objects.
                var data = Models.group.groupWar.sectors[index];

                var mat = sector.GetComponent<Renderer>().materials [1];
                
                if (mat != null)
                {
                    // A finished battle takes precedence over ownership. A user-profile owner is
                    // then classed as me, my group or an opponent. Any other owner, including
                    // null, counts as free.
                    if (data.dtBattleEnd.HasValue)
                    {
                        mat.color = MapColors.battledSector;
                    }
                    else if (data.owner is IUserProfile)
                    {
                        if (((IUserProfile) data.owner).IsMyUser())
                        {
                            mat.color = MapColors.conqueredByMe;
                        }
                        else if (((IUserProfile) data.owner).group.groupID == Models.group.groupID)
                        {
                            mat.color = MapColors.conqueredByGroup;
                        }
                        else
                        {
                            mat.color = MapColors.conqueredByOpponent;
                        }
                    }
                    else
                    {
                        mat.color = MapColors.freeSector;
                    }
                }

                index ++;
            }
        }

        public int GetSectorIndex(GameObject sector)
        {
            // Returns -1 when the object is not one of the cached sectors.
            return _sectors.IndexOf(sector);
        }

        public void HideSectors()
        {
            region.SetActive(true);
        }
    }
}
