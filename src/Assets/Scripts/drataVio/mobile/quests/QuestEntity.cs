/*
 * Fills one quest row from a user quest and its config definition: title, description, icon,
 * progress and reward, with icons arriving through callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

using scene;
using drataVio.models;
using drataVio.core.actions;

namespace prefabs {
	public class QuestEntity : MonoBehaviour {

		public Image _imgQuest;
		public Text _textTitle;
		public Text _textDescription;

		public Image _imgReward;
		public Text _textRewardVal;

		public Slider _progress;
		public Text _progressText;

		public Sprite _defaultReward;

		public void SetData( User.UserQuest quest ) {
			var def = quest.GetCon ();

			_textTitle.text = def.GetTitle (quest.level);
			_textDescription.text = def.GetDescription (quest.required);

			def.GetIcon(delegate(Sprite sprite) {
				_imgQuest.sprite = sprite;
			});

			// The float cast avoids integer division, and the slider takes a percentage, so 3 of 4
			// gives 75.
			_progress.value = (float)quest.progress / quest.required * 100f;

			_progressText.text = string.Format ("{0} / {1}", quest.progress, quest.required);
            
            // A quest tied to an achievement shows that achievement's icon at 96 by 96 and hides
            // the number. Otherwise the row shows the default sprite at 70 by 70 with the reward
            // for the quest's level.
            if(def.acvID > 0)
            {
                Models.con.achievements[def.acvID].GetIcon(delegate(Sprite sprite)
                {
                    _imgReward.sprite = sprite;
                    _imgReward.rectTransform.sizeDelta = new Vector2(96f, 96f);
                });

                _textRewardVal.gameObject.SetActive(false);
            }
            else
            {
                _imgReward.sprite = _defaultReward;
                _imgReward.rectTransform.sizeDelta = new Vector2(70f, 70f);
                _textRewardVal.text = def.GetReward(quest.level).ToString();
                _textRewardVal.gameObject.SetActive(true);
            }
		}
	}
}
