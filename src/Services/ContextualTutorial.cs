/*
 * Runs a fixed set of contextual tutorial steps across a mission and holds the current TutorialHUD
 * that each step receives when it is offered activation. The HUD reference arrives through
 * TutorialHUDStartedMessage. On TutorialHUDDestroyedMessage the reference is dropped and every
 * step is stopped. These subscriptions last only from StartUp to ShutDown. StartMission stops all
 * steps and then offers each step activation in list order, and FinishMission finalizes them all.
 */
using System;
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;

using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Services {

public class ContextualTutorial : Service , Message.ISubscriber, TutorialHUDDestroyedMessage.ISubscriber,
        TutorialHUDStartedMessage.ISubscriber
{	
	/// <summary>
	/// Order matters: GetActiveTutorial returns the first step in this list whose isTutorialActive
	/// is true, so an earlier step wins if two are active at once.
	/// </summary>
	private List<ContextualTutorialStep> _steps = new List<ContextualTutorialStep>()
    {
        new ContextualTutorialStep_Zoom(),
        new ContextualTutorialStep_Grenade(),
        new ContextualTutorialStep_Tesla(),
        new ContextualTutorialStep_Rocketeer(),
        new ContextualTutorialStep_Medkit()
    };

    private TutorialHUD _thud;
	
    public ContextualTutorialStep GetActiveTutorial()
    {
        return _steps.Find((s) => (s.isTutorialActive));
    }

    private void ClearContextualTutorial()
    {
        for (int i = 0; i < _steps.Count; ++i)
        {
            _steps[i].StopTutorialSequence();
        }
    }
	
	public override void StartUp()
	{
		base.StartUp();
		GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
		GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);
	}

	public override void ShutDown()
	{
		GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
		GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);

		base.ShutDown();
	}

    public void StartMission()
    {
        // Stopping every step first means a step left running from an earlier mission does not
        // carry over before the new activation pass.
        ClearContextualTutorial();

        for (int i = 0; i < _steps.Count; ++i)
        {
            // Only the medkit step gets an extra parameter, the protagonist's destructible; every
            // other step receives null.
            object exParam = null;

            if (_steps[i] is ContextualTutorialStep_Medkit)
            {
                exParam = GameplayController.PlayerController.Protagonist.destructible;
            }

            // _thud is passed as it stands, so it is null if no HUD-started message has arrived
            // since the last HUD was destroyed.
            _steps[i].TryToActivate(exParam, _thud);
        }
    }

    public void FinishMission()
    {
        for (int i = 0; i < _steps.Count; ++i)
        {
            _steps[i].FinalizeSequence();
        }
    }

	#region TutorialHUDStartedMessage.ISubscriber, TutorialHUDDestroyedMessage.ISubscriber implemenation
	
	public void OnTutorialHUDStarted(TutorialHUD thud)
	{
		_thud = thud;
	}
	public void OnTutorialHUDDestroyed()
	{
		ClearContextualTutorial();
		
		if(_thud != null)
		{
			_thud = null;
		}
	}
	
	#endregion
}
}
