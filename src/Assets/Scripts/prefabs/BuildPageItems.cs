/*
 * Initialises every BuildItem once the UI signals it is initialized, looking up each building by
 * the item's GameObject name; on disable it calls DeInit only if that initialisation has happened.
 */
using scene.ui;
using UnityEngine;
using drataVio;
using drataVio.core;
using drataVio.core.data;
using drataVio.models;
using static drataVio.models.Constants;

namespace prefabs
{
	public class BuildPageItems : MonoBehaviour
	{
		public BuildItem[] buildItems;

		private bool _initialized;

		void OnEnable()
		{
			UiController.InitializedEvent += delegate
			{
				foreach(var buildItem in buildItems)
				{
					buildItem.Init(Models.town.buildings[buildItem.gameObject.name]);
				}
				_initialized = true;
			};
		}

		void OnDisable()
		{
			if(!_initialized)
			{
				return;
			}
			foreach(var buildItem in buildItems)
			{
				buildItem.DeInit();
			}
		}
	}
}
