/*
 * Player state classes for a state machine that moves the protagonist between third-person cover,
 * throwing, reloading and running between nodes. Each state subscribes to GameMessenger messages
 * in OnEnter and drops them in OnExit or OnDestroy. It turns input or events into a request
 * through StateNeedToBeChangedTo, often as an ordered chain of states. IsStateReadyToSwitch
 * reports when a pending request may go ahead, usually once a completion callback from the player
 * controller has set a flag. A state configures the next one before a switch through GetState<T>()
 * setters such as SetThrowableType, SetTargetNode, SetTargetUnit and SetBaseState.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Holds a grenade or knife ready in hand. Entering switches the weapon behaviour to the
    /// consumable and starts preparing the type set by SetThrowableType. Until the preparation
    /// callback fires, input is ignored and throws are refused. From here the player throws, swaps
    /// to another throwable, or leaves through PlayerStateHideThrowable into another view.
    /// </summary>
    public class PlayerStatePrepareToThrow : PlayerState, Message.ISubscriber, MessageBombPlantingStarted.ISubscriber, MessageInput.ISubscriber, MessagePlayerMoveToNode.ISubscriber, MessageUsableWeaponPressed.ISubscriber, PlayerStateProperty.IAbleToSwitchWeapon
        {
            /// <summary>
            /// Mask with only the KnifeArea layer's bit set, so the raycast in Throw can hit
            /// colliders on that layer alone.
            /// </summary>
            private static readonly int KNIFE_AREA_MASK = 1 << LayerMask.NameToLayer("KnifeArea");

            /// <summary>
            /// Must be set through SetThrowableType before OnEnter runs; the reload and
            /// third-person states set it right before requesting this state.
            /// </summary>
            private CountableItem.Type _throwableType;
            /// <summary>
            /// Set false by StartUsing and true by the consumable controller's callback; gates
            /// input, state switching and throwing.
            /// </summary>
            private bool _prepareComplete;

            public void SetThrowableType(CountableItem.Type throwableType)
            {
                _throwableType = throwableType;
            }

            /// <summary>
            /// A pending state change waits until the throwable is prepared.
            /// </summary>
            public override bool IsStateReadyToSwitch()
            {
                return _prepareComplete;
            }

            protected override void OnEnter(PlayerState prevState)
            {
                base.OnEnter(prevState);
				// Sends false for bomb activation while preparing; onPrepareComplete sends true
				// once the throwable is ready.
				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);

				var latePlayerWeaponBehaviour = GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
                latePlayerWeaponBehaviour.ChangeToConsumable();

                // These subscriptions last only while the state is active; OnExit drops all of
                // them with UnsubscribeFromAll.
                GameMessenger.Get<MessageInput>().Subscribe(this);
                GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
                GameMessenger.Get<MessageUsableWeaponPressed>().Subscribe(this);
                GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);

                StartUsing();
            }

            protected override void OnExit()
            {
                GameMessenger.UnsubscribeFromAll(this);
                base.OnExit();
            }

            protected override void OnDestroy()
            {
                // Reuses OnExit so a destroyed state also leaves every message subscription.
                OnExit();
                base.OnDestroy();
            }

            public void OnPlayerMoveToNode(PlayerNode node)
            {
                MoveToNode(node);
            }

            public void OnBombPlantingStarted()
            {
                // Records this state as the planting state's base state before the switch is
                // requested.
                GetState<PlayerStatePlantingBomb>().SetBaseState(typeof(PlayerStatePrepareToThrow));
                StateNeedToBeChangedTo(typeof(PlayerStatePlantingBomb));
            }

            public void OnInput(MessageInput.Type inputType, bool pressed)
            {

                // Every input, even one that would leave the state, is dropped until preparation
                // completes; after that only presses are handled and releases are ignored.
                if (!IsStateReadyToSwitch())
                {
                    return;
                }
                
                if (pressed)
                {
                    ProcessPressed(inputType);
                }
            }

            /// <summary>
            /// Callback passed to ConsumableWeaponController.StartUsing; it unblocks OnInput,
            /// ThrowTo and state switching.
            /// </summary>
            private void onPrepareComplete()
            {
                _prepareComplete = true;
                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(true, true);
            }

            /// <summary>
            /// ThrowTo ignores this request while preparation is unfinished.
            /// </summary>
            public void OnUsableWeaponPressed(Unit unit)
            {
                ThrowTo(unit);
            }

            private void SwitchToThirdPerson()
            {
                // Hides the throwable first, then returns to third person.
                StateNeedToBeChangedTo(typeof(PlayerStateHideThrowable), typeof(PlayerStateThirdPerson));
            }

            /// <summary>
            /// Throwable buttons go to CheckForPressedThrowableType and Fire goes to ProcessFire.
            /// Crouch, rocket, zoom and weapon-switch inputs leave through
            /// PlayerStateHideThrowable. Inputs without a case are ignored.
            /// </summary>
            public void ProcessPressed(MessageInput.Type inputType)
            {
                switch (inputType)
                {
                    case MessageInput.Type.UseFragGrenade:
                        CheckForPressedThrowableType(CountableItem.Type.frag_grenade);
                        break;
                    case MessageInput.Type.UseEMPGrenade:
                        CheckForPressedThrowableType(CountableItem.Type.emp_grenade);
                        break;
                    case MessageInput.Type.UseStickyGrenade:
                        CheckForPressedThrowableType(CountableItem.Type.sticky_grenade);
                        break;
                    case MessageInput.Type.UseThrowingKnife:
                        CheckForPressedThrowableType(CountableItem.Type.knife);
                        break;
                    case MessageInput.Type.Fire:
                        ProcessFire();
                        break;
                    case MessageInput.Type.Crouch:
                        SwitchToFirstPerson();
                        break;
                    case MessageInput.Type.UseLawRocket:
                        SwitchToLawRocketScope();
                        break;
                    case MessageInput.Type.ZoomingSwitch:
                    SwitchToScope();
                    break;
                    case MessageInput.Type.SwitchWeapon:
                        SwitchToThirdPerson();
                        break;
                }
            }

            /// <summary>
            /// Clears the ready flag before starting, so changing type mid-state blocks input again
            /// until the new throwable's callback fires. The HUD is then updated for that type.
            /// </summary>
            private void StartUsing()
            {
                _prepareComplete = false;
                GetPlayerController().ConsumableWeaponController.StartUsing(_throwableType, onPrepareComplete);
                UpdateHUD(_throwableType);
            }

            /// <summary>
            /// Types without a case, such as law_rocket, leave the HUD unchanged.
            /// </summary>
            private void UpdateHUD(CountableItem.Type throwableType)
            {
                switch (throwableType)
                {
                    case CountableItem.Type.emp_grenade:
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.EMPGrenadeThrowing);
                        break;
                    case CountableItem.Type.frag_grenade:
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.FragGrenadeThrowing);
                        break;
                    case CountableItem.Type.sticky_grenade:
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.StickyGrenadeThrowing);
                        break;
                    case CountableItem.Type.knife:
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.KnifeThrowing);
                        break;
                }
            }

            /// <summary>
            /// Pressing the button of the throwable already held puts it away and returns to third
            /// person. Pressing another throwable's button restarts preparation with that type, but
            /// only if its amount from Env.play.rules is above zero. With zero the state stays as
            /// it is, apart from the bomb message already sent. Example: while preparing frag,
            /// pressing EMP with 2 left switches to EMP; with 0 left nothing changes.
            /// </summary>
            private void CheckForPressedThrowableType(CountableItem.Type pressedThrowableType)
            {

				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);

                if (pressedThrowableType == _throwableType)
                {
                    SwitchToThirdPerson();
                    return;
                }

                if (Env.play.rules.GetAmount(pressedThrowableType) > 0)
                {
                    SwitchToNewThrowableType(pressedThrowableType);
                }
            }

            private void SwitchToFirstPerson()
            {
				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
                // Chain: hide the throwable, third person, transition to first person, first
                // person.
                StateNeedToBeChangedTo(typeof(PlayerStateHideThrowable), typeof(PlayerStateThirdPerson), typeof(PlayerStateTransitionTo1), typeof(PlayerStateFirstPerson));
            }

            private void SwitchToFiring()
            {
                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
                // Sets first person as the fire state's base, then walks the same chain as
                // SwitchToFirstPerson and ends in PlayerStateFire.
                GetState<PlayerStateFire>().SetBaseState(typeof(PlayerStateFirstPerson));
                StateNeedToBeChangedTo(typeof(PlayerStateHideThrowable), typeof(PlayerStateThirdPerson), typeof(PlayerStateTransitionTo1), typeof(PlayerStateFirstPerson), typeof(PlayerStateFire));
            }
            
            private void SwitchToScope()
            {
                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
                StateNeedToBeChangedTo(typeof(PlayerStateHideThrowable), typeof(PlayerStateThirdPerson), typeof(PlayerStateTransitionToS), typeof(PlayerStateInScope));
            }

            private void SwitchToLawRocketScope()
            {
				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
                // Goes from hiding the throwable straight into the rocket scope, without passing
                // through third person.
                StateNeedToBeChangedTo(typeof(PlayerStateHideThrowable), typeof(PlayerStateInLawRocketScope));
            }

            /// <summary>
            /// Changing type stays in this state; only the preparation restarts.
            /// </summary>
            private void SwitchToNewThrowableType(CountableItem.Type newThrowableType)
            {
                SetThrowableType(newThrowableType);
                StartUsing();
            }

            private void MoveToNode(PlayerNode node)
            {
				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
                // The move state gets its target before the switch is requested; the chain hides
                // the throwable and passes through third person first.
                GetState<PlayerStateMoveToNode>().SetTargetNode(node);
                StateNeedToBeChangedTo(typeof(PlayerStateHideThrowable), typeof(PlayerStateThirdPerson), typeof(PlayerStateMoveToNode));
            }

            private void ProcessFire()
            {
                // Unless the current consumable weapon is a LawRocketWeapon, Fire puts the
                // throwable away and fires the gun; with a LawRocketWeapon, Fire throws instead.
                if (!(GetPlayerController().ConsumableWeaponController.GetCurrentWeapon() is LawRocketWeapon))
                {
                    SwitchToFiring();
                    return;
                }

                Throw();
            }

            private void Throw()
            {
                Unit unit = null;

                // Aims along the main camera's forward axis, up to the current consumable weapon's
                // range, on the KnifeArea layer only. The Unit is searched from the hit collider's
                // transform up through its parents. A miss, or a hit with no Unit above it, leaves
                // unit null, and the throw still happens with no target.
                var weaponRange = GetPlayerController().ConsumableWeaponController.GetCurrentWeaponRange();
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, weaponRange, KNIFE_AREA_MASK))
                {
                    unit = NGUITools.FindInParents<Unit>(hit.collider.transform);
                }

                ThrowTo(unit);
            }

            private void ThrowTo(Unit unit)
            {
                // Both OnUsableWeaponPressed and Throw reach here, and neither can throw before
                // preparation completes.
                if (!_prepareComplete)
                {
                    return;
                }

                // The target may be null; PlayerStateThrow passes it on to the consumable
                // controller. After the throw the chain returns to third person.
                GetState<PlayerStateThrow>().SetTargetUnit(unit);
                StateNeedToBeChangedTo(typeof(PlayerStateThrow), typeof(PlayerStateThirdPerson));
            }
        }

        /// <summary>
        /// Reload in third person. Entering starts the controller's reload with a callback, drives
        /// XZ motion by animation and Y by physics, and holds switching until the reload ends.
        /// Throwable, rocket, weapon-switch, move and bomb events cut the reload short through
        /// AbortReload. That also marks the reload finished, so the new request can go ahead at
        /// once.
        /// </summary>
        public class PlayerStateReload3 : PlayerInterruptibleState, Message.ISubscriber, MessageBombPlantingStarted.ISubscriber, MessageInput.ISubscriber
        {
            private bool _reloadFinished;

            protected override void OnEnter(PlayerState prevState)
            {
                base.OnEnter(prevState);

                _reloadFinished = false;

                GameMessenger.Get<MessageInput>().Subscribe(this);
                GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);

                // The reload reports its end through OnReloadFinished, which sets the flag that
                // IsStateReadyToSwitch returns.
                GetPlayerController().Reload(OnReloadFinished);
                GetPlayerController().Protagonist.rootMotion.SetXZModeAnimation();
                GetPlayerController().Protagonist.rootMotion.SetYModePhysics();

                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(true, true);
            }

            protected override void OnExit()
            {
                GameMessenger.Get<MessageInput>().Unsubscribe(this);
                GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
                base.OnExit();
            }

            protected override void OnDestroy()
            {
                GameMessenger.Get<MessageInput>().Unsubscribe(this);
                GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
                base.OnDestroy();
            }

            public override bool IsStateReadyToSwitch()
            {
                return _reloadFinished;
            }

            private void OnReloadFinished()
            {
                _reloadFinished = true;
            }

            public void OnInput(MessageInput.Type inputType, bool pressed)
            {
                if (pressed)
                {
                    ProcessPressed(inputType);
                }
            }

            public void OnBombPlantingStarted()
            {
                // Marks the state interrupted and aborts the reload before switching to planting.
                Interruption = true;
                AbortReload();
                StateNeedToBeChangedTo(typeof(PlayerStatePlantingBomb));
            }

            /// <summary>
            /// Unlike PlayerStatePrepareToThrow, there is no readiness check here, so a handled
            /// press aborts the reload immediately. Fire, Reload, Crouch and zoom inputs have no
            /// case and do nothing during a reload.
            /// </summary>
            public void ProcessPressed(MessageInput.Type inputType)
            {
                // The initial value is overwritten before it is read in the one branch that uses
                // it.
                var countableType = CountableItem.Type.sc;

                switch (inputType)
                {
                    case MessageInput.Type.UseEMPGrenade:
                    case MessageInput.Type.UseFragGrenade:
                    case MessageInput.Type.UseThrowingKnife:
                    case MessageInput.Type.UseStickyGrenade:
                        countableType = InputToCountable(inputType);
                        if (GetPlayerController().CanThrow(countableType))
                        {
                            PrepareToThrow(countableType);
                        }

                        return;
                    case MessageInput.Type.UseLawRocket:
                        var playerCrouchingBehaviour = GetPlayerController().Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour;
                        // The rocket scope opens only when IsStandOnShooting is false and CanThrow
                        // allows a law_rocket.
                        if (playerCrouchingBehaviour.IsStandOnShooting == false)
                        {
                            if (GetPlayerController().CanThrow(CountableItem.Type.law_rocket))
                            {
                                SwitchToLawRocketScope();
                            }
                        }

                        return;
                    case MessageInput.Type.SwitchWeapon:
                        SwitchWeapons();
                        return;
                }
            }

            /// <summary>
            /// Only the four throwable inputs map to an item type; any other input throws
            /// ArgumentOutOfRangeException. ProcessPressed calls this only for those four.
            /// </summary>
            private CountableItem.Type InputToCountable(MessageInput.Type input)
            {
                switch (input)
                {
                    case MessageInput.Type.UseEMPGrenade:
                        return CountableItem.Type.emp_grenade;
                    case MessageInput.Type.UseFragGrenade:
                        return CountableItem.Type.frag_grenade;
                    case MessageInput.Type.UseStickyGrenade:
                        return CountableItem.Type.sticky_grenade;
                    case MessageInput.Type.UseThrowingKnife:
                        return CountableItem.Type.knife;
                    default:
                        throw new ArgumentOutOfRangeException("Specified input cannot be mapped to a Countable.");
                }
            }

            private void PrepareToThrow(CountableItem.Type throwableType)
            {
                AbortReload();
                GetState<PlayerStatePrepareToThrow>().SetThrowableType(throwableType);
                StateNeedToBeChangedTo(typeof(PlayerStatePrepareToThrow));
            }

            private void SwitchToLawRocketScope()
            {
                AbortReload();
                StateNeedToBeChangedTo(typeof(PlayerStateInLawRocketScope));
            }

            private void SwitchWeapons()
            {
                AbortReload();
                StateNeedToBeChangedTo(typeof(PlayerStateChangeWeapon3), typeof(PlayerStateThirdPerson));
            }

            protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
            {
                // Move-to-node chain from here is third person, then PlayerStateMoveToNode;
                // OnPlayerMoveToNodeEvent aborts the reload for that move.
                return new[] { typeof(PlayerStateThirdPerson), typeof(PlayerStateMoveToNode) };
            }

            protected override void OnPlayerMoveToNodeEvent()
            {
                AbortReload();
            }

            /// <summary>
            /// Stops the controller's reload, then sets _reloadFinished so IsStateReadyToSwitch no
            /// longer holds back the pending switch, and flags Interruption.
            /// </summary>
            private void AbortReload()
            {
                GetPlayerController().AbortReload();
                _reloadFinished = true;
                Interruption = true;
            }
        }

        /// <summary>
        /// Runs the protagonist to a target node and, on arrival, hands over to a cover, door or
        /// third-person state. On entry it sends false for bomb activation and disables and clears
        /// the transparency controller if one is present.
        /// </summary>
        public class PlayerStateRun : PlayerState, Message.ISubscriber, MessagePlayerArriveToNode.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber, PlayerStateProperty.IMoving  
        {
            private PlayerNode _targetNode;
            private bool _movementComplete;
            private bool _alreadyArrivedToNode;

            public void SetTargetNode(PlayerNode targetNode)
            {
                // Stores the node FindEndNode returns for the given node, not the node itself;
                // OnEnter moves to this stored node and OnPlayerNodeChangeFinished inspects it.
                _targetNode = PlayerNode.FindEndNode(targetNode);
            }
            /// <summary>
            /// When true, OnEnter skips starting the movement; OnExit resets it, so it applies to
            /// one entry only.
            /// </summary>
            public bool alreadyRun { get; set; }

            protected override void OnEnter(PlayerState prevState)
            {
                base.OnEnter(prevState);

                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);

                GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
                GameMessenger.Get<MessagePlayerArriveToNode>().Subscribe(this);

                // Both flags are reset on each entry, so a previous run's arrival cannot unblock
                // this one.
                _movementComplete = false;
                _alreadyArrivedToNode = false;

                if (!alreadyRun)
                {
                    GetPlayerController().MoveToNode(_targetNode);
                }

                var transparency = GetPlayerController().Protagonist.GetComponent<PlayerTransparencyController>();
                if (transparency != null)
                {
                    transparency.enabled = false;
                    transparency.ClearEffect();
                }
            }

            protected override void OnExit()
            {
                alreadyRun = false;
                GameMessenger.Get<MessagePlayerArriveToNode>().Unsubscribe(this);
                GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
                base.OnExit();
            }

            protected override void OnDestroy()
            {
                GameMessenger.Get<MessagePlayerArriveToNode>().Unsubscribe(this);
                GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
                base.OnDestroy();
            }

            public override bool IsStateReadyToSwitch()
            {
                // Either the arrival message, or a node change that stood in for it, lets a
                // pending switch go ahead.
                return _movementComplete || _alreadyArrivedToNode;
            }

            /// <summary>
            /// If arrival was already handled, the finished node change picks the next state:
            /// WaitForDoor for a Finish node with at least one link, otherwise third person. For
            /// example, a Finish node with 0 links goes to third person. If no arrival came first,
            /// this node change is treated as the arrival.
            /// </summary>
            public void OnPlayerNodeChangeFinished(PlayerNode node)
            {
                if (_movementComplete)
                {
                    var isDoorFinish = _targetNode.Type == PlayerNode.NodeType.Finish;
                    if (_targetNode.Links.Count == 0)
                    {
                        isDoorFinish = false;
                    }

                    if (isDoorFinish)
                    {
                        StateNeedToBeChangedTo(typeof(PlayerStateWaitForDoor));
                    }
                    else
                    {
                        StateNeedToBeChangedTo(typeof(PlayerStateThirdPerson));
                    }
                }
                else
                {
                    OnPlayerArriveToNode(node);
                    // Set after OnPlayerArriveToNode, which has already set _movementComplete.
                    _alreadyArrivedToNode = true;
                }
            }

            /// <summary>
            /// Door nodes go to the door-cover arrival state, which receives the node; any other
            /// node goes to the plain cover arrival.
            /// </summary>
            public void OnPlayerArriveToNode(PlayerNode targetNode)
            {
                _movementComplete = true;
                if (!targetNode.IsDoorNode)
                {
                    StateNeedToBeChangedTo(typeof(PlayerStateArriveToCover));
                }
                else
                {
                    GetState<PlayerStateArriveToDoorCover>().SetTargetNode(targetNode);
                    StateNeedToBeChangedTo(typeof(PlayerStateArriveToDoorCover));
                }
            }
        }

        /// <summary>
        /// Cover state with the gun. Entering shows the weapon, gives the player camera control,
        /// sets the normal HUD and starts reaction checks. It may also request a reload or a fire
        /// right away. Presses lead to throwing, scopes, first person, firing, reloading or a
        /// weapon change.
        /// </summary>
        public class PlayerStateThirdPerson : PlayerState, Message.ISubscriber, MessageBombPlantingStarted.ISubscriber, MessageInput.ISubscriber, MessagePlayerMoveToNode.ISubscriber, PlayerStateProperty.IAbleToSwitchWeapon
        {
            /// <summary>
            /// Optional chain requested instead of Fire when Fire is held on entry; it is used once
            /// and then cleared, and it is also cleared on exit.
            /// </summary>
            private Type[] _nextFireQueue;

			public void SetNextFireQueue (Type[] states)
			{
				_nextFireQueue = states;
			}

            protected override void OnEnter(PlayerState prevState)
            {
                base.OnEnter(prevState);

                (GetPlayerController().Protagonist.weaponBehaviour.weapon as PlayerWeapon).gameObject.SetActive(true);

                GameMessenger.Get<MessagePlayerMoving>().Send(false);
                GameMessenger.Get<MessagePlayerControllCamera>().Send(true);
                GameMessenger.Get<MessageInput>().Subscribe(this);
                GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
                GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
                GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);

                // Checked on every entry, so arriving here with no ammo left or with Fire held
                // continues straight into a reload or a fire.
                ReloadOrStartFireIfNeeded();
                
                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(true, true);

                GetPlayerController().Protagonist.reactionBehaviour.StartCheckReaction();
            }

            protected override void OnExit()
            {
                // Exceptions during teardown are logged through ADebug instead of propagating.
                try
                {
                    GameMessenger.UnsubscribeFromAll(this);

                    var protagonist = GetPlayerController().Protagonist;
                    // Reaction checks are stopped only when a protagonist is present.
                    if (protagonist != null)
                    {
                        protagonist.reactionBehaviour.StopCheckReaction();
                    }

                    _nextFireQueue = null;
                    base.OnExit();
                }
                catch(Exception ex) 
                {
                    ADebug.LogError("DDD: PlayerStateThirdPerson.OnExit -> " + ex);
                }
            }

            protected override void OnDestroy()
            {
                try
                {
                    GameMessenger.UnsubscribeFromAll(this);
                    base.OnDestroy();
                }
                catch(Exception ex)
                {
                    ADebug.LogError("DDD: PlayerStateThirdPerson.OnDestroy -> " + ex);
                }
            }

            public void OnPlayerMoveToNode(PlayerNode node)
            {
                MoveToNode(node);
            }

            public void OnBombPlantingStarted()
            {
                StateNeedToBeChangedTo(typeof(PlayerStatePlantingBomb));
            }

            public void OnInput(MessageInput.Type inputType, bool pressed)
            {
                if (pressed)
                {
                    ProcessPressed(inputType);
                }
            }

            private void ReloadOrStartFireIfNeeded()
            {
                var playerWeapon = GetPlayerController().WeaponController.CurrentWeapon;
                var ammoProvider = playerWeapon.ammoProvider;

                // When the ammo provider has no ammo left, the state requests a reload and then
                // third person, and nothing else is checked. Otherwise, if the Fire input is
                // active, the stored queue is requested, or Fire() runs if none was set.
                bool needToReload = !ammoProvider.AnyAmmoLeft();
                if (needToReload)
                {
                    StateNeedToBeChangedTo(typeof(PlayerStateReload3), typeof(PlayerStateThirdPerson));
                    return;
                }

                if (InputMessageActive(MessageInput.Type.Fire))
                {
                    if (_nextFireQueue != null)
                    {
                        GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
                        StateNeedToBeChangedTo(_nextFireQueue);
                        _nextFireQueue = null;
                    }
                    else
                    {
                        Fire();
                    }
                }
            }

            /// <summary>
            /// Throwable presses need CanThrow. The rocket needs IsStandOnShooting false and
            /// CanThrow for law_rocket, and Reload needs CanReload. The other inputs with a case
            /// switch state unconditionally, and inputs without one are ignored.
            /// </summary>
            public void ProcessPressed(MessageInput.Type inputType)
            {
                var countableType = CountableItem.Type.sc;

                switch (inputType)
                {
                    case MessageInput.Type.UseEMPGrenade:
                    case MessageInput.Type.UseFragGrenade:
                    case MessageInput.Type.UseThrowingKnife:
                    case MessageInput.Type.UseStickyGrenade:
                        countableType = InputToCountable(inputType);
                        if (GetPlayerController().CanThrow(countableType))
                        {
                            PrepareToThrow(countableType);
                        }

                        
                        return;
                    case MessageInput.Type.UseLawRocket:
                        var playerCrouchingBehaviour = GetPlayerController().Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour;
                        if (playerCrouchingBehaviour.IsStandOnShooting == false)
                        {
                            if (GetPlayerController().CanThrow(CountableItem.Type.law_rocket))
                            {
                                SwitchToLawRocketScope();
                            }
                        }

                        return;
                    case MessageInput.Type.Crouch:
                        SwitchToFirstPerson();
                        break;
                    case MessageInput.Type.Fire:
                        Fire();
                        break;
                    case MessageInput.Type.Reload:
                        if (GetPlayerController().CanReload())
                        {
                            Reload();
                        }

                        break;
                    case MessageInput.Type.ZoomingSwitch:
                        SwitchToScope();
                        break;
                    case MessageInput.Type.SwitchWeapon:
                        StateNeedToBeChangedTo(typeof(PlayerStateChangeWeapon3), typeof(PlayerStateThirdPerson));
                        break;
                }
            }

            private CountableItem.Type InputToCountable(MessageInput.Type input)
            {
                switch (input)
                {
                    case MessageInput.Type.UseEMPGrenade:
                        return CountableItem.Type.emp_grenade;
                    case MessageInput.Type.UseFragGrenade:
                        return CountableItem.Type.frag_grenade;
                    case MessageInput.Type.UseStickyGrenade:
                        return CountableItem.Type.sticky_grenade;
                    case MessageInput.Type.UseThrowingKnife:
                        return CountableItem.Type.knife;
                    default:
                        throw new ArgumentOutOfRangeException("Specified input cannot be mapped to a Countable.");
                }
            }

            private void SwitchToFirstPerson()
            {
				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
                // From here the view transition goes straight to first person, with no throwable
                // to hide.
                StateNeedToBeChangedTo(typeof(PlayerStateTransitionTo1), typeof(PlayerStateFirstPerson));
            }

            private void PrepareToThrow(CountableItem.Type throwableType)
            {
				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
                GetState<PlayerStatePrepareToThrow>().SetThrowableType(throwableType);
                StateNeedToBeChangedTo(typeof(PlayerStatePrepareToThrow));
            }

            private void SwitchToScope()
            {
                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
                StateNeedToBeChangedTo(typeof(PlayerStateTransitionToS), typeof(PlayerStateInScope));
            }

            private void SwitchToLawRocketScope()
            {
                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
                StateNeedToBeChangedTo(typeof(PlayerStateInLawRocketScope));
            }

            /// <summary>
            /// Sniper weapons open the scope instead of firing. Other weapons set first person as
            /// the fire state's base and pass through the first-person transition into
            /// PlayerStateFire.
            /// </summary>
            private void Fire()
            {
                var playerWeapon = GetPlayerController().WeaponController.CurrentWeapon;
                if (playerWeapon.type == WeaponType.Sniper)
                {
                    SwitchToScope();
                    return;
                }

                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
                GetState<PlayerStateFire>().SetBaseState(typeof(PlayerStateFirstPerson));
                StateNeedToBeChangedTo(typeof(PlayerStateTransitionTo1), typeof(PlayerStateFire));
            }

            private void Reload()
            {
                StateNeedToBeChangedTo(typeof(PlayerStateReload3), typeof(PlayerStateThirdPerson));
            }

            private void MoveToNode(PlayerNode node)
            {
                GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
                GetState<PlayerStateMoveToNode>().SetTargetNode(node);
                // Unlike the move in PlayerStatePrepareToThrow, the chain is only the move state,
                // because there is no throwable to hide.
                StateNeedToBeChangedTo(typeof(PlayerStateMoveToNode));
            }

            /// <summary>
            /// Pins XZ root motion at the current node's position and forward rotation, and leaves
            /// Y to physics.
            /// </summary>
            private void PlaceToCurrentNode()
            {
                var currentNode = GetPlayerController().Protagonist.travelingBehaviour.CurrentNode as PlayerNode;

                GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint(currentNode.transform.position, currentNode.NodeForwardRotation);

                GetPlayerController().Protagonist.rootMotion.SetYModePhysics();
            }

            private void InterruptBombPlanting()
            {
                GameMessenger.Get<MessageBombPlantingInterrupted>().Send();
            }
        }

        /// <summary>
        /// Performs the throw prepared in PlayerStatePrepareToThrow along the current node's
        /// forward direction, at an optional target unit, then restores the gun. Switching waits
        /// for the controller's completion callback.
        /// </summary>
        public class PlayerStateThrow : PlayerState
        {
            private Unit _unit;
            private bool _throwComplete;

            public void SetTargetUnit(Unit unit)
            {
                _unit = unit;
            }

            public override bool IsStateReadyToSwitch()
            {
                return _throwComplete;
            }

            protected override void OnEnter(PlayerState prevState)
            {
                base.OnEnter(prevState);
				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
                _throwComplete = false;
                // The direction comes from the node the protagonist stands at, not from the
                // camera; OnThrowComplete unblocks switching.
                GetPlayerController().ConsumableWeaponController.Throw(GetPlayerController().Protagonist.travelingBehaviour.CurrentNode.transform.forward, _unit, OnThrowComplete);
            }

            protected override void OnExit()
            {
                // On exit the target is dropped and root motion is pinned to the current node's
                // position and forward rotation. The weapon behaviour then changes back to the
                // weapon, undoing ChangeToConsumable from PlayerStatePrepareToThrow.
                _unit = null;

                var currentNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
                GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint(currentNode.transform.position, currentNode.NodeForwardRotation);
                var latePlayerWeaponBehaviour = GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
                latePlayerWeaponBehaviour.ChangeToWeapon();
                base.OnExit();
            }

            private void OnThrowComplete()
            {
                _throwComplete = true;
            }
        }
}
