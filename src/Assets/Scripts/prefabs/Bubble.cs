using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    /// <summary>
    /// A counter bubble on a menu button: shows the number of unread / open things and hides when there are none.
    /// </summary>
    public abstract class Bubble : MonoBehaviour
    {
        public Text count;

        public void Refresh()
        {
            SetCount(GetCount());
        }

        protected abstract int GetCount();

        private void SetCount(int num)
        {
            gameObject.SetActive(num > 0);
            if (num > 0)
            {
                count.text = num.ToString("N0");
            }
        }
    }
}
