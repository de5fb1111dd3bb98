/*
 * Shows one achievement icon on this object's Image. SetData defers the work to a resource
 * handler. If no icon exists for the id, it logs the id and stage and leaves the current sprite
 * unchanged. The stage appears only in that log line.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using scene;
using scene.ui;

namespace prefabs.profile
{
    public class ProfileAchievement : MonoBehaviour
    {
        public void SetData(int acvID, int stage)
        {
            ResourceHolder.LoadResourceEvent += (resources) =>
            {
                Sprite achievementIcon;
                if (!resources.achievementsNamed.TryGetValue(acvID, out achievementIcon))
                {
                    Debug.LogError("acv = " + acvID + "@" + stage + " doesn't have an image");
                    return;
                }
                GetComponent<Image>().sprite = achievementIcon;
            };
        }
    }
}
