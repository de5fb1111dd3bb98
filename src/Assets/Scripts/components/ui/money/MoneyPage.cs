/*
 * Money overview page that redraws itself on every Town change event received while enabled. It
 * draws the energy-scaled production gauge, the stored-money gauge, and one MoneyInfoItem row per
 * money-producing building. The rows come from a pool that Awake creates.
 */
using drataVio.core;
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

public class MoneyPage : prefabs.Page {

	public Image productionDisplay;
	public Image productionDisplayBg;
	public Text productionText;
	public Text productionPercent;

	public Image storageDisplay;
	public Text storageText;
	public Text storagePercent;

	public Transform moneyInfoContainer;
	public prefabs.MoneyInfoItem moneyInfoPrefab;

	public Sprite redIconBg;
	public Sprite greenIconBg;

	private GOPool<prefabs.MoneyInfoItem> _moneyInfoItems = null;

	public override string GetTitle()
	{
		return Models.i18n.Get("moneyOverview");
	}

	private void Awake()
	{
		_moneyInfoItems = GOPool.Create(moneyInfoPrefab);
	}

	private void OnEnable()
	{
		ChangeEventSource<Town>.Changed +=  OnTownChanged;
	}

	private void OnDisable()
	{
		ChangeEventSource<Town>.Changed -=  OnTownChanged;
	}

	private void OnTownChanged(object sender, ChangedArgs<Town> args)
	{
		Refresh();
	}

	private void Refresh()
	{
		SetProduction();
		SetStorage();

		// Mark is called before the loop and Trim after it, around one AddTo call per building
		// whose constants give resource money and class production.
		_moneyInfoItems.Mark();
		foreach (Town.Building building in Models.town.buildings.Values) {
			Constants.Building con = Models.con.buildings[building.type];
			
			if (con.resource != "money" || con.clazz != "production") {
				continue;
			}

			_moneyInfoItems.AddTo(moneyInfoContainer).Init(building);
		}
		_moneyInfoItems.Trim();
	}

	private void Clear()
	{
		foreach (Transform child in moneyInfoContainer) {
			Destroy(child.gameObject);
		}
	}

	private void SetProduction()
	{
		float level = Models.town.GetEnergyLevel();
		// Both images switch to the green background at 90% energy or more, and to red below that.
		productionDisplay.sprite = productionDisplayBg.sprite = level >= .9f ? greenIconBg : redIconBg;
		productionDisplay.fillAmount = level;
		// Shown production is maximum money production times energy, e.g. 1000 at 0.75 gives 750.
		// P0 renders 0.75 as a whole percent.
		productionText.text = Models.i18n.Get("outpost.resourceData.text", "prod", (Models.town.maxProduction["money"] * level).ToString("N0"));
		productionPercent.text = level.ToString("P0");
	}

	private void SetStorage()
	{
		float stored = Models.town.wares.money;
		float capacity = Models.town.maxWares.money;
		// Both values are floats, so this is a fractional ratio, e.g. 2500 of 10000 fills a
		// quarter of the gauge.
		float level = stored / capacity;
		storageDisplay.fillAmount = level;
		storageText.text = string.Format("{0} / {1}", stored.ToString("N0"), capacity.ToString("N0"));
		storagePercent.text = level.ToString("P0");
	}
}
