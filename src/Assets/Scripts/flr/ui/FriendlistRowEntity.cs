/*
 * Renders one row of up to five slots. In the first row, the add-friend button takes the first
 * slot.
 */
using System.Collections.Generic;
using drataVio.core;
using drataVio.models;
using UnityEngine;
using UnityEngine.EventSystems;

namespace prefabs
{
    public class FriendlistRowEntity : UIBehaviour
    {
        public FriendlistItem[] friendlistItems;
        public GameObject addFriendButton;

        public void SetData(List<User.Friend> data, int startIndex, int endIndex)
        {
            // A startIndex of -1 marks the first row: the button is shown and friends start at
            // data index 0. E.g. row 0 gets (-1, 4), which shows the button plus friends 0 to 3 in
            // cells 0 to 3.
            if (startIndex == -1)
            {
                addFriendButton.SetActive(true);
                startIndex++;
            }
            else
            {
                addFriendButton.SetActive(false);
            }

            int j = 0;
            for (int i = startIndex; i < endIndex; i++, j++)
            {
                friendlistItems[j].SetActive(true);
                friendlistItems[j].SetData(data[i]);
            }
            // Every cell after the last friend is hidden, up to cell index 4.
            for (; j < 5; j++)
            {
                friendlistItems[j].SetActive(false);
            }
        }
    }
}
