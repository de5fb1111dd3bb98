using UnityEngine;

namespace drataVio.map
{
	/// <summary>
	/// A path that is null or empty leaves the object untouched.
	/// </summary>
	public static class PathExtensions
	{
		/// <summary>
		/// Places the object at percent (0 = first node, 1 = last node) of the length of the polyline path
		/// and turns it to face along the path there.
		/// </summary>
		public static void PutOnPath(this GameObject go, Vector3[] path, float percent)
		{
			if (path == null || path.Length == 0)
			{
				return;
			}

			if (path.Length == 1)
			{
				go.transform.position = path[0];
				return;
			}

			float length = 0;
			for (int i = 1; i < path.Length; i++)
			{
				length += Vector3.Distance(path[i - 1], path[i]);
			}

			float remaining = length * Mathf.Clamp(percent, 0f, 1f);
			for (int i = 1; i < path.Length; i++)
			{
				Vector3 from = path[i - 1];
				Vector3 to = path[i];
				float segment = Vector3.Distance(from, to);

				// The last segment never skips, so a rounding rest just over the total length
				// still lands on the last node.
				if (remaining > segment && i < path.Length - 1)
				{
					remaining -= segment;
					continue;
				}

				go.transform.position = Vector3.Lerp(from, to, segment > 0 ? Mathf.Clamp(remaining / segment, 0f, 1f) : 0f);

				Vector3 direction = to - from;
				// A zero-length segment keeps the old rotation, because LookRotation needs a
				// nonzero direction.
				if (direction.sqrMagnitude > 0)
				{
					go.transform.rotation = Quaternion.LookRotation(direction);
				}
				return;
			}
		}
	}
}
