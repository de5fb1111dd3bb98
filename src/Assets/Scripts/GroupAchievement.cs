/*
 * Shows one group achievement as an icon button. Init looks up the achievement, caches its title
 * and stage description, and sets the sprite once resources load. OnClick shows the cached texts
 * in a dialog with a close button.
 */
using scene;
using UnityEngine;
using UnityEngine.UI;

public class GroupAchievement : MonoBehaviour
{
    string _title;
    string _text;

    public void Init(int acvID, int currentStage = 0)
    {
        var achievement = drataVio.models.Models.con.achievements[acvID];

        ResourceHolder.LoadResourceEvent += (resources =>
            {
                Sprite image;
                if (resources.achievementsNamed.TryGetValue(acvID, out image))
                {
                    GetComponent<Image>().sprite = image;
                }
            });
        _title = achievement.GetTitle();
        _text = achievement.GetDescription(currentStage);
    }

    public void OnClick()
    {
        Dialog.Show(_title, _text, drataVio.models.Models.i18n.Get("close"));
    }
}
