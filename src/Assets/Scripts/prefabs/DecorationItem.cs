/*
 * Shows one town decoration and its buy or activate button. Refresh runs after Init and on every
 * town or user change. It chooses between an owned state, whose toggle activates or deactivates
 * the decoration, and an unowned state showing a price. OnClick forwards to whichever button is
 * visible, and each handler starts the matching server action.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using static drataVio.models.Constants;
using drataVio.models.types;
using drataVio.core;
using drataVio.core.actions;
using scene;
using scene.audio;

namespace prefabs
{
	public class DecorationItem : MonoBehaviour
	{
		public Text				titleText;
		public Image			image;
		public GameObject		costsContainer;
		public UpgradeResource	money;
		public UpgradeButton2	btnUpgrade;
		public Button			btnActivate;
		public Image			btnActivateImage;
		public Text				btnActivateText;

		private TownDecoration	_item;
		/// <summary>
		/// Change events can arrive as soon as the object is enabled; Refresh does nothing until
		/// Init has supplied the decoration.
		/// </summary>
		private bool			_init;
		private Color			_activeColor		= new Color32(0, 170, 61, 255);
		private Color			_nonactiveColor		= new Color32(195, 95, 95, 255);

		public void Init(TownDecoration item)
		{
			_item = item;
			_init = true;
			Refresh();
		}

		void OnEnable()
		{
			ChangeEventSource<Town>.Changed += OnTownChanged;
			ChangeEventSource<User>.Changed += OnUserChanged;
		}

		void OnDisable()
		{
			ChangeEventSource<Town>.Changed -= OnTownChanged;
			ChangeEventSource<User>.Changed -= OnUserChanged;
		}

		private void OnTownChanged(object sender, ChangedArgs<Town> e)
		{
			Refresh();
		}

		private void OnUserChanged(object sender, ChangedArgs<User> e)
		{
			Refresh();
		}

		private void Refresh()
		{
			if(!_init)
			{
				return;
			}

			titleText.text = _item.GetName();

			// The sprite is set from the loaded resources by decoration id; an id with no image
			// leaves the current sprite unchanged.
			ResourceHolder.LoadResourceEvent += delegate(ResourceHolder resources)
			{
				Sprite sprite;
				if(resources.decorationImagesNamed.TryGetValue(_item.id, out sprite))
				{
					image.sprite = sprite;
				}
			};

			costsContainer.SetActive(false);

			bool useStrategically;
			// The inventory maps owned decoration ids to whether they are in strategic use; true
			// offers deactivation, false offers activation.
			if(Models.user.townDecorationInventory.TryGetValue(_item.id, out useStrategically))
			{// has decoration
				btnUpgrade.SetActive(false);
				btnActivate.SetActive(true);
				btnActivateImage.color				= useStrategically ? _nonactiveColor : _activeColor;
				btnActivateText.text				= Models.i18n.Get(useStrategically ? "deactivateTownDecoration" : "activateTownDecoration");
			}
			else
			{// no decoration
				btnUpgrade.SetActive(true);
				btnActivate.SetActive(false);

				int value = 0;
				// Money prices show the money cost and ask BuyAndStart for the coins needed. Other
				// currencies use the price itself as the coin figure, so a value of 0 selects the
				// plain buy label.
				if(_item.currency == "money")
				{
					costsContainer.SetActive(true);
					money.SetValues(_item.price, Models.town.wares.money);

					value = BuyAndStart.GetCoinsForCost(new Ware(_item.price, 0, 0, 0, 0));
				}
				else
				{
					value = _item.price;
				}

				if(value == 0)
				{
					btnUpgrade.SetLabel(Models.i18n.Get("buyTownDecoration"));
					btnUpgrade.SetStyle(UpgradeButton2.Style.DEFAULT);
				}
				else
				{
					btnUpgrade.SetLabel(Models.i18n.Get("buyAndStartTownDecoration", new object[] { "num", value.ToString("N0") }));
					btnUpgrade.SetStyle(UpgradeButton2.Style.COINS);
				}
			}
		}

		public void OnClick()
		{
			if(btnUpgrade.gameObject.activeSelf)
			{// when not present
				OnUpgradeButtonClick();
			}
			else
			{
				OnActivateButtonClick();
			}
		}

		public void OnActivateButtonClick()
		{
			if(!btnActivate.interactable || !btnActivate.gameObject.activeSelf)
			{
				return;
			}

			bool useStrategically;
			if(Models.user.townDecorationInventory.TryGetValue(_item.id, out useStrategically))
			{
				Sound.BUTTON.Play();

				if(useStrategically)
				{
					new DeactivateTownDecoration(_item.id).SetButton(btnActivate).Run();
				}
				else
				{
					new ActivateTownDecoration(_item.id).SetButton(btnActivate).Run();
				}
			}
		}

		public void OnUpgradeButtonClick()
		{
			if(!btnUpgrade.interactable || !btnUpgrade.gameObject.activeSelf)
			{
				return;
			}
			// Decorations that are already owned cannot be bought again.
			if(Models.user.townDecorationInventory.ContainsKey(_item.id))
			{
				return;
			}

			Sound.BUTTON.Play();

			// Money purchases ask for a coin confirmation only when BuyAndStart reports coins;
			// other currencies always confirm with the price.
			if(_item.currency == "money")
			{
				int coins = BuyAndStart.GetCoinsForCost(new Ware(_item.price, 0, 0, 0, 0));
				if(coins > 0)
				{
					Dialog.ConfirmBuy<DefaultResult>(coins, new BuyAndStartTownDecoration(_item.id).SetButton(btnUpgrade));
				}
				else
				{
					new BuyTownDecoration(_item.id).SetButton(btnUpgrade).Run();
				}
			}
			else
			{
				Dialog.ConfirmBuy<DefaultResult>(_item.price, new BuyTownDecoration(_item.id).SetButton(btnUpgrade));
			}
		}
	}
}
