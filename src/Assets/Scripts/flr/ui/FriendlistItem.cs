/*
 * Fills one friend cell from a User.Friend: name, rank icon, logo, an online or offline tint, and
 * a pending overlay for any friend whose status is not "active".
 */
using drataVio.models;
using drataVio.models.profiles;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class FriendlistItem : MonoBehaviour
    {
        public Text _textName;
        public Image _imgOnline;
        public Image _imgRank;
        public Logo _logo;
        public GameObject _pendingLayer;

        public Color _colorOnline;
        public Color _colorOffline;

        public void SetData(User.Friend friend)
        {
            _pendingLayer.SetActive(friend.status != "active");
            
            _textName.text = friend.name;
            // rank is used directly as an index into rankIcons, so it must be in range for that
            // collection.
            _imgRank.sprite = Models.con.rankIcons[friend.rank];
            _logo.SetData(friend, true);
            _imgOnline.color = friend.online ? _colorOnline : _colorOffline;
        }
    }
}
