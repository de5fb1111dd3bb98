// Part of the Unity engine stand-in: UnityEngine.CanvasGroup; keeps its settings (Selectable.IsInteractable honours interactable).
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;

        // Clamped to [0, 1] as in Unity.
        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
