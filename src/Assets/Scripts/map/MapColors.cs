/*
 * Static palette of map colors. Each is built from Color32 byte values and converted to a Color
 * with components from 0 to 1, and every entry has an alpha byte of 0x01.
 */
using UnityEngine;

namespace drataVio.map
{
	public class MapColors
	{
		public static readonly Color defaultRegion = new Color32(0x2B, 0xB8, 0x2C, 0x01);
		public static readonly Color currentRegion = new Color32(0x62, 0xD3, 0xFF, 0x01);
		public static readonly Color conqueredRegion = new Color32(0x24, 0x91, 0xD2, 0x01);
		public static readonly Color groupWarRegion = new Color32(0xDE, 0x88, 0x00, 0x01);

		/// <summary>
		/// Several entries share one RGB value: userRegion, conqueredRegion, conqueredSector and
		/// conqueredByGroup.
		/// </summary>
		public static readonly Color userRegion = new Color32(0x24, 0x91, 0xD2, 0x01);
		public static readonly Color outpostRegion = new Color32(0x1E, 0x82, 0x1E, 0x01);
		public static readonly Color conqueredOutpostRegion = new Color32(0x14, 0x64, 0x96, 0x01);

		/// <summary>
		/// GroupWarRegionController chooses among these sector colors by battle state and owner.
		/// </summary>
		public static readonly Color freeSector = new Color32(0x9D, 0x9D, 0x9D, 0x01);
		public static readonly Color battledSector = new Color32(0x34, 0xE5, 0x7E, 0x01);
		public static readonly Color conqueredSector = new Color32(0x24, 0x91, 0xD2, 0x01);
		/// <summary>
		/// Same RGB as currentRegion.
		/// </summary>
		public static readonly Color conqueredByMe = new Color32(0x62, 0xD3, 0xFF, 0x01);
		public static readonly Color conqueredByGroup = new Color32(0x24, 0x91, 0xD2, 0x01);
		public static readonly Color conqueredByOpponent = new Color32(0xC3, 0x5F, 0x5F, 0x01);
	}
}
