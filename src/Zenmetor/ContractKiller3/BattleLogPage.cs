/*
 * Shows one page of battle-log mail. Enabling the page requests page 0, and the reply is sorted
 * newest first and turned into attack and defense plates. Brag mails are attached to the defenses
 * they answer, and the plates are stacked once the frame ends. Init must supply the scroll view
 * and grid before the object is enabled, because GetMail uses both. Revenge taps check energy and
 * ask the server for the opponent, then either open the matchup screen or report that revenge is
 * not possible.
 */
using System.Collections.Generic;

using zenmetor.Telbeto;
using Zenmetor.JSON;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class BattleLogPage : UnityEngine.MonoBehaviour
	{
		public UnityEngine.GameObject loadingPlate;
		public UnityEngine.GameObject errorPlate;
		public UnityEngine.GameObject pagesSwitch;
		public UnityEngine.GameObject nextPage;
		public UnityEngine.GameObject prevPage;
		public LabelLocalization pagesLabel;

		/// <summary>
		/// Bottom anchor offset applied to the scroll panel each time a page of plates has been
		/// built.
		/// </summary>
		public int ScrollBottomOffset = 0;
		
		UIScrollView _scrollView;
		UIGrid _uiGrid;

		/// <summary>
		/// Zero-based index of the page last requested; the page buttons step from it.
		/// </summary>
		int _page;
		
		void OnEnable()
		{
			GetMail(0);
		}

		void OnDestroy()
		{
		}

		public void Init(UIScrollView scrollView, UIGrid uiGrid)
		{
			_scrollView = scrollView;
			_uiGrid = uiGrid;
		}

		public static void AddBragMessages(List<DefenseLogPlate> defensePlates, List<MailMessage> bragMessagesList)
		{
			// Cancel if brags are disabled
			if (!Env.play.rules.gameState.gameSettingsData.BraggingEnabled)
			{
				return;
			}

			// Works on a copy so each defense plate takes at most one brag. Because messages
			// arrive sorted newest first, the newest matching brag wins and later ones for the
			// same defense find no plate.
			List<DefenseLogPlate> threads = new List<DefenseLogPlate>(defensePlates);

			foreach (MailMessage mail in bragMessagesList)
			{
				DefenseBragBody body = JSONCodec.Decode<DefenseBragBody>(mail.body);
				var plateToReplyTo = threads.Find(p => p.Message.id == body.defenseMailId);

				if (plateToReplyTo != null)
				{					
					plateToReplyTo.SetBragText(body.text);
					threads.Remove(plateToReplyTo);
				}
			}

			// Lost defenses that received no brag show the nothing text and expand to full height.
			// Won ones stay compact with no brag section.
			string nothing = Strings.GetString("LID_NOTHING");
			foreach (var defense in threads)
			{
				if (!defense.DefenseWon)
				{
					defense.SetBragText(nothing);
				}
			}
		}

		public static void RepositionLogPlates(IEnumerable<BaseLogPlate> plates)
		{
			// Stacks plates top down with a 10 unit gap, placing each by its centre. An 80 high
			// plate followed by a 160 high one sit at -40 and -170, leaving pos at -260.
			float pos = 0;
			foreach (var plate in plates)
			{
				// reposition
				float height = plate.GetHeight() * plate.transform.localScale.y;
				plate.transform.SetLocalPosition(0, pos - height / 2, 0);
				pos -= height + 10;
			}
		}

		void GetMail(int page)
		{
			_page = page;

			// Clears the previous page's plates before the request, so only the loading plate
			// shows while waiting.
			_uiGrid.transform.DestroyChilds();
			_scrollView.ResetPosition();

			loadingPlate.SetActive(true);
			errorPlate.SetActive(false);
			pagesSwitch.SetActive(false);

			List<string> tags = new List<string> { 
				"DefenseBrag", 
				"Attack",
				"Defense"
			};
			
			// The request waits until the mail service reports it is ready, then asks for unread
			// mail carrying the three battle-log tags.
			ActionSequence mailSequence = new ActionSequence(
				new ActionTrigger(() => { return Env.mail.IsReadyToGetMail(); }),
				new ActionCall(() => { Env.mail.GetMail(OnMailReceived, OnMailReceiveFailed, page, readIncluded: false, tags: tags); })
			);
			mailSequence.Start();
		}

		public void OnMailReceiveFailed()
		{
			loadingPlate.SetActive(false);
			errorPlate.SetActive(true);
			pagesSwitch.SetActive(false);
		}

		private System.Collections.IEnumerator UpdatePlatesCoroutine(List<BaseLogPlate> allPlates)
		{
			// Layout is deferred to the end of the frame in which the plates were created.
			yield return new UnityEngine.WaitForEndOfFrame();
			RepositionLogPlates(allPlates);
		}

		public void OnMailReceived(GetMailResponse response)
		{
			// Unity's overloaded comparison makes a destroyed component equal null, so a reply
			// arriving after the page is gone is dropped.
			if (this == null || this.gameObject == null)
			{
				// object removed already
				return;
			}

			if (response == null)
			{
				OnMailReceiveFailed();
				return;
			}

			// Plates are built only while the page is active in the hierarchy, but the paging
			// controls below are updated either way.
			if (response != null && response.messages != null && gameObject.activeInHierarchy)
			{
				List<MailMessage> messages = new List<MailMessage>(response.messages);
				// Sorts descending by creation date, so the newest message comes first.
				messages.Sort((m1, m2) => { return m2.createDate.CompareTo(m1.createDate); });

				List<MailMessage> bragMessages = new List<MailMessage>();
				List<DefenseLogPlate> defensePlates = new List<DefenseLogPlate>();
				List<BaseLogPlate> allPlates = new List<BaseLogPlate>();

				foreach (MailMessage message in messages)
				{
					switch (message.subject)
					{
						case "Attack":
							{
								var attackPlate = AttackLogPlate.Create(_uiGrid.transform, message, _scrollView);

								allPlates.Add(attackPlate);
								break;
							}
						case "Defense":
							{
								var defensePlate = DefenseLogPlate.Create(_uiGrid.transform, message, Env.play.rules.gameState.RevengedMails, OnRevenge, _scrollView);

								defensePlates.Add(defensePlate);

								allPlates.Add(defensePlate);
								break;
							}
						case "DefenseBrag":
							{
								bragMessages.Add(message);
								break;
							}
					}
				}

				AddBragMessages(defensePlates, bragMessages);

				_scrollView.panel.bottomAnchor.absolute = ScrollBottomOffset;
				_scrollView.ResetPosition();

				// Every received message, brags included, is marked read once its plate exists.
				Env.mailDispatcher.MarkAllAsRead(response.messages);

				StartCoroutine(UpdatePlatesCoroutine(allPlates));
			}

			loadingPlate.SetActive(false);
			errorPlate.SetActive(false);
			pagesSwitch.SetActive(true);
			// Pages are zero-based. On page 0 of 3, next is shown, previous is hidden and the
			// label gets 1 and 3.
			nextPage.SetActive(response.page < response.totalPages - 1);
			prevPage.SetActive(response.page > 0);
			pagesLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_BATTLELOG_PAGES", response.page + 1, response.totalPages);
		}

		/// <summary>
		/// Handles a revenge tap. Without one unit of energy it opens the energy dialog instead.
		/// Otherwise the auto resolver is disabled and a modal wait is shown until the
		/// find-opponent reply arrives.
		/// </summary>
		void OnRevenge(MailMessage message)
		{
			Env.gameAnalytics.PROG__MATCH_MAKING(true);

			if (!Env.play.rules.CanConsumeEnergy(1))
			{
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NO_ENERGY);
				EnergyDialog.Create();
				return;
			}

			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.play.FindOpponent(message.fromPlayerInfo.playerId, CountableItem.Type.hc, 0, false, delegate (Cmd_findOpponent.Response response)
			  {
				  DialogWait.HideModal();
				  OnOpponentDataReceived(message, response);
			  });
		}

		void OnOpponentDataReceived(MailMessage message, Cmd_findOpponent.Response response)
		{
			// A locked opponent or missing stats ends the attempt: the failure reason is logged, a
			// dialog is shown and the auto resolver is enabled again. Otherwise the resolver stays
			// disabled and the matchup screen opens with the reply and the defense mail id.
			if (response.locked || response.opponentStats == null)
			{
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(response.locked ? Analytics.Calculator.FindOpponentFailReason.RESERVED : Analytics.Calculator.FindOpponentFailReason.OFFLINE);

				StandardDialog.CreateOK(Strings.GetString("LID_CANNOT_REVENGE_TITLE"), Strings.GetString("LID_OPPONENT_IS_ONLINE"), null);
				Env.netflow.EnableAutoResolver();
			}
			else
			{
				Env.netflow.DisableAutoResolver();
				ScreensManager.Instance.SwitchTo<PVPMatchupScreen>(s => ((s as PVPMatchupScreen)).Setup(response, message.id));
			}
		}
		
		/// <summary>
		/// Keeping the page in range relies on the next and previous buttons being shown only when
		/// that page exists.
		/// </summary>
		public void OnNextPage()
		{
			GetMail(_page + 1);
		}
		
		public void OnPrevPage()
		{
			GetMail(_page - 1);
		}

		List<BaseUpgradeRef> GetOpponentBaseUpgrades(OpponentStats stats)
		{
			return InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, stats.baseData.Upgrades, stats.baseData.UnitSetId);
		}

		/// <summary>
		/// Stores the opponent name and builds a PVP mission from the opponent's base, level, drone
		/// and weapons. It then logs the start and launches the game.
		/// </summary>
		void StartDuel(OpponentStats opponentStats, string opponentRoomSetId)
		{
			Env.staticData.OpponentName = opponentStats.name;
			PrototypeGame.Mission = MissionDescriptor.CreatePVP(new BaseDescriptor(opponentRoomSetId, opponentStats.baseData.UnitSetId, GetOpponentBaseUpgrades(opponentStats), opponentStats.level), opponentStats.drone, opponentStats.weapons, opponentStats.weaponUpgrades, true);
			Env.gameAnalytics.PROG__MISSION_STARTED__PVP(opponentStats.victoryPoints);
			PrototypeGame.Start();
		}
	}
}
