/*
 * Juggernaut war behaviour. On activation the unit loads three minigun sounds, claims the nearest
 * enemy path node and moves there while shooting; if there are no such nodes, it reports an
 * undefined situation. From the first node arrival, FiringCoroutine alternates random shooting and
 * idle phases through _isFiring. MakeShotCoroutine reads that flag to play the sounds and fire one
 * shot per weapon interval. After each arrival the unit waits three seconds, then moves to a
 * random linked node no further back than the player's frontline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  public class WarStateJG : BaseSubstate, IStateImplementation {

    private string _debugStatus = "";

    /// <summary>
    /// Set on the first node arrival so that FiringCoroutine starts only once; later arrivals only
    /// resume the model's firing if a shooting phase is running.
    /// </summary>
    private bool _shootingHasStarted = false;
    #region Minigun sounds
    private static readonly float SPINUP_TIME = 1.0f;
    private ISoundEffectInstance _soundStart;
    private ISoundEffectInstance _soundEnd;
    private ISoundEffectInstance _soundLoop;

    #endregion

    public WarStateJG(IAIControllable me) : base (me) {}

    private bool _isFiring = false;
    /// <summary>
    /// Typed as object because it holds either an IHumanoidMotionShootingModel while moving or an
    /// IHumanoidShootingModel at a node.
    /// </summary>
    private System.Object _currentModel;

    /// <summary>
    /// True from the moment the loop sound starts until the end sound plays; Deactivate uses it to
    /// decide whether to play the end sound.
    /// </summary>
    private bool _isSpinning;

    public void Activate() {
      _soundStart = SoundManager.SoundManager.Instance.GetEffectInstance("e_minigun_start");
      _soundEnd = SoundManager.SoundManager.Instance.GetEffectInstance("e_minigun_end");
      _soundLoop = SoundManager.SoundManager.Instance.GetEffectInstance("e_minigun_loop");
      // determine closest node to move to
      UnityEngine.Vector3 pos = me.model.position;
      var allnodes = me.nodes.GetAllNodes().FindAll(n=>n is EnemyPathNode);
      // The comparator returns the sign of the difference in distance, so nodes sort nearest
      // first: at distances 5 and 8 it yields -1, and the 5 m node comes first.
      allnodes.Sort((a,b)=>(int)Mathf.Sign(UnityEngine.Vector3.Distance(pos, a.transform.position) - UnityEngine.Vector3.Distance(pos, b.transform.position)));
      if(allnodes.Count>0)
      {
        var firstNode = allnodes[0];
        me.placingBehaviour.PlaceOnNode(firstNode);
        UnityEngine.Vector3[] path = new UnityEngine.Vector3[2] {me.model.position, firstNode.transform.position};
        path = me.navigation.CalculatePath(path, useFineTuning: true, customArcWidth: 0f);
        me.model.ToMotionShooting(path, me.protagonistTargeter,
          OnMotionShootingStarted,
          OnNodeReached
        );
        _debugStatus = "intial motion requested";
      }
      else{
        me.messaging.TriggerEvent(BaseEvent<UndefinedSituationEncountered>.Instance);
        _debugStatus = "undefined reported";
      }
    }

    public void OnMotionShootingStarted(IHumanoidMotionShootingModel model) {
      _debugStatus = "OnMotionShootingStarted";
      _currentModel = model;

      // If a shooting phase is under way, firing resumes on the new model, so the phase carries
      // across the change of model.
      if(_isFiring) {
        StartFiring();
      }
    }

    public void OnNodeReached(IHumanoidShootingModel model) {
      _debugStatus = "OnNodeReached";
      _currentModel = model;
      if (!_shootingHasStarted) {
        _shootingHasStarted = true;
        me.runner.StartCoroutine(FiringCoroutine());
      } else {
        if (_isFiring) {
          StartFiring();
        }
      }
      me.runner.StartCoroutine(NodeProcessingCoroutine(model));
    }

    private System.Collections.IEnumerator FiringCoroutine() {
      me.runner.StartCoroutine(MakeShotCoroutine());
      // OnNodeReached sets _currentModel before starting this coroutine, so this wait normally
      // ends at once.
      while (_currentModel == null) {
        yield return null;
      }
      while (true) {
        _isFiring = true;

        StartFiring();
        // Phase lengths are uniform float draws from the settings, for example 2 to 4 s of
        // shooting then 1 to 3 s idle, repeating until the coroutines are stopped.
        float shooting_time = UnityEngine.Random.Range(me.settings.jg_shooting_phase_min_time, me.settings.jg_shooting_phase_max_time);
        yield return new UnityEngine.WaitForSeconds(shooting_time);

        _isFiring = false;

        StopFiring();
        float idle_time = UnityEngine.Random.Range(me.settings.jg_idle_phase_min_time, me.settings.jg_idle_phase_max_time);
        yield return new UnityEngine.WaitForSeconds(idle_time);
      }
    }

    private System.Collections.IEnumerator MakeShotCoroutine() {
      bool _isStarting = true;
      while (true) {
        if (_isFiring) {
          // On the first tick of a phase, the start sound plays for SPINUP_TIME before the loop
          // sound begins, so shots start one second after _isFiring turns true.
          if (_isStarting) {
            _soundStart.position = me.model.position;
            _soundStart.Play();
            yield return new WaitForSeconds(SPINUP_TIME);
            _soundStart.Stop();

            _soundLoop.position = me.model.position;
            _soundLoop.Play();

            _isSpinning = true;

            _isStarting = false;
          }

          _soundLoop.position = me.model.position;
          // Each tick while firing keeps the loop sound at the unit and fires one shot at the
          // protagonist; a 0.1 s shot interval gives about ten shots a second.
          me.weapon.MakeShotToTarget (me.protagonistTargeter(), 1);
        }

        yield return new WaitForSeconds(me.weapon.shotInterval);

        // Once firing has stopped and the gun had spun up, the loop sound gives way to the end
        // sound, and the next phase spins up again.
        if (!_isFiring && !_isStarting) {
          _soundLoop.Stop();
          _isSpinning = false;

          _soundEnd.position = me.model.position;
          _soundEnd.Play();
          _isStarting = true;
        }
      }
    }

    public void StartFiring() {
      if (_currentModel is IHumanoidMotionShootingModel) {
        (_currentModel as IHumanoidMotionShootingModel).StartFiring(0.2f);
      }
      if (_currentModel is IHumanoidShootingModel) {
        (_currentModel as IHumanoidShootingModel).StartFiring(0.2f);
      }
    }

    public void StopFiring() {
      if (_currentModel is IHumanoidMotionShootingModel) {
        (_currentModel as IHumanoidMotionShootingModel).StartIdle();
      }
      if (_currentModel is IHumanoidShootingModel) {
        (_currentModel as IHumanoidShootingModel).StartIdle();
      }
    }

    private System.Collections.IEnumerator NodeProcessingCoroutine(IHumanoidShootingModel model) {
      _debugStatus = "NodeProcessingCoroutine started";
      yield return new UnityEngine.WaitForSeconds(3.0f);
      UnitNode playerNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.TargetNode;
      int playersFrontline = playerNode != null ? playerNode.Frontline : -1;
      var lnks =
        (me.placingBehaviour.CurrentNode.Links.FindAll(l=>l.LinkedNode.Frontline>=playersFrontline));
      if (lnks.Count > 0) {
        _debugStatus = "next movement requested";
        var link = lnks[UnityEngine.Random.Range(0, lnks.Count)];
        var node = link.LinkedNode;
        me.placingBehaviour.PlaceOnNode(node);
        UnityEngine.Vector3[] trajectory = new UnityEngine.Vector3[2] {me.model.position, node.transform.position};
        me.model.ToMotionShooting(trajectory, me.protagonistTargeter,
          OnMotionShootingStarted,
          OnNodeReached
        );
      } else {
        _debugStatus = "newere to go";
        // With nowhere to go, the unit re-enters OnNodeReached with the same model. That restarts
        // this three-second wait, so the unit holds its position and checks again.
        OnNodeReached(model);
      }
    }

    public void Deactivate() {
      if (_soundStart != null) {
        _soundStart.Stop();
        _soundStart.Dispose();
      }
      if (_soundLoop != null) {
        _soundLoop.Stop();
        _soundLoop.Dispose ();
      }
      if (_isSpinning) {
        _soundEnd.Play();
      }
      _soundEnd.Dispose();
      me.runner.StopAllCoroutines();
    }

    public override string DebugInfo {
      get {
        return (_isFiring ? "****" : string.Empty) + _debugStatus;
      }
    }
  }
}
