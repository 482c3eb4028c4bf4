/*
 * Service that tracks when the next energy bar is restored, taken as the last energy spend or
 * restore time plus a configured interval. Outside gameplay, and only while energy is below the
 * maximum and server time is valid, each Update publishes the remaining seconds when they change.
 * Once the restore time is reached it sends an energy-changed message with the rules' energy
 * parameters for now. It also listens to energy-changed messages to recompute the restore time.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Zenmetor.ContractKiller3.Message;
using Services;

namespace Services
{
	public class Energy : Service, MessageEnergyChanged.ISubscriber
	{
		private int _energyBarsMaxCount;
		private TimeSpan _restoreTimeSpan;
		private DateTime _energyRestoreTime;
		private int _secondsLeftBeforeRestoring;
		
		public Energy()
		{}

		public int SecondsBeforeRestoring
		{
			get
			{
				return _secondsLeftBeforeRestoring;
			}
		}
		
		public bool Full
		{
			get
			{
				return Env.play.rules.gameState.PlayerData.EnergyBars >= _energyBarsMaxCount;
			}
		}
		
		public override void StartUp()
		{
			base.StartUp();
			GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);

			_energyBarsMaxCount = Zenmetor.ContractKiller3.Model.RefUtils.GetInt(Env.play.reference, "energy_max_bars");
			// The interval is read in seconds.
			_restoreTimeSpan = new TimeSpan(0, 0, Zenmetor.ContractKiller3.Model.RefUtils.GetInt(Env.play.reference, "energy_restore_time"));
			
			// we overvrite RestoreTime on server, so use time from server
			_energyRestoreTime = Env.play.rules.gameState.PlayerData.LastEnergyWaistOrRestore + _restoreTimeSpan;
		}
		
		public override void ShutDown()
		{
			GameMessenger.Get<MessageEnergyChanged>().Unsubscribe(this);
			base.ShutDown();
		}
		
		public override void Update()
		{
			if (GameplayController.isGameplayActive)
			{
				return;
			}
			
			base.Update();
			
			if (SkipUpdate())
			{
				return;
			}
			
			UpdateSeconds();
			CheckForEnergyUpdate();
		}

		public void OnEnergyChanged(int amount)
		{
			_energyRestoreTime = Env.play.rules.gameState.PlayerData.LastEnergyWaistOrRestore + _restoreTimeSpan;
		}

		private bool SkipUpdate()
		{
			if (!Env.flags.Has(EnvFlags.PlayStateLoaded))
				return true;
			if (Env.tutorial != null)
				return true;
			if (Full)
				return true;
			if (!Env.serverTime.HasValidServerTime)
				return true;
			if (GameplayController.Present)
				return true;
			return false;
		}
		
		private void UpdateSeconds()
		{
			// Example: a restore due 30 seconds from now gives 30; a past time goes negative and
			// is clamped to 0, and a message goes out only when the value changes.
			int secondsRemaining = (int) (_energyRestoreTime - Env.serverTime.UtcNow).TotalSeconds;
			secondsRemaining = UnityEngine.Mathf.Max(0, secondsRemaining);
			if (secondsRemaining != _secondsLeftBeforeRestoring)
			{
				_secondsLeftBeforeRestoring = secondsRemaining;
				GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Send(secondsRemaining);
			}
		}
		
		private void CheckForEnergyUpdate()
		{
			// This fires every Update until the restore time moves forward or energy becomes full.
			if (Env.serverTime.UtcNow >= _energyRestoreTime)
			{
				GameMessenger.Get<MessageEnergyChanged>().Send(Env.play.rules.GetEnergyParamsByTime(Env.serverTime.UtcNow));
			}
		}

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				LoggerSingleton<Logger>.SetLoggerName("GlobalLogger.Energy");
			}
		}
	}
}
