/*
 * Horizontal strip of chapter plates, one per ChapterRef in ascending order, inside an NGUI scroll
 * view driven by a tab control. Awake builds the plates, stretches the clip region to the screen
 * width and registers each plate as a tab; it must run before Show, Hide or Select use
 * _tabControl. Tab selection goes through the private Select, which passes the chosen chapter to
 * the callback from Init and scrolls it into view. Show and Hide slide the panel between its
 * resting position and 200 units above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ChapterSelectionPanel : MonoBehaviour
	{
		public UIScrollView ScrollView;
		public UIGrid Grid;
		public UIScrollBar ScrollBar;
		public GameObject LeftArrow;
		public GameObject RightArrow;


		private readonly List<ChapterSelectionPlate> _plates=new List<ChapterSelectionPlate>();
		private Action<ChapterRef> _onSelectionChanged;
		private bool _isShown;
		private Vector3 _localPos;
		private NGUIControlsLibrary.TabButton _selectedButton;
		private NGUIControlsLibrary.TabControl _tabControl;
		private ScrollViewAutoScroll _autoScroll;

		/// <summary>
		/// Start and end point of the slide animations, based on the position captured in Awake.
		/// </summary>
		private Vector3 offScreenPos{get{return _localPos+new Vector3(0,200,0);}}

		/// <summary>
		/// Selects the tab whose plate holds this exact chapter; an unmatched chapter changes
		/// nothing.
		/// </summary>
		public void Select(ChapterRef chapter)
		{
			foreach(var plate in _plates)
			{
				if(plate.Chapter==chapter)
				{
					_tabControl.SelectItem(plate.gameObject.GetComponent<NGUIControlsLibrary.TabButton>(),true,true);
					return;
				}
			}
		}

		public void Refresh()
		{
			_plates.ForEach(p=>p.Refresh());
		}

		public void Init(Action<ChapterRef> onSelectionChanged)
		{
			_onSelectionChanged=onSelectionChanged;
			_plates.ForEach(p=>p.Refresh());
			Show(0.5f);
		}
		public void Show(){Show(0);}
		public void Show(float delay)
		{
			// The _isShown flag makes repeated Show or Hide calls no-ops, and the tab control is
			// enabled only while shown.
			if(!_isShown)
			{
				gameObject.SetActive(true);
				gameObject.AddMissingComponent<UIAnimationMoveAbsolute>().Setup(offScreenPos,_localPos,delay,0.5f,
					Interpolators.EasingType.CircularOut).ForcePlay(null);
				_isShown=true;
				_tabControl.IsEnabled=true;
			}
		}

		public void Hide()
		{
			if(_isShown)
			{
				// The object is deactivated only when the slide-out finishes, so the animation
				// stays visible.
				gameObject.AddMissingComponent<UIAnimationMoveAbsolute>().Setup(_localPos,offScreenPos,0,0.5f,
					Interpolators.EasingType.Linear).ForcePlay(()=>gameObject.SetActive(false));
				_isShown=false;
				_tabControl.IsEnabled=false;
			}
		}

		void Awake()
		{
			// Captured before any animation moves the panel, since both slide positions derive
			// from it.
			_localPos=transform.localPosition;
			var panel=ScrollView.GetComponent<UIPanel>();
			var clipRegion= panel.baseClipRegion;
			clipRegion.z=Utils.GetWidth();
			panel.baseClipRegion= clipRegion;

			Transform t = Grid.transform;
			Vector3 pos = t.localPosition;
			// Shifts the grid so its first cell starts at the left edge, e.g. cellWidth 400 and
			// width 1280 give x = -440, i.e. -640 + 200.
			pos.x = (Grid.cellWidth - Utils.GetWidth()) / 2f;
			t.localPosition = pos;

			_tabControl=Grid.GetComponent<NGUIControlsLibrary.TabControl>();
			// Tab selections are forwarded to the private Select overload below.
			_tabControl.OnSelected+=Select;
			var chapters=Env.play.reference.GetAll<ChapterRef>().OrderBy(c=>c.order);
			foreach(var chapter in chapters)
			{
				GameObject plateGo = Utils.LoadAndInstantiate(ChapterSelectionPlate.PREFAB_PATH);
				plateGo.PlaceUnderAndApplyLayer(t);
				ChapterSelectionPlate plate=plateGo.GetComponent<ChapterSelectionPlate>();
				_plates.Add(plate);
				plate.Init(chapter);
				plate.GetComponent<UIDragScrollView>().scrollView=ScrollView;
				var tabButton=plateGo.GetComponent<NGUIControlsLibrary.TabButton>();
				_tabControl.AddButton(tabButton);
			}

			Grid.Reposition();
			ScrollView.ResetPosition();
			_autoScroll=ScrollView.GetComponent<ScrollViewAutoScroll>();
		}

		public void OnScrolled()
		{
			// The scroll bar runs from 0 at the start to 1 at the end, so each arrow shows only
			// while there is more to scroll that way.
			LeftArrow.SetActive(ScrollBar.value>0);
			RightArrow.SetActive(ScrollBar.value<1);
		}

		void Select(NGUIControlsLibrary.TabButton button)
		{
			// A null button reports a null chapter and skips auto-scrolling.
			ChapterRef chapter = button!=null?button.gameObject.GetComponent<ChapterSelectionPlate>().Chapter:null;
			_onSelectionChanged.InvokeEvent(chapter);
			if(button!=null)
				_autoScroll.ScrollTo(button.transform);
			ScrollView.UpdateScrollbars(true);
		}
	}
}
