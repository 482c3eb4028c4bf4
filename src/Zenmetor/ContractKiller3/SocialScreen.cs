/*
 * Runs the social screen, whose battle log, leaderboard and GCPage tabs share one scroll view and
 * one grid. Each tab handler records a page name and calls Select, which hides every page, empties
 * the grid, resets the scroll and shows the chosen page. OnActivate captures the scroll view's
 * bottom offset, initialises the two list pages and selects the default tab on the first visit.
 */
using Analytics;
using Zenmetor.Localization;
using UnityEngine;
using zenmetor.Telbeto;
namespace Zenmetor.ContractKiller3
{
	public class SocialScreen : BaseScreen
	{
		public UIScrollView ScrollView;
		public UIGrid UIGrid;

		public NGUIControlsLibrary.TabControl TabControl;
		public NGUIControlsLibrary.TabButton SelectedButton;

		public BattleLogPage BattleLog;
		public LeaderboardsPage Leaderboards;
		public Transform GCPage;

		protected int _actionsToDo;


		private int _initialScrollViewBottomOffset;
		private GameObject _activePage;
		private string _pageName = string.Empty;

		public override string TopPanelTitle
		{
			get
			{
				return "LID_LEADER_BOARD_SCREEN_TITLE";
			}
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get
			{
				return BottomBoard.Category.Social;
			}
		}

		public override string GetScreenName()
		{
			// For example "LeaderboardSocial"; before any tab is chosen it is just "Social".
			return _pageName + "Social";
		}

		public void OnBattleLogSelected()
		{
			_pageName = "BattleLog";
			Select(BattleLog);
		}

		public void OnLeaderboardsSelected()
		{
			_pageName = "Leaderboard";
			Select(Leaderboards);
		}

		public void OnGCSelected()
		{
			_pageName = "GCLeaderboard";
			Select(GCPage);
		}

		public void OnGCTapped()
		{
			Env.achievements.ShowAchievements();
		}

		private void Select(Component page)
		{
			// The bottom offset is restored on every call, even when the page is already active.
			ScrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset;
			GameObject newActivePage = page.gameObject;

			if (_activePage != newActivePage)
			{
				// Navigation is logged only when switching from another page, not on the first
				// selection; the tab handlers set _pageName first, so the new page's name is
				// logged.
				if (_activePage != null)
				{
					Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
				}

				_activePage = newActivePage;

				BattleLog.gameObject.SetActive(false);
				Leaderboards.gameObject.SetActive(false);
				GCPage.gameObject.SetActive(false);


				// The pages share UIGrid, so the previous page's rows are removed before the new
				// page is shown.
				UIGrid.transform.DestroyChilds();

				ScrollView.ResetPosition();
				_activePage.SetActive(true);
			}
		}

		protected override void OnActivate()
		{
			_initialScrollViewBottomOffset = ScrollView.panel.bottomAnchor.absolute;

			string LeaderboardName = Env.play.GetLeaderboardName();
			
			Leaderboards.Init(LeaderboardName, "GUI/Menu/Prefabs/Social/LeaderboardPlate", Env.staticData.MaxPlayersInLeaderboard, ScrollView, UIGrid, _initialScrollViewBottomOffset);
			BattleLog.Init(ScrollView, UIGrid);
			
			GameObject gctarget = GameObject.Find("3. GCButton");
			if (gctarget != null)
			{
				gctarget.gameObject.SetActive(false);
			}
			// _activePage survives deactivation, so later visits keep the last chosen tab.
			if (_activePage == null)
			{
				TabControl.SelectItem(SelectedButton, true);				
			}
		}
	}
}
