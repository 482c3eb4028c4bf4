/*
 * Base for clickable nodes on a tree screen. Init binds the plate to its TreeNodesScreen and node
 * and resets it to unselected and LOCKED. During a tutorial it holds off clicks for a few frames,
 * counted down in Update. Clicks, presses and releases are forwarded to the parent screen, and
 * subclasses override the state, selection and animation hooks.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public abstract class TreeNodePlate : UIElement
	{
		private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;

		public TreeNodePlateState State { get; protected set; }

		public bool Selected { get; protected set; }

		public GameObject Selection;
		public GameObject Locked;
		public GameObject Available;
		public GameObject Earned;

		protected TreeNodeRef _ref;

		public TreeNodeRef Ref
		{
			get { return _ref; }
		}

		private int _framesBeforeInit;
		private bool _initialized;
		private TreeNodesScreen _parent;
		private string _testName;

		public virtual void SetSelection(bool selected)
		{
			Selected = selected;
			Selection.SetActive(Selected);
		}

		public virtual void SetState(TreeNodePlateState state)
		{
			State = state;
			Locked.SetActive(State == TreeNodePlateState.LOCKED);
			Available.SetActive(State == TreeNodePlateState.AVAILABLE);
			Earned.SetActive(State == TreeNodePlateState.EARNED);
		}

		public virtual void Init(TreeNodesScreen parent, TreeNodeRef nodeRef)
		{
			_parent = parent;
			_ref = nodeRef;

			// SetSelection and SetState are virtual and run here, so _ref must already be assigned
			// for overrides that read it.
			SetSelection(false);
			SetState(TreeNodePlateState.LOCKED);

			_initialized = false;
			_framesBeforeInit = 0;
			if (TutorialProps.InProgress)
			{
				_framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
			}
		}

		protected virtual string GetName(TreeNodeRef nodeRef)
		{
			// Takes the last two characters of the id: "node07" gives "07". An id shorter than two
			// characters makes Substring throw.
			return nodeRef.id.Substring(nodeRef.id.Length - 2);
		}

		protected virtual void Update()
		{
			if (!_initialized)
			{
				// With no delay, the first Update enables clicks. With the tutorial delay of 5 the
				// counter goes 4, 3, 2, 1, 0, and clicks work from the fifth frame.
				if ((_framesBeforeInit -= 1) <= 0)
				{
					_initialized = true;
				}
			}
		}

		public virtual void PlayEarnedAnimation()
		{

		}

		public virtual void PlayUnlockedAnimation()
		{

		}

		public virtual void OnPlateClicked()
		{
			// Clicks before the countdown ends are dropped; presses and releases are always
			// forwarded.
			if (_initialized)
			{
				_parent.OnPlateClicked(this);
			}
		}

		public virtual void OnPlatePress()
		{
			_parent.OnPlatePressed(this, true);
		}

		public virtual void OnPlateRelease()
		{
			_parent.OnPlatePressed(this, false);
		}
	}
}
