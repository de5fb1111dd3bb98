/*
 * Component that declares three private fields and has no behavior of its own.
 */
using UnityEngine;

namespace drataVio.map
{
	public class HoverableObject : MonoBehaviour
	{
		private Color _origColor;
		private Renderer _renderer;
		private readonly Color _brightenColor = new Color(0.2f, 0.2f, 0.2f);
	}
}
