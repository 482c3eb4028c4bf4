/*
 * Collects achievement events during play and applies them in batches. Process records an event,
 * dropping KillBoss events whose parameter matches no boss achievement. Flush merges the batch,
 * stores each merged event in the model, and pushes the recomputed progress of every affected
 * achievement to the sender and to the Android game services wrapper. StartUp must run before
 * Flush, Reset or ShowAchievements, because it creates the PlayerPrefs model and the editor sender
 * and starts authentication. A successful authentication resends progress for every achievement.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Services
{
	public class Achievements : Service
	{
		public Achievements()
		{
		}
		
		private IAchievementsModel _model;
		private IAchievementsSender _sender;

		#region Logger
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Achievements.Achievements");
			}
		}
		#endregion
		

		class AchievementEvent
		{
			public AchievementRef.Type 	_type;
			public string 				_data;
			public AchievementEvent( AchievementRef.Type type, string data)
			{
				_type = type;
				_data = data;
			}
		}

		/// <summary>
		/// Events wait here between Process and Flush; Flush empties the list.
		/// </summary>
		private List<AchievementEvent> 	_storedEvents 		= new List<AchievementEvent>();

		public   void                   Process             ( AchievementRef.Type   type )                                      { Process(type, null); }
		public   void                   Process             ( AchievementRef.Type   type, string data )                         { StoreEvent(type, data); }
		public   void 					Flush				()																	{ MergeFlushAndClearEvents(); }
		public   void 					Reset				()																	{ ResetAll(); }
		public   void 					ShowAchievements	()																	{ ShowAchievementsWindow(); }

		#region Service Implementation

		public override void StartUp()
		{
			base.StartUp();
			Logger.Info("Service started");
			_model = new AchievementsModel_PlayerPrefs();
			_sender = new AchievementsSender_Editor();
			Authenticate( null, null );
		}
		
		public override void ShutDown()
		{
			base.ShutDown();
			Logger.Info("Service stopped");
		}
		
		public override void Update()
		{
			base.Update();
		}

		#endregion

		#region Authentication
		
		private bool IsAuthenticated
		{
			get
			{
				return _sender.IsAuthenticated;
			}
		}

		private void Authenticate(Action onSuccess, Action onFail)
		{
			_sender.Authenticate(() =>
				{
					// All achievements are resent before onSuccess runs, so progress gathered
					// while unauthenticated reaches the platform.
					ProcessAllAchievements();
					if(onSuccess != null)
					{
						onSuccess();
					}
				}
				,onFail);
		}

		#endregion

		#region Achievement Events

		private void StoreEvent( AchievementRef.Type type, string data )
		{
			if( NeedToSkipAchievement(type, data) ) return;
			
			_storedEvents.Add( new AchievementEvent( type, data ) );
			Logger.Info("{0} -> stored, data = {1}", type, data??"null" );
		}
		
		private void MergeFlushAndClearEvents()
		{
			// Merging reads the list before it is cleared. Because clearing comes after flushing,
			// an exception during flushing leaves the events stored for the next Flush.
			FlushEvents( MergeStoredEvents() );
			ClearStoredEvents();
		}
		
		/// <summary>
		/// Events of a Countable type collapse into one event, placed at their first occurrence,
		/// whose data is the number of occurrences; any data they carried is dropped. Other events
		/// pass through unchanged and in order. For stored [A(Countable), B, A, A] the result is [A
		/// "3", B].
		/// </summary>
		private IEnumerable<AchievementEvent> MergeStoredEvents()
		{
			List<AchievementEvent> merged = new List<AchievementEvent>();
			foreach(AchievementEvent storedEvent in _storedEvents)
			{
				AchievementRef.Prop prop = AchievementRef.GetAchievementPropByType(storedEvent._type);
				
				if(prop==AchievementRef.Prop.Countable)
				{
					if (merged.Find(v=>v._type==storedEvent._type) == null)
					{
						int n = _storedEvents.FindAll(v=>v._type==storedEvent._type).Count;
						merged.Add( new AchievementEvent( storedEvent._type, n.ToString() ) );
					}
				}
				else
				{
					merged.Add( storedEvent );
				}
			}
			return merged;
		}
		
		private void ClearStoredEvents()
		{
			_storedEvents.Clear();
		}

		private void FlushEvents(IEnumerable<AchievementEvent> achievementEvents)
		{
			foreach(AchievementEvent achievementEvent in achievementEvents)
			{
				Logger.Info("{0} -> processing, data = {1}", achievementEvent._type, achievementEvent._data??"null" );
				ProcessAchievementType(achievementEvent._type, achievementEvent._data);
			}
		}

		#endregion

		private void ResetAll()
		{
			Logger.Info( "Resetting all achievements..." );
			_model.Reset();
			_sender.Reset();
		}

		private bool NeedToSkipAchievement( AchievementRef.Type type, string data )
		{
			switch(type)
			{
				case AchievementRef.Type.KillBoss:
					List<AchievementRef> achievements = Env.play.reference.GetAll< AchievementRef >()
						.FindAll( achievement => achievement.type==type );
					// Returns true, meaning skip, when no KillBoss achievement has a parameter
					// equal to data. A null data is therefore skipped unless some KillBoss
					// achievement has a null parameter.
					return achievements.Find( achievement => achievement.parameter==data )==null;
				default:
					return false;
			}
		}
			
		private void ProcessAllAchievements()
		{
			List<AchievementRef> achievements = Env.play.reference.GetAll< AchievementRef >();
			
			foreach( AchievementRef achievementRef in achievements )
			{
				SendAchievementProgress( achievementRef );
			}
		}
		
		private void ProcessAchievementType( AchievementRef.Type type, string data )
		{
			// The model is updated before progress is read, so the reports below see the new
			// value.
			_model.Store( type, data );
			
			List<AchievementRef> achievements = Env.play.reference.GetAll< AchievementRef >()
				.FindAll( achievement => achievement.type==type );
			
			foreach( AchievementRef achievementRef in achievements )
			{
				SendAchievementProgress( achievementRef );
			}
		}
		
		private void SendAchievementProgress( AchievementRef achievementRef )
		{
			AchievementProgress progress = _model.GetProgress( achievementRef.type );
			
			// Types with no recorded progress send nothing.
			if( progress != null )
			{
				// Values above 100 are cut to 100, e.g. 150 becomes 100; no lower bound is
				// applied.
				float percentage = Mathf.Min( progress.GetPercentage( achievementRef.parameter ), 100f );
				SendAchievementProgress( achievementRef, percentage );
			}
		}
		
		private void SendAchievementProgress( AchievementRef achievementRef, float percentage )
		{
			Logger.Info( "{0} -> sending percentage = {1}", achievementRef.lid, percentage );
			
			_sender.ReportProgress( achievementRef, percentage );
			
			// Runs on every report, whatever the sender is and whether it is authenticated.
			ASocial_Wrapper.Instance.AndroidGameServices.UpdateAchievementProgress(achievementRef.lid, percentage);
		}
		
		public void UpdateAllAchievements()
		{
			ProcessAllAchievements();
		}

		private void ShowAchievementsWindow()
		{
			Logger.Info( "Showing achievements" );
			
			if(IsAuthenticated)
			{
				_sender.Show();
			}
			else
			{
				// With the sender created in StartUp, authentication always fails, so this path
				// shows the hint dialog.
				Authenticate(() =>
					{
						_sender.Show();
					}
				, ShowErrorDialog );
			}
		}

		private void ShowErrorDialog()
		{
			StoryDialog.Create( "LID_GC_HINT_TITLE", "LID_GC_HINT_TEXT" );
		}
	}
}
