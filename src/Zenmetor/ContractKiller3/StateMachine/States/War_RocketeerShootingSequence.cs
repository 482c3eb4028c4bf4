/*
 * Runs a single rocket shot. The constructor throws unless the unit's weapon is an AIRpgWeapon.
 * Activation takes a random shooting pose aimed at the player's last cover position. Once the pose
 * is taken, it broadcasts that aiming has started, waits a random aiming time, broadcasts that
 * aiming has finished, and fires at that position with full damage. ShootingSequenceFinished
 * follows 0.5 s later. The _aiming flag lets Deactivate send the aiming-finished message when the
 * state is left mid-aim.
 */
using System;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
public class War_RocketeerShootingSequence : BaseSubstate, IStateImplementation
{
	#region Constructors

	public War_RocketeerShootingSequence(IAIControllable me, ITicket ticket)
		: base(me)
	{
		// Fails at construction, and the message names both types. A null weapon is reported as
		// "<null>".
		if (!(me.weapon is AIRpgWeapon))
		{
			throw new ArgumentException(string.Format("Weapon must be a {0} but it is a {1}.", typeof(AIRpgWeapon).Name, me.weapon != null ? me.weapon.GetType().Name : "<null>"));
		}

		_weapon = (AIRpgWeapon) me.weapon;
		_ticket = ticket;
	}

	#endregion

	#region IStateImplementation

	public void Activate()
	{
		Assertion.Check(me.placingBehaviour.CurrentNode is EnemyFiringNode,
			"trying to execute shooting sequence without firing node assigned");

		// The aim lambda reads this field, so refreshing it in OnTookShootingPose also moves the
		// point the pose aims at.
		_lastPlayerCoverPosition = me.lastPlayerCoverPosition;
		me.model.ToShooting(
			SelectRandomShootingPose(),
			() => _lastPlayerCoverPosition,
			OnTookShootingPose);
	}

	private void OnTookShootingPose(IHumanoidShootingModel obj)
	{
		_lastPlayerCoverPosition = me.lastPlayerCoverPosition;
		GameMessenger.Get<MessageRocketeerAimingStarted>().Send(me, _lastPlayerCoverPosition);
		_aiming = true;

		me.runner.StartCoroutine(
				CoroutineUtils.WaitFor(
						UnityEngine.Random.Range(me.settings.shooting_session_min_aiming_time, me.settings.shooting_session_max_aiming_time), OnAimingComplete)
		);
	}

	private void OnAimingComplete()
	{
		GameMessenger.Get<MessageRocketeerAimingFinished>().Send(me);
		_aiming = false;
		// The rocket goes to the position captured when the pose was taken, not to where the
		// player is now.
		_weapon.MakeShotToTarget(_lastPlayerCoverPosition, 1f);
		me.runner.StartCoroutine(CoroutineUtils.WaitFor(0.5f, WeAreDoneHere));
	}

	private void WeAreDoneHere()
	{
		me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
	}

	public void Deactivate()
	{
		me.runner.StopAllCoroutines();
		// Set only between the start of aiming and its completion, so an aiming-started message
		// that was already sent gets its matching finished message.
		if (_aiming)
		{
			GameMessenger.Get<MessageRocketeerAimingFinished>().Send(me);
		}

		if (_ticket != null)
		{
			_ticket.Return();
			// Cleared so that a second Deactivate does not return the same ticket again.
			_ticket = null;
		}
	}

	private ShootingPoses SelectRandomShootingPose()
	{
		var candidates = (me.placingBehaviour.CurrentNode as EnemyFiringNode).ShootingPosesSupported;
		var selectedPose = candidates[UnityEngine.Random.Range(0, candidates.Length)];
		return selectedPose;
	}

	#endregion

	#region Private data

	private AIRpgWeapon _weapon;
	private ITicket _ticket;
	/// <summary>
	/// Copied from the unit when aiming starts; used as the aim point and the shot target.
	/// </summary>
	private Vector3 _lastPlayerCoverPosition;
	private bool _aiming;
	#endregion
}

}
