/*
 * Builds a screen of plates, one for each tree node, and keeps their position, state and selection
 * in step with game data supplied by subclasses. Populate removes any existing plates, takes the
 * nodes with no parents from GetRefs as roots, creates plates level by level through their
 * children, then positions and styles every plate and clears the selection. Subclasses provide the
 * node list, the coordinates, the earned and locked checks, and a hook that runs after each
 * selection change. All selection goes through SetSelection, which flags the plates, raises
 * SelectionChangedEvent, and then calls OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using JetBrains.Annotations;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[UsedImplicitly]
	public abstract class TreeNodesScreen : BaseScreen
	{
		public TreeNodePlate NodePlatePrefab;
		public Transform NodesParent;
		public UIScrollView ScrollView;

		private IReference _reference;
		protected List<TreeNodePlate> _plates = new List<TreeNodePlate>();

		public event Action SelectionChangedEvent;

		public void ForEachPlate(Action<TreeNodePlate> action)
		{
			foreach (TreeNodePlate plate in _plates)
			{
				action(plate);
			}
		}

		public virtual void OnPlateClicked(TreeNodePlate plate)
		{
			SetSelection(plate);
		}

		public virtual void OnPlatePressed(TreeNodePlate plate, bool pressed)
		{
		}

		protected virtual void Populate()
		{
			ClearAll();

			List<TreeNodeRef> rootsNodeRefs = GetRootNodeRefs();
			// A graph with no parentless node, such as an empty list or a cycle, fails here before
			// any plate is built.
			Assertion.Check(rootsNodeRefs.Count > 0, "Cannot find root TreeNodeRef");

			CreatePlates(rootsNodeRefs);
			UpdatePlates();
			SetSelection(null);
		}

		protected void ClearAll()
		{
			foreach (TreeNodePlate plate in _plates)
			{
				DestroyPlate(plate);
			}
			_plates.Clear();
		}

		protected abstract void OnSelectionChanged(TreeNodePlate selectedPlate);
		protected abstract bool IsRefEarned(string id);
		protected abstract bool IsRefLocked(string id);
		protected abstract Vector3 GetNodeCoords(TreeNodeRef nodeRef);
		protected abstract List<TreeNodeRef> GetRefs();

		private void OnDestroy()
		{
			// Drops all subscribers so that a destroyed screen keeps no handlers.
			SelectionChangedEvent = null;
		}

		protected virtual void CreatePlates(IEnumerable<TreeNodeRef> refs)
		{
			// The set holds each child only once. If A and B are both parents of C, C is queued a
			// single time.
			HashSet<TreeNodeRef> children = new HashSet<TreeNodeRef>();
			foreach (TreeNodeRef nodeRef in refs)
			{
				// A node that already has a plate is skipped, and its children are not queued
				// again. Recursion ends when a level adds no new children.
				TreeNodePlate plate = _plates.Find(p => p.Ref == nodeRef);

				if (plate == null)
				{
					CreatePlate(nodeRef);

					foreach (TreeNodeRef childRef in nodeRef.Children)
					{
						children.Add(childRef);
					}
				}
			}

			if (children.Count > 0)
			{
				CreatePlates(children);
			}
		}

		protected virtual TreeNodePlate CreatePlate(TreeNodeRef nodeRef)
		{
			TreeNodePlate plate = Instantiate(NodePlatePrefab) as TreeNodePlate;
			Utils.PlaceUnder(plate.gameObject, NodesParent);

			plate.Init(this, nodeRef);
			_plates.Add(plate);

			return plate;
		}

		protected virtual void DestroyPlate(TreeNodePlate plate)
		{
			Destroy(plate.gameObject);
		}

		#region Utils

		protected IReference Reference
		{
			get
			{
				// Cached on first access, so Env.play.reference is read once for each screen
				// instance.
				if (_reference == null)
				{
					_reference = Env.play.reference;
				}
				return _reference;
			}
		}

		#endregion

		#region Privates

		protected void SetSelection(TreeNodePlate selectedPlate)
		{
			foreach (TreeNodePlate plate in _plates)
			{
				// Only the plate equal to the argument is selected, so passing null clears every
				// plate.
				plate.SetSelection(plate == selectedPlate);
			}

			LangUtils.InvokeEvent(SelectionChangedEvent);
			OnSelectionChanged(selectedPlate);
		}

		protected virtual void UpdatePlates()
		{
			foreach (TreeNodePlate plate in _plates)
			{
				plate.transform.localPosition = GetNodeCoords(plate.Ref);

				if (IsRefEarned(plate.Ref.id))
				{
					// The earned animation plays only on a change from AVAILABLE. A plate going
					// from LOCKED straight to EARNED, or already EARNED, changes state silently.
					bool playAnimation = plate.State == TreeNodePlateState.AVAILABLE;
					plate.SetState(TreeNodePlateState.EARNED);
					if (playAnimation)
					{
						plate.PlayEarnedAnimation();
					}
				}
				else if (IsRefLocked(plate.Ref.id))
				{
					plate.SetState(TreeNodePlateState.LOCKED);
				}
				else
				{
					// In the same way, the unlock animation plays only on a change from LOCKED to
					// AVAILABLE.
					bool playAnimation = plate.State == TreeNodePlateState.LOCKED;
					plate.SetState(TreeNodePlateState.AVAILABLE);
					if (playAnimation)
					{
						plate.PlayUnlockedAnimation();
					}
				}

				plate.gameObject.SetActive(false);
				plate.gameObject.SetActive(true);
			}
		}

		private List<TreeNodeRef> GetRootNodeRefs()
		{
			return GetRefs().FindAll(node => node.Parents.Count == 0);
		}

		#endregion
	}
}
