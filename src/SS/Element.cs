/*
 * Base for scripted scene elements. Init walks up the transform hierarchy to cache the nearest
 * Room and Environment, which subclasses read through protected properties until Release clears
 * them. The static helpers search either direct children only, or the object itself and then its
 * ancestors, by component type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SS {
	public class Element : MonoBehaviour {
		private Zenmetor.ContractKiller3.Room _room;
		private Environment _environment;

		public virtual void Init() {
			_room = FindInParent<Zenmetor.ContractKiller3.Room>(transform);
			Assertion.Check(_room != null, "Cannot find Room component in one of the {0} parents", name);
			
			_environment = FindInParent<Environment>(transform);
			Assertion.Check(_environment != null, "Cannot find Environment component in one of the {0} parents", name);
		}

		public virtual void Release() {
			_room = null;
            _environment = null;
		}

		protected Zenmetor.ContractKiller3.Room Room {
			get { return _room; }
		}

		protected Environment Environment {
			get { return _environment; }
		}

		public static T GetChildOfType<T>(Transform objectTransform) where T : Component {
			List<T> children = GetChildrenOfType<T>(objectTransform);
			// Exactly one direct child may carry T, and grandchildren are never searched.
			Assertion.Check(children.Count == 1, "Object {0} must have exactly one child of type {1}", objectTransform.name, typeof(T));
			return children[0];
		}

		public static List<T> GetChildrenOfType<T>(Transform objectTransform) where T : Component {
			List<T> children = new List<T>();
			foreach (Transform child in objectTransform) {
				T component = child.GetComponent<T>();
				if (component != null) {
					children.Add(component);
				}
			}
			return children;
		}

		public static T FindInParent<T>(Transform t) where T : Component {
			// The starting transform is checked first, so a component on the object itself wins
			// over any ancestor. The method returns null after passing the root.
			while (t != null) {
				T component = t.GetComponent<T>();
				if (component != null) {
					return component;
				}
				t = t.parent;
			}
			return null;
		}
	}
}
