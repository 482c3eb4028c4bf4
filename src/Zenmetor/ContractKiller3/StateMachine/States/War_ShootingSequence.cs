/*
 * Runs a burst-fire session for a regular weapon. After the requested pose is taken and a random
 * aiming delay passes, a program list is built. In it, 0 is a shot that deals damage, -1 is a shot
 * that misses, and a positive value is a pause in seconds between bursts. The processing coroutine
 * plays the list, firing once per weapon shot interval and splitting one unit of damage across the
 * damaging shots. A second coroutine counts down a hit timer that DamageReceived sets to one
 * second. While that timer runs, firing callbacks do nothing and the current burst is abandoned.
 * At the end ShootingSequenceFinished is triggered, and Deactivate returns the ticket.
 */
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{

public class War_ShootingSequence : BaseSubstate, IStateImplementation
{
    #region Constructors

    public War_ShootingSequence(IAIControllable me, ITicket ticket, ShootingPoses requestedPose)
        : base(me)
	{
		_shootingProgram = new List<float>(15);
		_ticket = ticket;
	    _requestedPose = requestedPose;
	}

	#endregion

    #region IStateImplementation

	public override void OnEvent(object triggeredEvent)
	{
		base.OnEvent(triggeredEvent);
		if (triggeredEvent is DamageReceived)
		{
			// Taking damage blocks firing for one second; HitTimerCoroutine counts this back down
			// to zero.
			_hitTimer = 1.0f;
		}
	}

	public void Activate()
    {
        Assertion.Check(me.placingBehaviour.CurrentNode is EnemyFiringNode,
                        "trying to execute shooting sequence without firing node assigned");

		me.runner.StartCoroutine(ProcessingCoroutine());
		me.runner.StartCoroutine(HitTimerCoroutine());
		// Reset so that a hit timer left over from an earlier activation does not block the first
		// shots.
		_hitTimer = 0.0f;
	}

	public void Deactivate()
	{
		me.runner.StopAllCoroutines();
		if (_ticket != null)
		{
			_ticket.Return();
			_ticket = null;
		}
	}

	private IEnumerator HitTimerCoroutine()
	{
		while (true)
		{
			if (_hitTimer > float.Epsilon)
			{
				// The timer drops by the frame time and is clamped at zero.
				_hitTimer = Mathf.Max(_hitTimer - Time.deltaTime, 0.0f);
			}

			yield return null;
		}
	}

	private IEnumerator ProcessingCoroutine()
    {
        IHumanoidShootingModel shootingModel = null;

        me.model.ToShooting(_requestedPose, me.protagonistTargeter,readyModel => { shootingModel = readyModel; });

		while (null == shootingModel)
		{
			yield return null;
		}

	    // Only on open-space nodes does the body root turn toward the protagonist; at cover nodes
	    // the root is left as it is.
	    if (me.placingBehaviour.CurrentNode != null && false == me.placingBehaviour.CurrentNode.isCover)
        {
            shootingModel.rootRotationTargeter = me.protagonistLookAtTargeter;
        }

	    #region Shooting program generator
		var overallTimeLeft = Random.Range(me.settings.shooting_session_min_overall_time,
			me.settings.shooting_session_max_overall_time);

		var initialAimingTime = Random.Range(me.settings.shooting_session_min_aiming_time,
			me.settings.shooting_session_max_aiming_time);

		yield return new WaitForSeconds(initialAimingTime);

		// The program only fills the session time that remains after aiming.
		overallTimeLeft -= initialAimingTime;

		_shootingProgram.Clear();
		var timeLeft = overallTimeLeft;
		var burstTimeLeft = Random.Range(me.settings.shooting_session_min_burst_time,
			me.settings.shooting_session_max_burst_time);

	    var hitsCount = 0;
        // fst is 0, 1 or 2 and drops by one with each shot, so a burst's only damaging shot is its
        // first, second or third. A burst too short to reach that shot has no damaging shot.
        var fst = UnityEngine.Random.Range(0, 3); // hack: increse chance to have enough hits to cause damage

    	while (timeLeft > float.Epsilon)
		{
			// Each shot uses one shot interval of both the session budget and the burst budget.
			// For example, interval 0.2, burst 0.5 and fst 1 give -1, 0, -1 while the burst budget
			// goes 0.5, 0.3, 0.1, -0.1; a pause entry comes next.
			if (burstTimeLeft > float.Epsilon)
			{
                if (fst == 0)
                {
                    _shootingProgram.Add(0); // shoot
                    ++hitsCount;
                }
                else
                {
                    _shootingProgram.Add(-1); // skip shot
                }
			    fst--;
                
				timeLeft -= me.weapon.shotInterval;
				burstTimeLeft -= me.weapon.shotInterval;
			}
			else
			{
				var pauseDuration = Random.Range(me.settings.shooting_session_min_pause_time,
					me.settings.shooting_session_max_pause_time);

				// Pauses are at least 0.1 s, so a pause entry stays positive and is never read as
				// a shot.
				if (pauseDuration < 0.1f)
				{
					pauseDuration = 0.1f;
				}

				_shootingProgram.Add(pauseDuration);
				timeLeft -= pauseDuration;

				burstTimeLeft = Random.Range(me.settings.shooting_session_min_burst_time,
                    me.settings.shooting_session_max_burst_time);
			    fst = UnityEngine.Random.Range(0, 3); // hack: increse chance to have enough hits to cause damage
			}
		}
		#endregion

		var cmd_index = 0;
		var cmd = _shootingProgram[cmd_index];
        // One unit of damage is split evenly. For example, four damaging shots deal 0.25 each, for
        // a total of 1.0 when all of them land.
        var damagePortion = hitsCount > 0 ? 1.0f / hitsCount : 0.0f;

        // run thru the program
        while (cmd_index < _shootingProgram.Count)
        {
			// ok let's shoot and play idle between bursts
			shootingModel.StartFiring(me.weapon.shotInterval, () =>
			{
				// The firing callback runs once per shot interval. While the hit timer is running
				// it does nothing and does not use up an entry.
				if (_hitTimer < float.Epsilon)
				{
					// Entry 0 deals its share of damage; entry -1 still fires, but with zero
					// damage.
					var hit = Mathf.Approximately(cmd, 0.0f);
					me.weapon.MakeShotToTarget(me.protagonistTargeter(), hit ? damagePortion : 0.0f);
					cmd_index++;

					if (cmd_index < _shootingProgram.Count)
					{
						cmd = _shootingProgram[cmd_index];
					}
				}

				// well ok.. don't let me shoot this time
			});

			var wasHitted = false;
			// we are burning bullets now :)
			while (cmd <= float.Epsilon && cmd_index < _shootingProgram.Count)
			{
				// Once hit, wasHitted keeps skipping the rest of this burst's shot entries even
				// after the timer runs out, until a pause entry is reached.
				if (_hitTimer > float.Epsilon || wasHitted)
				{
					// ok, just stop playing the animation
					shootingModel.StartIdle();

					// we were hitted, skip corresponding shots
					wasHitted = true;
					cmd_index++;

					if (cmd_index < _shootingProgram.Count)
					{
						cmd = _shootingProgram[cmd_index];
					}
				}
				yield return null;
			}

			// Stops the firing animation once the burst's shot entries are used up or skipped.
			shootingModel.StartIdle();

            // wait until next burst
            if (cmd_index < _shootingProgram.Count)
            {
                // Here cmd holds a pause length in seconds; after waiting, the index moves past
                // that pause.
                yield return new WaitForSeconds(cmd);
                cmd_index++;

                if (cmd_index < _shootingProgram.Count)
                {
                    cmd = _shootingProgram[cmd_index];
                }
            }
        }

        shootingModel.StartIdle();
        me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
    }


	#endregion

    #region Private fields

	private List<float> _shootingProgram;
	private ITicket _ticket;
	private ShootingPoses _requestedPose;
	/// <summary>
	/// Seconds of firing suppression left after taking damage; 0 means the unit may fire.
	/// </summary>
	private float _hitTimer;

    #endregion

	public override string DebugInfo
	{
		// A trailing " (*)" marks that the state still holds its ticket.
		get { return (_ticket != null ? base.DebugInfo + " (*)" : base.DebugInfo); }
	}
}

}
