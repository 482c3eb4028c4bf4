using System;

using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using UnityEngine;

using Object = UnityEngine.Object;
using Type = System.Type;

namespace Services
{
	public class Tutorial : Service, Message.ISubscriber, TutorialHUDDestroyedMessage.ISubscriber,
        TutorialHUDStartedMessage.ISubscriber, ITutorialHUDProvider, ITutorialLocalizer
	{ 
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Tutorial.Tutorial");
			}
		}
		
		public Tutorial()
		{
		}

		//
		// Called at startup or after an orderly shutdown at a safe place. Restarts
		// the tut where it left off.
		//
		public void Continue()
		{
			// Resumes from the step stored in the game state's tutorial data.
			_steps.ContinueFrom(_data.GetCurrentStep());
		}
		
		//
		// Called to restart the tutorial from the beginning
		//
		public void Restart()
		{
			// Relies on StartUp having created _steps; Release runs before Init so the old
			// sequence is torn down first.
			_steps.Release();
			_steps.Init();
			_steps.NoMoreStepsHandler += OnNoMoreTutorialSteps;
		}
		
		//
		// Get the type of the step that the tutorial is currently at.
		//
		public Type CurrentStepType
		{
			get { return _steps.CurrentStepType; }
		}
		
		//
		// Normal service-level Update. 
		//
		public override void Update()
		{ 	
			base.Update();
			_steps.Update();
		}

		public void CheatComplete_BeforePVP()
		{
			_steps.CheatComplete_BeforePVP();
		}

		public void CheatComplete_All()
		{
			_steps.CheatComplete_All();
		}
		
		private TutorialSteps _steps;

		//
		// Standard service methods.
		//
		public override void StartUp()
		{
			base.StartUp();

			Subscribe();

			// _steps is created only here, so Continue, Restart, Update and the cheat methods need
			// StartUp to have run first.
			_steps = new TutorialSteps(this, this);
			// The handler is attached before Init, so it is already in place for anything Init
			// raises.
			_steps.NoMoreStepsHandler += OnNoMoreTutorialSteps;
			_steps.Init();
			
			LoggerSingleton<Logger>.Info("Service started");
		}
		
		public override void ShutDown()
		{ 
			Unsubscribe();

			// The handler is detached before Release, the reverse of the order in StartUp.
			_steps.NoMoreStepsHandler -= OnNoMoreTutorialSteps;
			_steps.Release();
			base.ShutDown();

			LoggerSingleton<Logger>.Info("Service stopped");
		}

		/// <summary>
		/// Null until a TutorialHUDStartedMessage arrives, and null again after the HUD is
		/// destroyed.
		/// </summary>
		public TutorialHUD hud
		{
			get { return _thud; }
		}

		//
		// Localize a string from a given key. Also prerenders the string to the font texture
		// avoiding a chance for the bad in-battle renderer there to glitch out.
		//
		public string Localize(string id)
		{
			string s = Zenmetor.Localization.Strings.GetString(id);
			// Needs a live HUD, because the font size and style come from its message label.
			UILabel lblMsg = hud.Message.Label.gameObject.GetComponent<UILabel>();
			// The extra characters are requested together with the text, so they are in the font
			// texture as well.
			NGUIText.dynamicFont.RequestCharactersInTexture(s + ")_-A", lblMsg.fontSize, lblMsg.fontStyle);
			return s;
		}
		
		//
		// TutorialHUDStartedMessage subscriber  message
		//
		public void OnTutorialHUDStarted(TutorialHUD thud)
		{
			_thud = thud;

			// _thud is set first, so the steps already see the new HUD through hud.
			_steps.HUDUpdated();
		}

		//
		// TutorialHUDDestroyedMessage subscriber  message
		//
		public void OnTutorialHUDDestroyed()
		{
			_thud = null;
		}
		

		//
		// No more steps in the tutorial turns the service off.
		//
		private void OnNoMoreTutorialSteps()
		{
			LoggerSingleton<Logger>.Info("No more tutorial steps, stopping service");
			// Ending the tutorial is handed to Env rather than done inside this service.
			Env.ShutdownTutorial();
		}
		
		private void Subscribe()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);
		}
		
		private void Unsubscribe()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);
		}

		private Zenmetor.ContractKiller3.Game.Server.TutorialData _data
		{
			// Read on every access, so it always follows the current game state.
			get { return Env.play.rules.gameState.TutorialData; }
		}

		private TutorialHUD _thud;
	}
}
