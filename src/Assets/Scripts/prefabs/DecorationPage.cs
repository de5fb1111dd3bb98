/*
 * On Awake, creates one DecorationItem from the prefab in the container for each town decoration
 * constant and initialises it.
 */
using UnityEngine;
using drataVio.core;
using drataVio.models;
using static drataVio.models.Constants;

namespace prefabs
{
	public class DecorationPage : MonoBehaviour
	{
		public GameObject			container;
		public DecorationItem		prefab;
		
		void Awake()
		{
			foreach(TownDecoration item in Models.con.townDecorations.Values)
			{
				container.AddInstance<DecorationItem>(prefab).Init(item);
			}
		}
	}
}
