/*
 * Moves a character actor into a player node by pairing animator state changes with a root-motion
 * trajectory read from a MatchTargetCurve asset. PerformNodeArrival does the setup. It picks a
 * curve name from the node kind (door, standing or sitting), the overpass side and the crouch type
 * and side. It then loads and caches that curve, sets animator parameters and a base-layer action
 * id, and subscribes to the animation behaviour's transition tag events. When a transition tagged
 * with an arrival curve name starts, root motion follows the curve toward the node. When a crouch
 * idle transition ends, or a motion transition ends during an arrival, FinishArrive runs the
 * caller's callback once and unsubscribes. PerformNodeArrival and the event handlers rely on the
 * references cached by Init.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3;
using System.Collections.Generic;

namespace Zenmetor.Actor
{
    public class PlayerNodeArrivalBehaviour : Actor.Behaviour
    {



        /// <summary>
        /// Base-layer action ids written to the animation behaviour: 60 for non-door nodes and 61
        /// for door nodes. OnTransitionEnded sets the action back to 0.
        /// </summary>
        private const int ARRIVE_ACTION_ID = 60;
        private const int ARRIVE_TO_DOOR_ACTION_ID = 61;
        /// <summary>
        /// Resource folder prefix. GetCurveByName appends a curve name to it, giving for example
        /// "MatchTargeting/arrive_forward_left".
        /// </summary>
        public const string MATCH_TARGET_CURVE_PATH = "MatchTargeting/";


        /// <summary>
        /// Curve asset names. The constructor also hashes each one with Animator.StringToHash to
        /// build the transition tag keys, so a transition only starts the trajectory when its tag
        /// hash equals the hash of one of these strings.
        /// </summary>
        private const string ARRIVE_SIT_FWD_L_CURVE = "arrive_forward_left";
        private const string ARRIVE_SIT_FWD_R_CURVE = "arrive_forward_right";
        private const string ARRIVE_SIT_R_T_L_CURVE = "arrive_right_to_left";
        private const string ARRIVE_SIT_R_T_R_CURVE = "arrive_right_to_right";
        private const string ARRIVE_SIT_L_T_R_CURVE = "arrive_left_to_right";
        private const string ARRIVE_SIT_L_T_L_CURVE = "arrive_left_to_left";

        private const string ARRIVE_STAND_FWD_R_CURVE = "stand_arrive_forward_right";
        private const string ARRIVE_STAND_FWD_L_CURVE = "stand_arrive_forward_left";
        private const string ARRIVE_STAND_R_T_L_CURVE = "stand_arrive_right_to_left";
        private const string ARRIVE_STAND_R_T_R_CURVE = "stand_arrive_right_to_right";
        private const string ARRIVE_STAND_L_T_R_CURVE = "stand_arrive_left_to_right";
        private const string ARRIVE_STAND_L_T_L_CURVE = "stand_arrive_left_to_left";

        private const string ARRIVE_TO_DOOR_RIGHT_CURVE = "arrive_to_door_right";
        private const string ARRIVE_TO_DOOR_LEFT_CURVE = "arrive_to_door_left";
        private const string ARRIVE_TO_AUTO_DOOR_LEFT_CURVE = "arrive_to_automated_door_left";
        private const string ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE = "arrive_to_automated_door_right";


        /// <summary>
        /// Reference taken from the actor in Init and released in Cleanup.
        /// </summary>
        CharacterActor.AnimationBehaviour _animationBeh;
        IRootMotion _rootMotion;
        IMotionBehaviour _motionBehaviour;
        /// <summary>
        /// Last loaded curve. PerformNodeArrival and RequiredNodeArrivalDistance reload it only
        /// when the requested name differs from this curve's name, so a distance query followed by
        /// an arrival with the same arguments loads the asset once.
        /// </summary>
        MatchTargetCurve _currentCurve;
        /// <summary>
        /// Caller's callback, held until FinishArrive invokes and clears it.
        /// </summary>
        Action _onFinished;
        PlayerNode _targetNode;

        /// <summary>
        /// Keyed by the hashes of the sixteen arrival curve names. Both transition handlers look up
        /// the incoming tag hash among these keys.
        /// </summary>
        Dictionary<int, string> AvailaibleTransitionsArriveStart;

        public PlayerNodeArrivalBehaviour()
        {

            AvailaibleTransitionsArriveStart = new Dictionary<int, string>(){
                { Animator.StringToHash(ARRIVE_SIT_L_T_R_CURVE), ARRIVE_SIT_L_T_R_CURVE},
                { Animator.StringToHash(ARRIVE_SIT_L_T_L_CURVE), ARRIVE_SIT_L_T_R_CURVE},
                {Animator.StringToHash(ARRIVE_SIT_R_T_R_CURVE), ARRIVE_SIT_R_T_R_CURVE},
                {Animator.StringToHash(ARRIVE_SIT_R_T_L_CURVE), ARRIVE_SIT_R_T_L_CURVE},
                {Animator.StringToHash(ARRIVE_SIT_FWD_L_CURVE), ARRIVE_SIT_FWD_L_CURVE},
                {Animator.StringToHash(ARRIVE_SIT_FWD_R_CURVE), ARRIVE_SIT_FWD_R_CURVE},

                {Animator.StringToHash(ARRIVE_STAND_L_T_R_CURVE), ARRIVE_STAND_L_T_R_CURVE},
                {Animator.StringToHash(ARRIVE_STAND_L_T_L_CURVE), ARRIVE_STAND_L_T_L_CURVE},
                {Animator.StringToHash(ARRIVE_STAND_R_T_R_CURVE), ARRIVE_STAND_R_T_R_CURVE},
                {Animator.StringToHash(ARRIVE_STAND_R_T_L_CURVE), ARRIVE_STAND_R_T_L_CURVE},
                {Animator.StringToHash(ARRIVE_STAND_FWD_L_CURVE), ARRIVE_STAND_FWD_L_CURVE},
                {Animator.StringToHash(ARRIVE_STAND_FWD_R_CURVE), ARRIVE_STAND_FWD_R_CURVE},

                {Animator.StringToHash(ARRIVE_TO_DOOR_LEFT_CURVE), ARRIVE_TO_DOOR_LEFT_CURVE},
                {Animator.StringToHash(ARRIVE_TO_DOOR_RIGHT_CURVE), ARRIVE_TO_DOOR_RIGHT_CURVE},
                {Animator.StringToHash(ARRIVE_TO_AUTO_DOOR_LEFT_CURVE), ARRIVE_TO_AUTO_DOOR_LEFT_CURVE},
			    {Animator.StringToHash(ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE), ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE}};
        }

        /// <summary>
        /// Transition tag hash that makes OnTransitionStarted switch root motion to
        /// SetXZModeAnimation.
        /// </summary>
        private static int TAG_GO_TO_DOOR = Animator.StringToHash("exit_from_door_cover");

        /// <summary>
        /// Animator parameter hashes registered through AddParameterWatch: door_opening triggers
        /// OpenDoor and player_controll_camera triggers ControllCamera.
        /// </summary>
        private static int OPEN_DOOR_CURVE_ID = Animator.StringToHash("door_opening");
        private static int PLAYER_CAN_START_CONTROLL_CAMERA = Animator.StringToHash("player_controll_camera");
        // TRANSITIONS TAGS
        private static int TAG_CROUCH = Animator.StringToHash("crouch_idle");
        /// <summary>
        /// Ending a crouch_idle transition always finishes the arrival. Ending a motion transition
        /// finishes it only once the trajectory has started, that is while arriveInProgress is
        /// true.
        /// </summary>
        private static int TAG_CONTINUE_RUNNING = Animator.StringToHash("motion");

        /// <summary>
        /// The actor must expose both the character animation and actor motion interfaces. The
        /// casts below read its animation behaviour, root motion and motion behaviour.
        /// </summary>
        public override void Init(Actor actor)
        {
            base.Init(actor);
            Assertion.Check(actor is CharacterActor.ICharacterAnimation);
            _animationBeh = (actor as CharacterActor.ICharacterAnimation).animationBehaviour;
            Assertion.Check(actor is IActorMotion);
            _rootMotion = (actor as IActorMotion).rootMotion;
            _motionBehaviour = (actor as IActorMotion).motionBehaviour;
        }

        /// <summary>
        /// Set true by OpenDoor when the door_opening parameter fires, and reset to false by each
        /// PerformNodeArrival.
        /// </summary>
        public bool isDoorOpened { get; private set; }

        /// <summary>
        /// True from the moment MatchTargetNode starts the trajectory until FinishArrive completes.
        /// PerformNodeArrival also resets it to false.
        /// </summary>
        public bool arriveInProgress { get; private set; }

        /// <summary>
        /// Curve cached by the last PerformNodeArrival or RequiredNodeArrivalDistance call. It is
        /// null if the load failed or neither method has run.
        /// </summary>
        public MatchTargetCurve arriveCurve
        {
            get { return _currentCurve; }
        }

        #region OVERRIDERS

        /// <summary>
        /// Кода игровая карта завершена ...
        /// </summary>
        public override void Cleanup()
        {
            // Releases the references taken in Init before the base cleanup runs.
            _animationBeh = null;
            _rootMotion = null;
            _motionBehaviour = null;
            base.Cleanup();
        }
        #endregion

        #region PUBLIC METODS

        /// <summary>
        /// Starts an arrival without waiting for it. onFinished is invoked later from FinishArrive,
        /// and the two handlers subscribed here are removed only there.
        /// </summary>
        public void PerformNodeArrival(PlayerNode targetNode,
            PlayerNodeLink.CrouchTypesEnum crouchType,
            PlayerNodeLink.CrouchingSideEnum crouchSide,
            Action onFinished)

        {
            // Устанавливаем колбеки на события транзишин в аниматоре
            _animationBeh.baseLayerTransitionTagEventStart += OnTransitionStarted;
            _animationBeh.baseLayerTransitionTagEventEnd += OnTransitionEnded;

            // Пытвемся получить текущую кривую по типу который передан в аргументах
            string curveName = GetCurveName(targetNode, crouchType, crouchSide);

            // Если нету в резерве то грузим нужную кривую 
            if (_currentCurve == null || curveName != _currentCurve.name)
            {
                // The loaded asset is cast with as, so a missing asset or one of another type
                // leaves _currentCurve null.
                _currentCurve = GetCurveByName(curveName);
            }

            // Вненсения начальных настроек

            _onFinished = onFinished;
            _targetNode = targetNode;
            isDoorOpened = false;
            arriveInProgress = false;
            // Zeroes the motion behaviour's speed before the arrival action is set.
            _motionBehaviour.moveSpeed = 0;

            // не совсем понятно для чего он 
            _animationBeh.animator.SetBool("side", !(_targetNode.NodeOverpassType == PlayerNode.OverpassType.Left));
            // "side" above is true for every overpass type except Left, and "isStanding" mirrors
            // the node's standing flag.
            _animationBeh.animator.SetBool("isStanding", _targetNode.IsStandingNode);
            // Registered for door and non-door arrivals alike, so ControllCamera can run during
            // either.
            _animationBeh.AddParameterWatch(PLAYER_CAN_START_CONTROLL_CAMERA, ControllCamera);

            // Door nodes select action 61, pass the door type to the animator as an integer and
            // watch door_opening so that OpenDoor runs. Other nodes select action 60 and set
            // "arrive".
            if (targetNode.IsDoorNode)
            {
                // Отсылка к конечному автомату аниматора тут
                _animationBeh.BaseLayerAction = ARRIVE_TO_DOOR_ACTION_ID;

                _animationBeh.animator.SetInteger("door_type", (int)_targetNode.TypeOfDoor);
                _animationBeh.AddParameterWatch(OPEN_DOOR_CURVE_ID, OpenDoor);
            }
            else
            {
                // Отсылка к конечному автомату аниматора тут
                _animationBeh.BaseLayerAction = ARRIVE_ACTION_ID;

                // Traced through the checks below: Slide with side Right gives -1, Flip with side
                // Left gives 1, and Forward or any other crouch type gives 0 whatever the side.
                int arriveType = 0; // 0 - forward
                if ((crouchType == PlayerNodeLink.CrouchTypesEnum.Flip
                || crouchType == PlayerNodeLink.CrouchTypesEnum.Slide)
                && crouchSide == PlayerNodeLink.CrouchingSideEnum.Right)
                    arriveType = -1; // left
                else
                if ((crouchType == PlayerNodeLink.CrouchTypesEnum.Flip
                || crouchType == PlayerNodeLink.CrouchTypesEnum.Slide)
                && crouchSide != PlayerNodeLink.CrouchingSideEnum.Right)
                    arriveType = 1; // right

                // Не совсем понятно для чего это нам надо
                _animationBeh.animator.SetInteger("arrive", arriveType);
            }
        }

        /// <summary>
        /// Returns the cover distance the chosen curve needs, or 0 when the curve could not be
        /// loaded. It also replaces the cached curve, which PerformNodeArrival then reuses for the
        /// same arguments.
        /// </summary>
        public float RequiredNodeArrivalDistance(PlayerNode targetNode,
            PlayerNodeLink.CrouchTypesEnum crouchType,
            PlayerNodeLink.CrouchingSideEnum crouchSide)
        {
            // Пытвемся получить текущую кривую по типу который передан в аргументах
            string curveName = GetCurveName(targetNode, crouchType, crouchSide);

            // Если нету в резерве то грузим нужную кривую 
            if (_currentCurve == null || curveName != _currentCurve.name)
            {
                _currentCurve = GetCurveByName(curveName);
            }

            return _currentCurve != null ? _currentCurve.requiredDistanceToCover : 0;
        }
        #endregion

        #region PRIVATE METODS

        /// <summary>
        /// Runs through the parameter watch and broadcasts true on MessagePlayerControllCamera.
        /// </summary>
        private void ControllCamera()
        {
            GameMessenger.Get<MessagePlayerControllCamera>().Send(true);
        }

        /// <summary>
        /// Sends the target node with MessagePlayerStartOpeningDoor, then sets isDoorOpened.
        /// </summary>
        private void OpenDoor()
        {
            GameMessenger.Get<MessagePlayerStartOpeningDoor>().Send(_targetNode);
            isDoorOpened = true;
        }


        /// <summary>
        /// Определиние имени кривой по ноде 
        /// и по типу движения которая зашивается в глубже вызванных функциях
        /// </summary>
        private string GetCurveName(PlayerNode targetNode, PlayerNodeLink.CrouchTypesEnum crouchType, PlayerNodeLink.CrouchingSideEnum crouchSide)
        {
            // Every branch below overwrites this empty value, either with a preset or through a
            // switch default, so the result is always one of the curve constants.
            string resultCurveName = string.Empty;

            // Door nodes ignore crouch type and side. Their curve depends only on the overpass
            // side and the door type.
            if (targetNode.IsDoorNode)
            {
                if (targetNode.NodeOverpassType != PlayerNode.OverpassType.Left)
                {
                    // Preset for door types other than Wing and Auto, which keep the plain door
                    // curve.
                    resultCurveName = ARRIVE_TO_DOOR_RIGHT_CURVE;

                    switch (targetNode.TypeOfDoor)
                    {
                        case Zenmetor.ContractKiller3.PlayerNode.DoorType.Wing:
                            resultCurveName = ARRIVE_TO_DOOR_RIGHT_CURVE;
                            break;

                        case Zenmetor.ContractKiller3.PlayerNode.DoorType.Auto:
                            resultCurveName = ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE;
                            break;
                    }
                }
                else
                {
                    resultCurveName = ARRIVE_TO_DOOR_LEFT_CURVE;

                    switch (targetNode.TypeOfDoor)
                    {
                        case Zenmetor.ContractKiller3.PlayerNode.DoorType.Wing:
                            resultCurveName = ARRIVE_TO_DOOR_LEFT_CURVE;
                            break;

                        case Zenmetor.ContractKiller3.PlayerNode.DoorType.Auto:
                            resultCurveName = ARRIVE_TO_AUTO_DOOR_LEFT_CURVE;
                            break;
                    }
                }
            }
            else if (targetNode.IsStandingNode)
            {
                // The standing and sitting branches share one mapping. Forward and unlisted crouch
                // types use the forward curve. Slide and Flip use left_to_* when crouchSide is
                // Right and right_to_* otherwise. The suffix is left only for overpass type Left.
                if (targetNode.NodeOverpassType != PlayerNode.OverpassType.Left)
                {
                    switch (crouchType)
                    {
                        case PlayerNodeLink.CrouchTypesEnum.Forward:
                            resultCurveName = ARRIVE_STAND_FWD_R_CURVE;
                            break;

                        case PlayerNodeLink.CrouchTypesEnum.Slide:
                        case PlayerNodeLink.CrouchTypesEnum.Flip:
                            // Example: overpass not Left, Slide, crouchSide Right gives
                            // "stand_arrive_left_to_right". The same move with crouchSide Left
                            // gives "stand_arrive_right_to_right".
                            if (crouchSide != PlayerNodeLink.CrouchingSideEnum.Right)
                                resultCurveName = ARRIVE_STAND_R_T_R_CURVE;
                            else
                                resultCurveName = ARRIVE_STAND_L_T_R_CURVE;
                            break;

                        default:
                            resultCurveName = ARRIVE_STAND_FWD_R_CURVE;
                            break;
                    }
                }
                else
                {
                    switch (crouchType)
                    {
                        case PlayerNodeLink.CrouchTypesEnum.Forward:
                            resultCurveName = ARRIVE_STAND_FWD_L_CURVE;
                            break;

                        case PlayerNodeLink.CrouchTypesEnum.Slide:
                        case PlayerNodeLink.CrouchTypesEnum.Flip:
                            if (crouchSide != PlayerNodeLink.CrouchingSideEnum.Right)
                                resultCurveName = ARRIVE_STAND_R_T_L_CURVE;
                            else
                                resultCurveName = ARRIVE_STAND_L_T_L_CURVE;
                            break;

                        default:
                            resultCurveName = ARRIVE_STAND_FWD_L_CURVE;
                            break;
                    }
                }
            }
            else
            {
                // If node not door nor standing
                if (targetNode.NodeOverpassType != PlayerNode.OverpassType.Left)
                {

                    // Example: a sitting node whose overpass is not Left, with crouch type
                    // Forward, gives "arrive_forward_right".
                    switch (crouchType)
                    {
                        case PlayerNodeLink.CrouchTypesEnum.Forward:
                            resultCurveName = ARRIVE_SIT_FWD_R_CURVE;
                            break;

                        case PlayerNodeLink.CrouchTypesEnum.Slide:
                        case PlayerNodeLink.CrouchTypesEnum.Flip:
                            if (crouchSide != PlayerNodeLink.CrouchingSideEnum.Right)
                                resultCurveName = ARRIVE_SIT_R_T_R_CURVE;
                            else
                                resultCurveName = ARRIVE_SIT_L_T_R_CURVE;
                            break;

                        default:
                            resultCurveName = ARRIVE_SIT_FWD_R_CURVE;
                            break;
                    }
                }
                else
                {
                    switch (crouchType)
                    {
                        case PlayerNodeLink.CrouchTypesEnum.Forward:
                            resultCurveName = ARRIVE_SIT_FWD_L_CURVE;
                            break;

                        case PlayerNodeLink.CrouchTypesEnum.Slide:
                        case PlayerNodeLink.CrouchTypesEnum.Flip:
                            if (crouchSide != PlayerNodeLink.CrouchingSideEnum.Right)
                                resultCurveName = ARRIVE_SIT_R_T_L_CURVE;
                            else
                                resultCurveName = ARRIVE_SIT_L_T_L_CURVE;
                            break;

                        default:
                            resultCurveName = ARRIVE_SIT_FWD_L_CURVE;
                            break;
                    }
                }
            }
            return resultCurveName;
        }

        private MatchTargetCurve GetCurveByName(string curveName)
        {
            // Loads by resource path, for example "MatchTargeting/arrive_to_door_left". The as
            // cast yields null instead of throwing when the asset is of another type.
            return (Utils.Load(MATCH_TARGET_CURVE_PATH + curveName)) as MatchTargetCurve;
        }

#pragma warning disable
        /// <summary>
        /// Колбек начала транзишина
        /// </summary>
        private void OnTransitionStarted(int transitionID)
        {
            // Если такие транзшин есть в массиве (хешей в списке)
            if (AvailaibleTransitionsArriveStart.ContainsKey(transitionID))
            {
                // A transition tagged with an arrival curve name starts the curve-driven move
                // toward the node.
                MatchTargetNode();
            }
            // Если же транзишин ведет к дверям, переключаем рутмоушен в режим анимации
            else if (transitionID == TAG_GO_TO_DOOR)
            {
                // Door exit transitions hand XZ movement back to the animation.
                _rootMotion.SetXZModeAnimation();
            }
        }

        /// <summary>
        /// Колбек по завершениию транзишина
        /// </summary>
        private void OnTransitionEnded(int transitionID)
        {
            // Если транзишины переключения точки прибытия 
            if (AvailaibleTransitionsArriveStart.ContainsKey(transitionID))
            {
                // Устанавливем флаг на анимации 
                _animationBeh.BaseLayerAction = 0;
            }

            // Костылики на завершение задачи
            if (TAG_CROUCH == transitionID ||
               (TAG_CONTINUE_RUNNING == transitionID && arriveInProgress))
            {
                // Runs the callback at most once per arrival, because FinishArrive clears
                // _onFinished. A motion tag seen before the trajectory starts is ignored.
                FinishArrive(true);
            }

        }

        /// <summary>
        /// Функция завершения бега до точки арайва
        /// </summary>
        private void FinishArrive(bool complete)
        {
            // Root motion passes its own completion flag here. When that flag is false nothing
            // changes: the handlers stay subscribed and the callback stays pending.
            if (!complete)
                return;

            // вызов коллбека с задачей на завершение
            if (_onFinished != null)
            {
                _onFinished();
                // Cleared after the call so that a second finish, from root motion or a transition
                // end, does not repeat it.
                _onFinished = null;
            }


            // Снимаем коллбеки с ивенты
            _animationBeh.baseLayerTransitionTagEventEnd -= OnTransitionEnded;
            // Matches the subscriptions made in PerformNodeArrival. From here on transition tags
            // are ignored until the next arrival.
            _animationBeh.baseLayerTransitionTagEventStart -= OnTransitionStarted;

            arriveInProgress = false;
        }

        /// <summary>
        /// Используем рутМоушен который входил доп классом по смене ротейшонов и поинтов
        /// рутМоушен совершает перемещение по точки
        /// </summary>
        private void MatchTargetNode()
        {
            // Hands FinishArrive to root motion as its completion callback, so the arrival can end
            // from the trajectory or from OnTransitionEnded. The curve passed here is the one
            // PerformNodeArrival loaded.
            _rootMotion.SetXZModeTrajectory(FinishArrive, _targetNode.NodeForward, _currentCurve);
            arriveInProgress = true;
        }

#pragma warning restore 
        #endregion
    }
}
