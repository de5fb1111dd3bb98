/*
 * Drives the amount bar, count and damage popups shown over one battle unit. One SetData overload
 * scales the sliders to the unit's starting amount and reacts to damage by refreshing the bar and
 * stacking timed damage popups. The other scales them to a given maximum and mirrors amount
 * changes; the defense setup screen uses this one. Either overload must run first, since both
 * store the model that the other methods read. The small and full containers are two views of the
 * same data, and only one is shown at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using drataVio.core;
using drataVio.models;
using static drataVio.models.Constants;
using scene;
using UnityEngine;
using UnityEngine.UI;

namespace battle {
    public class UnitUiController : MonoBehaviour {
        public Color opponentIconColor;
        public Color ownIconColor;
        public GameObject smallContainer;
        public GameObject fullContainer;
        public Slider sliderSmall;
        public Image sliderFillSmall;
        public Image skinIconFull;
        public Slider sliderFull;
        public Image sliderFillFull;
        public Image skinIconSmall;
        public Image typeIcon;
        public Text count;
        public Animator uiAnimator;
        public GameObject damageContainer;
        public GameObject damagePrefab;
        /// <summary>
        /// Set by either SetData overload and read by UpdateAmountValue on every damage event.
        /// </summary>
        private BattleUnitModel _model;

        /// <summary>
        /// Battle variant: the bar's full range is the starting amount, so a full slider means no
        /// losses yet.
        /// </summary>
        public void SetData(BattleUnitModel model) {
            _model = model;

            var unit = Models.con.units[model.type];

            typeIcon.sprite = unit.typeIcon;
            typeIcon.color = _model.partyType == BattlePartyType.OPPONENT ? opponentIconColor : ownIconColor;

            sliderSmall.minValue = 0;
            sliderSmall.maxValue = model.startAmount;

            sliderFull.minValue = 0;
            sliderFull.maxValue = model.startAmount;

            // Fills the sliders, count and fill colour once, before any damage arrives.
            UpdateAmountValue();

            model.DamageEvent += OnDamageEvent;
        }

        /// <summary>
        /// Placement variant: the bar spans 0 to maxUnits, so it shows this unit's share of a total
        /// rather than its losses. Updates come from AmountChanged instead of DamageEvent, and the
        /// fill colours are left unchanged.
        /// </summary>
        public void SetData(BattleUnitModel model, int maxUnits) {
            _model = model;

            sliderSmall.minValue = 0;
            sliderSmall.maxValue = maxUnits;
            sliderSmall.value = _model.amount;

            sliderFull.minValue = 0;
            sliderFull.maxValue = maxUnits;
            sliderFull.value = _model.amount;

            count.text = _model.amount.ToString();

            typeIcon.sprite = Models.con.units[_model.type].typeIcon;
            typeIcon.color = _model.partyType == BattlePartyType.OPPONENT ? opponentIconColor : ownIconColor;

            model.AmountChanged += delegate(object sender, BattleUnitModel.BattleUnitModelAmountEvent e) {
                sliderSmall.value = e.newAmount;
                sliderFull.value = e.newAmount;
                count.text = e.newAmount.ToString();
            };
        }

        /// <summary>
        /// Popups whose CanvasGroup has faded to zero are destroyed first, and at once, so the
        /// child count below includes only popups still showing or waiting. The list copy keeps the
        /// destruction from disturbing the loop.
        /// </summary>
        private void OnDamageEvent(Unit origin, int damage) {
            UpdateAmountValue();

            foreach (var child in damageContainer.Children().ToList()) {
                if (child.GetComponent<CanvasGroup>().alpha == 0) {
                    DestroyImmediate(child);
                }
            }

            var instance = damageContainer.AddInstance<UnitUiDamage>(damagePrefab);
            instance.SetData(origin, damage);

            // Each popup still present delays the new one by 500 ms: with two left after pruning,
            // the new one is the third child and appears after 1000 ms.
            StartCoroutine(FadeOutDamage(instance, 500 * (damageContainer.Children().Count() - 1)));
        }

        /// <summary>
        /// Keeps the popup hidden for the delay, then wiggles the amount display and starts the
        /// popup's fade.
        /// </summary>
        private IEnumerator FadeOutDamage(UnitUiDamage damageUi, int waitForMilli) {
            damageUi.SetActive(false);
            yield return new WaitForSeconds(waitForMilli * 0.001f);
            uiAnimator.SetTrigger("WiggleAmount");
            damageUi.SetActive(true);
            damageUi.FadeOut();
        }

        /// <summary>
        /// At zero both sliders are hidden rather than set, while the count text still reads 0.
        /// </summary>
        private void UpdateAmountValue() {
            if (_model.amount == 0) {
                sliderSmall.gameObject.SetActive(false);
                sliderFull.gameObject.SetActive(false);
            }
            else {
                sliderSmall.value = _model.amount;
                sliderFull.value = _model.amount;
            }
            count.text = _model.amount.ToString();

            // The fill runs from red at zero to green at the starting amount; 25 of 100 gives t =
            // 0.25, a quarter of the way toward green.
            sliderFillSmall.color = Color.Lerp(Color.red, Color.green, (float)_model.amount / _model.startAmount);
            sliderFillFull.color = Color.Lerp(Color.red, Color.green, (float)_model.amount / _model.startAmount);
        }

        public void ShowFullInfo() {
            smallContainer.SetActive(false);
            fullContainer.SetActive(true);
        }

        public void ShowSmallInfo() {
            smallContainer.SetActive(true);
            fullContainer.SetActive(false);
        }

        public void HideAmount() {
            count.gameObject.SetActive(false);
        }

        public void ShowAmount() {
            count.gameObject.SetActive(true);
        }

        /// <summary>
        /// Null, empty or "default" leaves the skin icons as they are. Otherwise both icons are
        /// shown at once, but their sprite is set only when ResourceHolder raises LoadResourceEvent
        /// and skinIconsNamed contains the name; an unknown name keeps the current sprite.
        /// </summary>
        public void SetSkin(string skin) {
            if (string.IsNullOrEmpty(skin) || skin == "default") {
                return;
            }

            skinIconSmall.gameObject.SetActive(true);
            skinIconFull.gameObject.SetActive(true);


            ResourceHolder.LoadResourceEvent += delegate(scene.ResourceHolder resources) {
                Sprite sprite;
                if (resources.skinIconsNamed.TryGetValue(skin, out sprite))
                {
                    skinIconSmall.sprite = sprite;
                    skinIconFull.sprite = sprite;
                }
            };
        }
    }
}
