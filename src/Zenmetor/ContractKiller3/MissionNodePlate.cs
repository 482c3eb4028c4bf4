/*
 * Drives one mission node on the campaign map. Missions are added to and removed from the node,
 * and the node keeps the one with the lowest order_number as its current mission. From that
 * mission it builds the icon, the key-mission badge and a stack counter that shows only when more
 * than one mission is queued. Visibility depends on three things together: the IsShown flag, the
 * _isHidden flag and whether any missions remain. Scale and alpha animations run through a shared
 * UIAnimationList that each Play method clears first. When a shown plate is outside the visible
 * viewport band, an edge marker on the parent screen points toward it, and a reset countdown is
 * refreshed from LateUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using Zenmetor.SoundManager;
using static Zenmetor.UIAnimation.Interpolators;
using Zenmetor.Localization;
using DLC;


namespace Zenmetor.ContractKiller3
{
	public class MissionNodePlate : TreeNodePlate
	{
		public Transform IconContainer;
		public GameObject RecommendedLabel;
		public LabelLocalization TimerLabel;
		public Transform StackIcon;
		public LabelLocalization StackLabel;
		public Transform DistanceTypeIcon;
		public UIWidget DistanceTypeBG;
		public GameObject LongDistanceIcon;
		public GameObject ShortDistanceIcon;
		public GameObject KeyBlock;
		public UIAnimationAutoPlay KeyBlockAnimations;
		public LabelLocalization KeyLabel;
		public Transform KeyIconOffset;

		public bool IsPVP { get; set; }
		public bool CanBeSelected { get { return CurrentMission != null; } }
		public bool IsShown { get; private set; }
		public bool IsKeyMission { get; private set; }

		/// <summary>
		/// Holds the animations of the current play sequence. Every Play method clears it before
		/// adding new ones so that sequences do not overlap, and IsAnimating reads it.
		/// </summary>
		private UIAnimationList _animations = new UIAnimationList(4);
		private List<MissionRef> _missions = new List<MissionRef>();

		private GameObject _marker;
		private UIWidget _markerRestrictionWidget;
		
		private Vector3 _nodeSize;
		private float _paddingTop;
		private float _paddingBottom;
		
		private bool _isHidden;
		
		private UIPanel _panel;
		private int _panelDefaultDepth;

		private PVECampaignScreen _campaignScreen;

		/// <summary>
		/// Gates UpdateTimer in LateUpdate through DoEvery(1.0f) so that the countdown text is not
		/// rebuilt on every frame.
		/// </summary>
		private DoRarely _timerDoRarely = new DoRarely();

		public override void Init (TreeNodesScreen parent, TreeNodeRef nodeRef)
		{
			base.Init (parent, nodeRef);
			
			_campaignScreen = parent as PVECampaignScreen;

			// Hide until requested
			RecommendedLabel.SetActive(false);
			KeyBlock.SetActive(false);
			
			// The marker is parented to the screen, not to this plate, so it stays active while
			// the plate itself is deactivated. For the same reason OnDestroy has to destroy it
			// explicitly.
			_marker = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/MissionNodeMarker");
			_marker.transform.parent = parent.transform;
			_marker.transform.localScale = Vector3.one;
			_marker.SetActive(false);
			
			UpdateState();
		}

		public override void SetState (TreeNodePlateState state)
		{
			State = state;
			_panel.alpha = State == TreeNodePlateState.Owned ? 0.3f : 1.0f;
			// Captures the panel's depth each time the state is set; UpdateIcon later derives the
			// key and non-key depths from this stored value.
			_panelDefaultDepth = _panel.depth;
		}
		
		public override void SetSelection(bool selected)
		{
			Selected = selected;
			TweenScale.Begin(gameObject, 0.1f,  Vector2.one * currentScale).method = UITweener.Method.EaseInOut;
			if (Selection != null)
				Selection.SetActive(Selected);
		}

		public void SetRecommended()
		{
		}

		public void SetMarkerRestrictionWidget(UIWidget widget)
		{
			_markerRestrictionWidget = widget;
		}
		
		public void SetShown(bool shown)
		{
			// The show animation should play only on a false-to-true transition, so the previous
			// value is kept before it is overwritten.
			bool wasShown = IsShown;
			IsShown = shown;
			
			RefreshVisibility();

			// The pop-in is skipped while the screen reorganizes, so repositioned plates just
			// appear.
			if (IsShown && !wasShown && !_campaignScreen.IsReorganizing)
				PlayShow();
			
			// Once the plate is deactivated its LateUpdate stops running, so the marker is updated
			// here to switch it off instead of leaving it stranded on screen.
			if (!IsShown)
				UpdateMarker();
		}
		
		public void AddMission(MissionRef mission)
		{
			_missions.Add(mission);
			UpdateState();
		}
		
		public void RemoveMission(MissionRef mission)
		{
			_missions.Remove(mission);
			UpdateState();
		}

		public bool HasMission(MissionRef mission)
		{
			return _missions.Contains(mission);
		}

		public IEnumerable<MissionRef> Missions { get { return _missions; } }

		public MissionRef CurrentMission { get; private set; }
		public ChapterRef Chapter { get;  set; }

		public void Hide() 
		{
			_isHidden = true;
			RefreshVisibility();
		}
		
		public void Show()
		{
			_isHidden = false;
			RefreshVisibility();
		}
		
		public void PlayAppear()
		{
			// With a stack, only the counter animates: if AddMission has already made the count 3,
			// the label goes from "2" to "3", and the plate does not pop in again.
			if (GetMissionsCount() > 1)
				PlayCounterChange(-1, 0);
			else
				PlayAppearFull();
			Zenmetor.SoundManager.SoundManager.Instance.GetEffect("map_icon").Play();
		}

		void PlayAppearFull()
		{
			_animations.Clear ();
				
			// Show clears _isHidden so that the animations can run even if the plate was hidden
			// before.
			Show();
			
			_animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(5.0f, currentScale, 0.0f, 0.35f, EasingType.CircularOut).Play());
			_animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(0.0f, 1.0f, 0.0f, 0.2f, EasingType.Linear).Play());

			if (IsKeyMission && IsShown)
			{
				KeyBlock.SetActive(true);
				// The key block is turned off again when its longest animation finishes, so the
				// badge only flashes during the appearance.
				KeyBlockAnimations.collectedAnimations.GetLongest().onFinish = () => { KeyBlock.SetActive(false); };
				KeyBlockAnimations.Play();
			}
		}
		
		public void PlayDisappear() 
		{
			// The deltas (0, -1) assume the mission has not been removed yet. With 3 missions the
			// label shows "3" and then "2".
			if (GetMissionsCount() > 1)
				PlayCounterChange(0, -1);
			else
				PlayDisappearFull();
		}
		
		void PlayDisappearFull()
		{
			_animations.Clear ();
				
			Show();
			
			_animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(currentScale, 0.2f, 0.0f, 0.35f, EasingType.CircularIn).Play());
			_animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(1.0f, 0.0f, 0.0f, 0.35f, EasingType.Linear).Play());
			// Hide runs once the longest animation ends, so the plate deactivates only after it
			// has faded out.
			_animations.GetLongest().SetOnFinish(Hide);
		}
		
		public void PlayCompletion() 
		{
			if (GetMissionsCount() > 1)
				PlayCounterChange(0, -1);
			else
				PlayCompletionFull();
		}
		
		void PlayCompletionFull()
		{
			_animations.Clear ();
				
			Show();
			
			_animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(currentScale, 0.2f, 0.0f, 0.5f, EasingType.BounceInOut).Play());
			_animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(1.0f, 0.0f, 0.0f, 0.5f, EasingType.Linear).Play());
			_animations.GetLongest().SetOnFinish(Hide);
		}
		
		void PlayCounterChange(int deltaFrom, int deltaTo)
		{
			_animations.Clear ();
				
			Show();

			// Both texts are computed from the count at call time. The label switches from
			// textFrom to textTo through an animation event while the scale bounce plays.
			string textFrom = (GetMissionsCount() + deltaFrom).ToString();
			string textTo = (GetMissionsCount() + deltaTo).ToString();
			
			StackLabel.nonLocalizedText = textFrom;			
			_animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(currentScale, 0.2f, 0.0f, 0.5f, EasingType.BounceInOut).SetLoopParameters(true, false).Play());
			_animations.Add(gameObject.AddComponent<UIAnimationEvents>().AddEvent(1.0f, () => { StackLabel.nonLocalizedText = textTo; }).Setup(0.0f, 0.3f, EasingType.Linear).Play());
		}

		void PlayShow()
		{
			_animations.Clear ();
				
			Show();

			_animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(5.0f, currentScale, 0.0f, 0.35f, EasingType.CircularOut).Play());
			_animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>().Setup(0.0f, 1.0f, 0.0f, 0.2f, EasingType.Linear).Play());
		}
		
		public bool IsAnimating()
		{
			// Returns false whenever the plate is not shown, no matter what the animation lists
			// contain.
			return IsShown && (_animations.IsPlaying() || KeyBlockAnimations.IsPlaying());
		}
		
		public override void OnPlateClicked ()
		{
			base.OnPlateClicked ();
		}
	
		public override void OnPlatePress ()
		{
			// The press shrink to 87% is skipped while animations play, so the tween does not
			// fight the animated scale.
			if (!IsAnimating())
				TweenScale.Begin(gameObject, 0.1f, Vector2.one * currentScale * 0.87f).method = UITweener.Method.EaseInOut;
			base.OnPlatePress ();
		}
		
		public override void OnPlateRelease ()
		{
			if (!IsAnimating())
				TweenScale.Begin(gameObject, 0.1f, Vector2.one * currentScale).method = UITweener.Method.EaseInOut;
			base.OnPlateRelease ();
		}

		float currentScale
		{
			// Selected plates rest at 1.33× scale, and every scale tween and animation targets
			// this value.
			get
			{ return Selected ? 1.33f : 1.0f; }
		}

		bool PlateIsVisible()
		{
			// The viewport corners are taken at the position minus and plus the full collider size
			// recorded in Start.
			Vector3 topLeft = Camera.main.WorldToViewportPoint(transform.position - _nodeSize);
			Vector3 bottomRight = Camera.main.WorldToViewportPoint(transform.position + _nodeSize);

			// Counts as visible when the span overlaps the viewport horizontally and overlaps the
			// vertical band between _paddingBottom and 1 - _paddingTop.
			return bottomRight.x >= 0 && topLeft.x <= 1 && bottomRight.y >= _paddingBottom && topLeft.y <= 1 - _paddingTop;
		}

		void UpdateMarker()
		{
			if (!IsShown || PlateIsVisible())
			{
				_marker.SetActive(false);
			} 
			else
			{
				// Paddings are recomputed only when the marker goes from hidden to shown, not on
				// every frame it stays visible.
				if (!_marker.activeSelf)
					RecalculatePaddings();

				UpdateMarkerPosition();
				_marker.SetActive(true);
			}
		}

		void UpdateMarkerPosition()
		{
			Vector3 onscreen = Camera.main.WorldToViewportPoint(transform.position);

			// Clamps the plate's viewport point into the allowed band, so the marker sits at the
			// nearest edge of the unobstructed area.
			onscreen.x = Mathf.Clamp(onscreen.x, 0, 1);
			onscreen.y = Mathf.Clamp(onscreen.y, _paddingBottom, 1 - _paddingTop);

			_marker.transform.position = Camera.main.ViewportToWorldPoint(onscreen);

			Vector3 dir = (transform.position - _marker.transform.position).normalized;
			// Rotates the marker's up axis to point from the marker toward the plate.
			_marker.transform.localRotation = Quaternion.FromToRotation(Vector3.up, dir);
		}

		static bool IsIconForMission(MissionIconRef icon, MissionRef mission)
		{
			// Each filter that has no value, or an empty id list, acts as a wildcard. An icon with
			// no filters therefore matches every mission.
			if (icon.mission_type_parsed.HasValue && icon.mission_type_parsed.Value != mission.mission_type)
				return false;
			
			if (icon.weapon_type_parsed.HasValue && icon.weapon_type_parsed.Value != mission.weapon_required)
				return false;
			
			if (icon.mission_ids != null && icon.mission_ids.Count > 0 && !icon.mission_ids.Contains(mission.id))
				return false;
			
			return true;
		}

		public void UpdateIcon()
		{
			IconContainer.DestroyChilds();
			KeyIconOffset.DestroyChilds();

			MissionRef mission = CurrentMission;
			
			if (mission == null) return;

			List<MissionIconRef> icons = Env.play.reference.GetAll<MissionIconRef>();
			
			// OrderBy sorts ascending, so LastOrDefault picks the highest priority. Among equal
			// priorities it picks the last in list order, because OrderBy is stable.
			MissionIconRef icon = icons
				.Where(i => IsIconForMission(i, mission))
				.OrderBy(i => i.priority)
				.LastOrDefault();
			
			if (icon != null)
			{
				GameObject iconObj = Utils.LoadAndInstantiate(icon.prefab_path);
				iconObj.PlaceUnder(IconContainer);
				MissionIcon iconComponent = iconObj.GetComponent<MissionIcon>();
				if (iconComponent != null)
				{
					bool missionRequirementsMet = Env.play.rules.IsMissionRequirementsMet(CurrentMission.id);
					if (!missionRequirementsMet)
					{
						iconComponent.SetUnavailable();
					}

					// Random delays desynchronize the idle animations of different plates.
					iconComponent.AnimationsDelay += UnityEngine.Random.Range(0f, 2f);

					if (iconComponent.DistanceIconOffset != null)
					{
						bool isLong = mission.weapon_required == WeaponType.Sniper;
						LongDistanceIcon.SetActive(isLong);
						ShortDistanceIcon.SetActive(!isLong);
						
						DistanceTypeBG.color = iconComponent.DistanceIconBGColor;
						DistanceTypeIcon.transform.localPosition = iconComponent.DistanceIconOffset.localPosition;
					}
					else
					{
						DistanceTypeIcon.gameObject.SetActive(false);
					}

					if (iconComponent.StackIconOffset != null)
					{
						StackIcon.localPosition = iconComponent.StackIconOffset.localPosition;
					}

					iconComponent.SetWeaponType(mission.weapon_required);

					// Boss and story missions are key missions. They are demoted when asset
					// bundles are in use and the chapter's bundle is not up to date, or when the
					// chapter is a promo.
					IsKeyMission = mission.mission_type == MissionType.boss || mission.mission_type == MissionType.story;

					if (IsKeyMission)
					{
						if ((Env.props.UseAssetBundles && (mission.chapter_ref.GetStatus() != AssetBundlePack.Status.UpToDate)) 
						    || (mission.chapter_ref.Get_promo()))
						{
							IsKeyMission = false;
						}
					}

					if (IsKeyMission)
					{
						string text;
						if (mission.mission_type == MissionType.boss)
							text = Strings.GetString("LID_BOSS_LOCATED");
						else
							text = Strings.GetString("LID_INTEL_LOCATED");
						
						UIAnimationPresets.SetTextAndAnimate(KeyLabel, text, 0.7f, 0.7f, 0.7f);

						string iconPrefabPath = mission.icon_prefab_path_briefing;
						if (!string.IsNullOrEmpty(iconPrefabPath))
						{
							GameObject icon2 = Utils.LoadAndInstantiate(iconPrefabPath);
							icon2.PlaceUnder(KeyIconOffset);
							Array.ForEach(icon2.GetComponentsInChildren<UIWidget>(true), w => { w.depth = 13; });
						}

					}

					// Non-key plates are drawn one depth below the value captured in SetState, so
					// key plates render above them.
					_panel.depth = IsKeyMission ? _panelDefaultDepth : _panelDefaultDepth - 1; 
				}
				
				float delayRandom = UnityEngine.Random.Range(0.0f, 1.5f);
				Array.ForEach(iconObj.GetComponentsInChildren<Zenmetor.UIAnimation.UIAnimation>(true), a => { a.delayBeforeStart += delayRandom; a.lod = 1; });
			}
		}

		void UpdateTimer()
		{
			if (CurrentMission == null)
				return;

			DateTime timeToReset = Env.play.GetTimeWhenMissionResets(CurrentMission);
			DateTime now = Env.serverTime.UtcNow;

			// The timer is hidden while the screen reorganizes, and once the reset time has
			// passed.
			if (_campaignScreen.IsReorganizing || now > timeToReset)
			{
				TimerLabel.gameObject.SetActive(false);
				return;
			}

			TimerLabel.gameObject.SetActive(true);

			TimeSpan diff = timeToReset - now;		
			// The text is hh:mm:ss built from the Hours, Minutes and Seconds components of the
			// remaining span.
			TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", diff.Hours, diff.Minutes, diff.Seconds);
		}

		void UpdateState()
		{
			// The current mission is the one with the lowest order_number, and null when the list
			// is empty. The icon is rebuilt only when that choice changes.
			MissionRef mission = _missions.OrderBy(m => m.order_number).FirstOrDefault();

			if (CurrentMission != mission)
			{
				CurrentMission = mission;
				UpdateIcon();
			}

			RefreshVisibility();
			
			if (CurrentMission != null)
			{
				int missionsCount = GetMissionsCount();
				StackLabel.nonLocalizedText = missionsCount.ToString();
				// The counter's parent object is shown only for stacks: with 2 missions it shows
				// "2", with 1 it is hidden.
				StackLabel.transform.parent.gameObject.SetActive(missionsCount > 1);
			}
		}
		
		int GetMissionsCount()
		{
			return _missions.Count;
		}
		
		void RefreshVisibility()
		{
			// Active only when all three hold: shown, not hidden, and at least one mission
			// present.
			gameObject.SetActive(IsShown && !_isHidden && GetMissionsCount() > 0);	
		}

		void RecalculatePaddings()
		{
			float panelOffset = _markerRestrictionWidget.transform.localPosition.y;
			// Uses the widget's top and bottom sides (indices 1 and 3) relative to its own
			// transform, shifted by its local y offset.
			Vector3[] widgetSizes = _markerRestrictionWidget.GetSides(_markerRestrictionWidget.transform);

			int screenHeight = Utils.GetHeight();

			// The pixel offsets from the screen center are converted to viewport fractions. With a
			// 1000 px height, offset 0 and sides at +400 and -400, both paddings come to 0.1.
			_paddingBottom = 0.5f + (panelOffset + widgetSizes[3].y) / screenHeight;
			_paddingTop = 0.5f - (panelOffset + widgetSizes[1].y) / screenHeight;
		}

		void Awake()
		{
			_panel = GetComponent<UIPanel>();
		}
		
		void Start()
		{
			_nodeSize = collider.bounds.size;
			// The restriction widget must have been assigned before Start, because
			// RecalculatePaddings reads it.
			Assertion.Check(_markerRestrictionWidget != null);
		}

		void LateUpdate()
		{
			UpdateMarker();

			if (_timerDoRarely.DoEvery(1.0f))
				UpdateTimer();
		}

		void OnDestroy ()
		{
			DestroyImmediate(_marker);
		}
	}
}
