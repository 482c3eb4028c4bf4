/*
 * Runs a single sniper shot with a laser sight. The constructor throws unless the weapon is an
 * AISniperRifleWeapon. Activation picks a random supported shooting pose aimed at
 * sniperAiming.TargetPosition and starts aiming at the protagonist. When aiming completes, the
 * laser plays a boost, its ray goes off and SniperReadyToShoot is triggered; the boost's callback
 * fires with full damage and shuts aiming and laser down. ShootingSequenceFinished follows 0.5 s
 * later. Damage cancels aiming and ends the sequence after 1 s, and Deactivate always turns the
 * laser and aiming off and returns the ticket.
 */
using System;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
public class War_SniperShootingSequence : BaseSubstate, IStateImplementation
{
    #region Constructors

    public War_SniperShootingSequence(IAIControllable me, ITicket ticket)
        : base(me)
	{
		if (!(me.weapon is AISniperRifleWeapon))
		{
			throw new ArgumentException(string.Format("Weapon must be a {0} but it is a {1}.", typeof(AISniperRifleWeapon).Name, me.weapon != null ? me.weapon.GetType().Name : "<null>"));
		}

		_weapon = (AISniperRifleWeapon) me.weapon;
		_ticket = ticket;
	}

	#endregion

    #region IStateImplementation

	public override void OnEvent(object triggeredEvent)
	{
		base.OnEvent(triggeredEvent);

		if (triggeredEvent is DamageReceived)
		{
		    // Taking damage stops aiming and the laser, and schedules the end of the sequence 1 s
		    // later.
		    _weapon.LaserSight.TargeterOverride = null;
            me.sniperAiming.StopAiming();
		    _weapon.LaserSight.Switch(false);

            me.runner.StartCoroutine(CoroutineUtils.WaitFor(1f, WeAreDoneHere));
		}
	}

	public void Activate()
    {
        Assertion.Check(me.placingBehaviour.CurrentNode is EnemyFiringNode,
                        "trying to execute shooting sequence without firing node assigned");

        // The pose follows the moving aim point rather than the protagonist, so the body turns
        // along with the gradual aim.
        me.model.ToShooting(SelectRandomShootingPose(), () => me.sniperAiming.TargetPosition, OnTookShootingPose);

        // 0.2 s is added to the drawn time. For example, a range of 1 to 2 s gives 1.2 to 2.2 s.
        var aimingTime = 0.2f + Random.Range(me.settings.shooting_session_min_aiming_time,
			me.settings.shooting_session_max_aiming_time);

	    me.sniperAiming.StartAiming(me.protagonistTargeter, aimingTime, OnAimingComplete);
	}

	private void OnTookShootingPose(IHumanoidShootingModel obj)
	{
        // Once in pose, the laser points wherever the aim currently is.
        _weapon.LaserSight.TargeterOverride = () => me.sniperAiming.TargetPosition;
        _weapon.LaserSight.Switch(true);
    }

    private void OnAimingComplete()
    {
        // The boost lasts a random flash time, and OnFlashAtMax is passed as its callback; that
        // callback takes the shot.
        _weapon.LaserSight.PlayBoost(Random.Range(
            me.settings.sniper_min_flash_time,
            me.settings.sniper_max_flash_time), OnFlashAtMax);
        _weapon.LaserSight.SwitchRay(false);

        me.messaging.TriggerEvent(SniperReadyToShoot.Instance);
    }

    private void OnFlashAtMax()
    {
        // The shot goes to the protagonist's current position, not to the aim point.
        _weapon.MakeShotToTarget(me.protagonistTargeter(), 1.0f);
        me.sniperAiming.StopAiming();
        _weapon.LaserSight.Switch(false);
        _weapon.LaserSight.TargeterOverride = null;
        me.runner.StartCoroutine(CoroutineUtils.WaitFor(0.5f, WeAreDoneHere));
    }

	private void WeAreDoneHere()
	{
		me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
	}

	public void Deactivate()
	{
		me.runner.StopAllCoroutines();
	    // This repeats the cleanup from the damage and shot paths, so the laser and aiming end up
	    // off whichever way the state is left.
	    _weapon.LaserSight.TargeterOverride = null;
        me.sniperAiming.StopAiming();
        _weapon.LaserSight.Switch(false);

		if (_ticket != null)
		{
			_ticket.Return();
			_ticket = null;
		}
	}

    private ShootingPoses SelectRandomShootingPose()
    {
        var candidates = (me.placingBehaviour.CurrentNode as EnemyFiringNode).ShootingPosesSupported;
        var selectedPose = candidates[Random.Range(0, candidates.Length)];
        return selectedPose;
    }

	#endregion

    #region Private data

	private AISniperRifleWeapon _weapon;
	private ITicket _ticket;

	#endregion
}

}
