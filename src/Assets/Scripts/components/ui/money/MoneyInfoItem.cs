/*
 * Fills one row of the money overview from a town building: its name, level, current production,
 * and a storage bar with numeric text. Buildings at level 0 show dashes and are drawn in
 * translucent grey instead of white.
 */
using drataVio.core;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
	public class MoneyInfoItem : MonoBehaviour
	{
		public Text buildingName;
		public Text productionDisplay;
		public Slider storageDisplay;
		public Text storageText;
		public Text levelText;

		private readonly Color white = new Color32(235, 235, 235, 255);
		private readonly Color lightGrey = new Color32(157, 157, 157, 128);

		public void Init(Town.Building building)
		{

			Constants.Building con = building.GetCon();

			float production = 0;
			int productionValue = 0;

			int storage = 0;
			int maxStorage = 0;

			// Production buildings count only once built. Storage buildings report the town-wide
			// stock of their resource at any level, though level 0 still hides the bar and
			// replaces the text with a dash.
			if (con.clazz == "production" && building.level > 0) {
				productionValue = building.primaryEffect;
				// Production is scaled by the town energy level, e.g. an effect of 200 at energy
				// 0.5 gives 100, and values of 0 display as '-'.
				production = productionValue * Models.town.GetEnergyLevel();
				storage = Models.wares.buildings[building.type].wares;
				maxStorage = Models.wares.buildings[building.type].maxWares;

			} else if (con.clazz == "storage") {
				storage = Models.town.wares[con.resource];
				maxStorage = Models.town.maxWares[con.resource];
			}


			buildingName.text = building.GetName();
			levelText.text = (building.level > 0) ? building.level.ToString() : "-";

			productionDisplay.text = production > 0 ? Models.i18n.Get("outpost.resourceData.text", "prod", production.ToString("N0")) : "-";

			storageDisplay.SetActive(building.level > 0);
			storageDisplay.maxValue = maxStorage;
			storageDisplay.value = storage;
			storageText.text = (building.level > 0) ? string.Format("{0} / {1}", storage.ToString("N0"), maxStorage.ToString("N0")) : "-";

			Color textColor = building.level > 0 ? white : lightGrey;
			storageText.color = textColor;
			productionDisplay.color = textColor;
			levelText.color = textColor;
			buildingName.color = textColor;
		}
	}
}
