/*
 * Lazily created singleton that builds and pools UIElement objects. Its GameObject survives scene
 * loads. CreateElement pops a pooled instance stored under the prefab path, or else loads and
 * instantiates the prefab, parents it under the manager and makes sure it carries the requested
 * component. RemoveElement moves an element back under the manager and either destroys it or
 * pushes it onto the stack for its prefab path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
	/**
	 * Singleton for creating and removing UI elements.
	 */
	public class UIElementManager : MonoBehaviour
	{
		static UIElementManager _instance;
		public static UIElementManager instance
		{
			get
			{
				// The first access creates the manager GameObject; later accesses return the same
				// instance.
				if (_instance == null)
				{
					Create();
				}

				return _instance;
			}
		}

		public static void Create()
		{
			Assertion.Check( _instance == null, "Error in Level.Create(), Level.Instance already set");            
			// Carries a UIPanel so that new and pooled elements parented under it belong to a
			// panel.
			GameObject gameObject = new GameObject("UIElementManager", typeof(UIElementManager), typeof(UIPanel));
			DontDestroyOnLoad(gameObject);
			gameObject.layer = LayerMask.NameToLayer("GUI");
			_instance = gameObject.GetComponent<UIElementManager>();
		}

		/// <summary>
		/// Maps a prefab path to its idle instances; a key is removed once its stack empties, so no
		/// empty stacks are kept.
		/// </summary>
		readonly Dictionary<string, Stack<UIElement>> _inactiveElements = new Dictionary<string, Stack<UIElement>>();

		public T CreateElement<T>(string elementPrefab) where T : UIElement
		{
			return CreateElement(elementPrefab, typeof(T)) as T;
		}

		public UIElement CreateElement(string elementPrefab, System.Type type)
		{
			Assertion.Check( type.IsSubclassOf( typeof(UIElement) ) || type == typeof(UIElement), "Type {0} is not a subclass of UIElement", type );
			UIElement uiElement = null;
            
			// first try to take existing element from inactiveElements container
            if (!string.IsNullOrEmpty(elementPrefab))
			{
	            Stack<UIElement> inactiveElements;
                _inactiveElements.TryGetValue(elementPrefab, out inactiveElements);
                if (inactiveElements != null && inactiveElements.Count > 0)
                {
                    uiElement = inactiveElements.Pop();
                    if (inactiveElements.Count == 0)
                    {
                        _inactiveElements.Remove(elementPrefab);
                    }
                }		
			}

	        // othewise create a new one
            if (uiElement == null)
			{
				GameObject uiElementGO = null;

				// An empty path gives a bare GameObject named after the type; RemoveElement always
				// destroys such elements, so they are never pooled.
				if (string.IsNullOrEmpty(elementPrefab))
				{
					uiElementGO = new GameObject(type.Name);
				}
				else
				{
					uiElementGO = Instantiate(Resources.Load(elementPrefab)) as GameObject;
					
					if (uiElementGO == null)
					{
						// A path that Resources cannot load fails the assertion and returns null.
						Assertion.Fail("Wrong element prefab name: {0}", elementPrefab);
						return null;
					}
				}

				uiElementGO.transform.parent = transform;
				uiElementGO.transform.Reset();
				
				// Reuses the prefab's own component of the requested type, and adds one only when
				// it is missing.
				uiElement = uiElementGO.GetComponent(type) as UIElement;
				if (uiElement == null)
				    uiElement = uiElementGO.AddComponent(type) as UIElement;
			}
			return uiElement;
		}
		
		public void RemoveElement(UIElement element)
		{
			RemoveElement(element, false);
		}

		public void RemoveElement(UIElement element, bool forceDestroy)
		{
			string elementName = element.prefabPath;
			// Returned elements are parked under the manager's transform whether they are
			// destroyed or pooled.
			if (element.transform.parent != transform)
			{
				element.transform.parent = transform;
				element.transform.Reset();
			}

			// Destroys when forced, when the element refuses caching, or when it has no pool key;
			// everything else is pooled.
			if (forceDestroy || !element.IsCached() || string.IsNullOrEmpty(elementName))
			{
				Destroy(element.gameObject);
			}
			else if (_inactiveElements.ContainsKey(elementName))
			{
				// The same instance pushed twice would later be handed out to two owners.
				Assertion.Check(!_inactiveElements[elementName].Contains(element), "Element was removed twice! Element: {0}", element.gameObject.name);
				_inactiveElements[elementName].Push(element);
			}
			else
			{
				_inactiveElements[elementName] = new Stack<UIElement>(new[] { element });
			}
		}

		public void ClearCache()
		{
			foreach (var inactiveElement in _inactiveElements)
			{
				foreach (var element in inactiveElement.Value)
				{
					// Skips entries whose objects were already destroyed elsewhere.
					if (element != null && element.gameObject != null)
					{
						Destroy(element.gameObject);
					}
				}
			}
			_inactiveElements.Clear();
		}
	}
}
