/*
 * Base component for pooled UI pieces that form a parent–child tree. Create gets an instance from
 * UIElementManager, records its prefab path as the pool key and activates it. The GameObject is
 * active only while the element is activated and not hidden. Remove tears down the subtree and
 * temporary components, leaves the parent, sends OnDeactivate and hands the object back to the
 * manager for pooling or destruction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class UIElement : MonoBehaviour {

		private bool _isActivated;
		private bool _hidden;

		/// <summary>
		/// Direct children only; each entry's parent field points back to this element.
		/// </summary>
		private List<UIElement> _childs = new List<UIElement>();
		private Transform _transform;

		/// <summary>
		/// Components added at run time that Remove destroys, so a pooled object comes back without
		/// them.
		/// </summary>
		private List<Component> _tempComponents = new List<Component>();

		public static UIElementManager manager { get { return UIElementManager.instance; } }

		private UIElement parent { get; set; }
		/// <summary>
		/// Pool key used by UIElementManager; when it is null or empty, the manager destroys the
		/// element instead of reusing it.
		/// </summary>
		public string prefabPath { get; private set; }

		public virtual bool IsCached()
		{
			return true;
		}

		public void DisableCaching()
		{
			// Clearing the key makes the next Remove destroy the object rather than pool it.
			prefabPath = null;
		}

		protected virtual void OnActivate() {}
		protected virtual void OnDeactivate() {}

		public bool isActivated {
			get { return _isActivated; }
			private set {
				_isActivated = value;
				RefreshActivity();
			}
		}

		public bool hidden {
			get { return _hidden; }
			set
			{
				_hidden = value;
				RefreshActivity();
			}
		}

		protected virtual bool IsActive()
		{
			return isActivated && !hidden;
		}

		protected void RefreshActivity()
		{
			gameObject.SetActive(IsActive());
		}

		public static T Create<T>() where T : UIElement {
			// Uses the type's name as the Resources path, so the prefab must be named after the
			// class.
			return Create<T>(typeof(T).Name);
		}

		public static T Create<T>(string elementPrefab ) where T : UIElement {
			T element = UIElementManager.instance.CreateElement<T>(elementPrefab);
			element.prefabPath = elementPrefab;
			element.parent = null;
			// Activation happens before OnActivate is sent.
			element.isActivated = true;
			element.gameObject.SendMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
			return element;
		}

		public virtual void Remove()
		{
			foreach( UIElement element in _childs )
			{
				// Clearing parent first keeps the child's Remove from calling DetachElement, which
				// would change _childs while this foreach is running.
				element.parent = null;
				element.Remove();
			}

			_childs.Clear();

			// Entries are taken from the front until the list is empty; entries that are already
			// destroyed are skipped.
			while(_tempComponents.Count > 0)
			{
				if (_tempComponents[0] != null)
				{
					Destroy(_tempComponents[0]);
				}
				_tempComponents.RemoveAt(0);
			}

			if (parent != null)
			{
				parent.DetachElement(this);
			}

			// Guards against sending OnDeactivate twice.
			if(isActivated)
			{
				gameObject.SendMessage("OnDeactivate", SendMessageOptions.DontRequireReceiver);
				isActivated = false;
			}

			UIElementManager.instance.RemoveElement(this);
		}

		public void AttachElement(UIElement element)
		{
			Assertion.Check(element != null, "Adding null element to " + gameObject.name);
			// An element that already has a parent is detached from it first, so it belongs to at
			// most one parent.
			if (element.parent != null)
			{
				element.parent.DetachElement(element);
			}
			Assertion.Check( !_childs.Contains(element), "Adding element that already added. Element: {0} , this: {1}", element.gameObject.name, gameObject.name);
			_childs.Add( element );
			element.parent = this;
		}

		public T AttachElement<T>(string prefabPath, Transform parent) where T : UIElement
		{
			T element = AttachElement<T>(prefabPath);
			element.cachedTransform.parent = parent;
			element.cachedTransform.Reset();
			return element;
		}

		public T AttachElement<T>(string prefabPath) where T : UIElement
		{
			T element = UIElement.Create<T>(prefabPath);
			AttachElement(element);
			return element;
		}

		public T AttachElement<T>() where T : UIElement
		{
			return AttachElement<T>(typeof(T).Name);
		}

		public T AttachElement<T>(Transform parent) where T : UIElement
		{
			return AttachElement<T>(typeof(T).Name, parent);
		}

		public T AttachPrefab<T>(string prefabPath, Transform parent) where T : UnityEngine.Component
		{
			// Creates a plain UIElement from the prefab and returns its component T, which may be
			// null when the prefab lacks one.
			return AttachElement<UIElement>(prefabPath, parent).GetComponent<T>() ;
		}

		public void DetachElement(UIElement element)
		{
			Assertion.Check( _childs.Contains(element), "Removing element doesn't exist. Element: {0} , this: {1}", element.gameObject.name, gameObject.name);
			_childs.Remove( element );
			element.parent = null;
		}

		public T AddTempComponent<T>() where T : Component
		{
			T comp = gameObject.AddComponent<T>();
			RegisterTempComponent(comp);
			return comp;
		}

		public void RegisterTempComponent(Component c)
		{
			_tempComponents.Add(c);
		}

		public Transform cachedTransform
		{
			get
			{
				// Looks up the transform once and then reuses the stored reference.
				if( _transform == null )
				{
					_transform = base.transform;
				}

				return _transform;
			}
		}
	}
}
