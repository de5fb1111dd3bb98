using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
	/// <summary>
	/// What a Unity scene file holds, written as code: objects built inactive with the project's components and the
	/// references the code looks up, then activated (a component wakes when its object is first active in the hierarchy).
	/// The names below are those of the game data (the server's constants) that the scenes name objects and art after.
	/// </summary>
	internal static class SceneParts
	{
		public static readonly string[] BUILDINGS = { "main", "barracks", "defense", "gym", "energy", "moneyDepot", "bar", "church", "wall", "tattoo", "arms", "car", "cig", "tech" };
		public static readonly string[] PRODUCTION_BUILDINGS = { "bar", "tattoo" };
		public static readonly string[] BATTLE_UNITS = { "trooper", "engineer", "support", "assault", "recon", "specops" };
		public static readonly string[] DEFENSE_UNITS = { "trooper2", "gunner", "support2", "assault2", "sniper", "response" };
		public static readonly string[] TRADE_WARES = { "arms", "car", "cig", "tech" };
		public static readonly int[] OUTPOSTS = { 3, 7, 12, 18 };
		public static readonly string[] ATTACK_BOOSTERS = { "powerOffensive", "healthOffensive", "medEvac", "lootBonus" };
		public static readonly string[] DEFENSE_BOOSTERS = { "powerDefensive", "healthDefensive" };
		public const int BATTLE_POSITIONS = 6;
		public const int DEFENSE_POSITIONS = 6;

		/// <summary>An inactive root: what is added under it wakes when it is activated.</summary>
		public static GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			// Inactive, so the components added below don't wake until their references are set
			// and the root is activated.
			go.SetActive(false);
			return go;
		}

		public static GameObject Child(GameObject parent, string name, string tag = null, bool active = true)
		{
			GameObject go = new GameObject(name);
			// Keeps the local transform (worldPositionStays false), as a child placed in a scene
			// file does.
			go.transform.SetParent(parent.transform, false);
			if (tag != null)
			{
				go.tag = tag;
			}
			// A child made inactive stays inactive when its root is activated.
			go.SetActive(active);
			return go;
		}

		/// <summary>A child carrying a component, with the parts of it that a blank placeholder can't stand for (see Parts).</summary>
		public static T Add<T>(GameObject parent, string name, string tag = null, bool active = true) where T : Component
		{
			return Parts(Child(parent, name, tag, active).AddComponent<T>());
		}

		public static Component Add(GameObject parent, Type type, string name, string tag = null, bool active = true)
		{
			return Parts(Child(parent, name, tag, active).AddComponent(type));
		}

		/// <summary>
		/// What a scene file holds for a component's unset serialized fields where the engine's blank placeholders won't do:
		/// arrays and lists are empty, not null; a reference of a script type that the object belongs to (a parent page, a
		/// controller above) points to it; a container is a child that shows what the code puts in it; a prefab is an asset
		/// outside the scene (a blank one, that adds the scripts asked of it); a list's scroller sits in its scroll view; a
		/// layout group is a grid (the code measures its cells).
		/// </summary>
		public static T Parts<T>(T component) where T : Component
		{
			// Engine components are left as they are; only the project's scripts get parts.
			if (component.GetType().Assembly == typeof(Component).Assembly)
			{
				return component;
			}
			// DeclaredOnly per level, so the private serialized fields of base classes are reached
			// too; the walk stops at MonoBehaviour.
			for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// The serialization rules: public or [SerializeField], neither readonly nor
					// [NonSerialized]. Fields already set are kept, and value-type fields are
					// never null, so they are always skipped.
					if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true))
						|| field.GetValue(component) != null)
					{
						continue;
					}
					object value = Part(component, field.Name, field.FieldType);
					if (value != null)
					{
						field.SetValue(component, value);
					}
				}
			}
			return component;
		}

		private static object Part(Component component, string name, Type type)
		{
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				// Created through the parameterless constructor, e.g. an empty List<T>.
				return Activator.CreateInstance(type);
			}
			if (type.Assembly == typeof(drataVio.App).Assembly)
			{
				// Starts at the parent, so only an object above this one can be the owner, never
				// the component's own object.
				for (Transform t = component.transform.parent; t != null; t = t.parent)
				{
					Component owner = t.GetComponent(type);
					if (owner != null)
					{
						return owner;
					}
				}
			}
			// Matched case-insensitively, e.g. a field rowContainer.
			if (type == typeof(GameObject) && name.EndsWith("container", StringComparison.OrdinalIgnoreCase))
			{
				return Child(component.gameObject, name);
			}
			if (name.EndsWith("prefab", StringComparison.OrdinalIgnoreCase) && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
			{
				// The field name is the resource path; without such an asset Resources.Load gives
				// null and the field stays unset.
				return Resources.Load(name, type);
			}
			if (typeof(IInfiniteScrollSetup).IsAssignableFrom(type))
			{
				// The setup component goes on a Content child of a ScrollRect child, since
				// InfiniteScroll.Restart looks for the ScrollRect among its parents.
				Component scroller = Add(Add<ScrollRect>(component.gameObject, name).gameObject, type, "Content");
				Parts(scroller.GetComponent<InfiniteScroll>());
				return scroller;
			}
			if (type == typeof(LayoutGroup))
			{
				// Only a field of exactly the type LayoutGroup; fields of its subclasses are not
				// matched.
				return Add<GridLayoutGroup>(component.gameObject, name);
			}
			return null;
		}

		/// <summary>A part of the owner that the code needs to be there from the start: a child named after the field.</summary>
		public static T Part<T>(Component owner, string field, bool active = true) where T : Component
		{
			// field must name a public instance field, and T must be its type or a base of it.
			FieldInfo info = owner.GetType().GetField(field);
			T part = (T)Add(owner.gameObject, info.FieldType, field, active: active);
			info.SetValue(owner, part);
			return part;
		}

		/// <summary>A container of the owner (a GameObject, or a component's object) with parts of the owner in it: they show and hide with it.</summary>
		public static void Inside(Component owner, string container, params string[] parts)
		{
			FieldInfo info = owner.GetType().GetField(container);
			GameObject box = Child(owner.gameObject, container);
			// A GameObject field gets the box itself; any other type gets a component of that type
			// on it.
			info.SetValue(owner, info.FieldType == typeof(GameObject) ? (object)box : Parts(box.AddComponent(info.FieldType)));
			foreach (string part in parts)
			{
				FieldInfo field = owner.GetType().GetField(part);
				// The parts are children of the box, so hiding the box hides them.
				field.SetValue(owner, Add(box, field.FieldType, part));
			}
		}

		/// <summary>The template row of a page's list (the list makes its rows from it): a child of the page, so that it points back to it.</summary>
		public static T Rows<T>(Component page, Component scroller) where T : Component
		{
			// Inactive, so the template itself is never shown; being a child of the page, the
			// row's references are filled from the page upward.
			T row = Add<T>(page.gameObject, typeof(T).Name, active: false);
			scroller.GetComponent<InfiniteScroll>().itemPrefab = row.gameObject;
			return row;
		}

		/// <summary>A plain child for each name, in order.</summary>
		public static GameObject[] Children(GameObject parent, IEnumerable<string> names, bool active = true)
		{
			return names.Select(n => Child(parent, n, active: active)).ToArray();
		}

		/// <summary>One child with the component for each name, in order.</summary>
		public static T[] AddEach<T>(GameObject parent, IEnumerable<string> names, string tag = null, bool active = true) where T : Component
		{
			return names.Select(n => Add<T>(parent, n, tag, active)).ToArray();
		}

		public static IEnumerable<string> Numbers(int from, int count)
		{
			// For example Numbers(1, 3) gives "1", "2", "3".
			return Enumerable.Range(from, count).Select(i => i.ToString());
		}

		/// <summary>Blank art, named as the code looks it up.</summary>
		public static Sprite[] Sprites(IEnumerable<string> names)
		{
			// The name goes on the texture, not on the sprite.
			return names.Select(n => Sprite.Create(new Texture2D { name = n }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f))).ToArray();
		}

		/// <summary>A prefab asset the code instantiates (a blank one: it adds the script the code asks of it).</summary>
		public static GameObject Prefab(string name)
		{
			return Resources.Load<GameObject>(name);
		}

		/// <summary>The names a class of the game gives its static instances of T (sounds, music tracks ...).</summary>
		public static IEnumerable<string> NamesOf<T>(Func<T, string> name)
		{
			// Only public static fields of exactly type T; GetValue(null) reads a static field.
			return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
				.Where(f => f.FieldType == typeof(T))
				.Select(f => name((T)f.GetValue(null)));
		}

		/// <summary>A mesh in the 3-D world the player taps; sectors show their state in their second material.</summary>
		public static MeshRenderer Mesh(GameObject parent, string name, string tag, int materials = 1, bool active = true)
		{
			MeshRenderer renderer = Add<MeshRenderer>(parent, name, tag, active);
			// A new material per slot, so changing one sector's material leaves the other meshes
			// as they are.
			renderer.sharedMaterials = Enumerable.Range(0, materials).Select(i => new Material(Shader.Find("Standard"))).ToArray();
			return renderer;
		}
	}
}
