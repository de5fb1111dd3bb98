using UnityEngine;

namespace prefabs
{
    /// <summary>
    /// The debug overlay of development builds; App logs its request monitoring in its context.
    /// </summary>
    public class DebugCanvasController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the instance that awoke last wins, and it is null before any has.
        /// </summary>
        public static DebugCanvasController instance;

        private void Awake()
        {
            instance = this;
        }
    }
}
