/*
 * Shows short HUD callouts for critical hits, headshots and multi-kills. Damage and death messages
 * push localized texts into a queue. Update shows at most one per frame, and only after the
 * previous message's appear animation has ended. Messages come from a pool of eight prefab
 * instances under MessagesAnchor. A message shown while the last one is still visible is placed
 * one row lower while the anchor animates one row up, so the column scrolls. Once nothing is
 * showing, the anchor snaps back to zero. Each message returns itself to the pool when its
 * disappear animation finishes.
 */
using UnityEngine;
using Zenmetor.Localization;
using System.Collections.Generic;
using Zenmetor.Destructible;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HUDKillInfo : MonoBehaviour,
        MessageUnitReadyToDie.ISubscriber, MessageUnitDamaged.ISubscriber
    {
        #region Constants
        const string MESSAGE_PREFAB_PATH = "GUI/HUD/Prefabs/HUDKillInfoMessage";

        const float MESSAGES_SHIFT_Y = 35;
        const int INITIAL_MESSAGES_COUNT = 8;

        /// <summary>
        /// Seconds after a reported multi-kill during which further kills are neither counted nor
        /// reported.
        /// </summary>
        const float MULTIPLE_MULTI_KILLS_MINIMUM_INTERVAL = 0.5f;
        #endregion

       #region PublicVariables

        public Color MultiKillColor;
        public Color CriticalColor;
        public Color HeadshotColor;

        public Transform MessagesAnchor;

        #endregion

        #region PrivateVariables

        /// <summary>
        /// Number of kills needed within _multikillTimeInterval. Awake sets this to 2 kills within
        /// 0.1 s.
        /// </summary>
        int _multikillEnemiesCount;
        float _multikillTimeInterval;
        /// <summary>
        /// Times of the most recent kills, trimmed to _multikillEnemiesCount entries.
        /// </summary>
        Queue<float> _killTimeQueue = new Queue<float>(INITIAL_MESSAGES_COUNT);
        float _lastMultiKillTime;

        Stack<HUDKillInfoMessage> _inactiveMessages = new Stack<HUDKillInfoMessage>(INITIAL_MESSAGES_COUNT);

        Queue<string> _messageQueue = new Queue<string>();
        /// <summary>
        /// Paces the queue and decides whether a new message stacks below this one.
        /// </summary>
        HUDKillInfoMessage _lastMessage;

        float _messagesAnchorY;
        UIAnimationMoveAbsolute _messagesAnchorMoveAnimation;

        #endregion

        #region Method

        #region MessageUnitDamaged.ISubscriber implementation

        public void OnUnitDamaged(Unit unit, IWeapon weapon, global::Zenmetor.Destructible.DamageDescription damage, Hitable hitable)
        {
            if (damage.critical)
            {
                AddMessage(Strings.GetString("LID_CRITICAL"), CriticalColor);
            }
        }

        #endregion
        #region MessageUnitReadyToDie.ISubscriber implementation

        public void OnUnitReadyToDie(Unit unit, IWeapon weapon, global::Zenmetor.Destructible.DamageDescription damage, Hitable hitable)
        {
            if (IsHeadshot(hitable, weapon))
                AddMessage(Strings.GetString("LID_HEADSHOT"), HeadshotColor);

            if (CheckMultiKill(Time.time))
                AddMessage(Strings.GetString("LID_MULTI_KILL"), MultiKillColor);
        }

        #endregion

        void Awake()
        {
            _multikillEnemiesCount = 2;
            _multikillTimeInterval = 0.1f;

            // Subscribe
            GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
            GameMessenger.Get<MessageUnitDamaged>().Subscribe(this);

            // Created at runtime on the anchor and reused by every shift.
            _messagesAnchorMoveAnimation = MessagesAnchor.gameObject.AddComponent<UIAnimationMoveAbsolute>();

            PreloadMessages();
        }

        void Update()
        {
            if (_messageQueue.Count > 0)
                if (_lastMessage == null || !_lastMessage.IsAppearPlaying())
                    ShowMessage(_messageQueue.Dequeue());
        }

        void OnDestroy()
        {
            // Unsubscribe
            GameMessenger.Get<MessageUnitReadyToDie>().Unsubscribe(this);
            GameMessenger.Get<MessageUnitDamaged>().Unsubscribe(this);
        }

        bool IsHeadshot(Hitable hitable, IWeapon weapon)
        {
            if (hitable == null || !(hitable.destructible is AIDestructible))
                return false;

            return weapon is PlayerWeapon && ((AIDestructible)hitable.destructible).HeadHitable == hitable;
        }

        bool CheckMultiKill(float time)
        {
            // Example: kills at 10.00 and 10.05 leave the queue as [10.00, 10.05]. Since 0.05 <
            // 0.1, this returns true and stores 10.05. A kill at 10.30 then returns false before
            // being enqueued, because 0.25 < 0.5.
            if (time - _lastMultiKillTime < MULTIPLE_MULTI_KILLS_MINIMUM_INTERVAL)
                return false;

            _killTimeQueue.Enqueue(time);

            while (_killTimeQueue.Count > _multikillEnemiesCount)
                _killTimeQueue.Dequeue();

            if (_killTimeQueue.Count == _multikillEnemiesCount && time - _killTimeQueue.Peek() < _multikillTimeInterval)
            {
                _lastMultiKillTime = time;
                return true;
            }

            return false;
        }

        void PreloadMessages()
        {
            Object messagePrefab = Resources.Load(MESSAGE_PREFAB_PATH);
            for (int i = 0; i < INITIAL_MESSAGES_COUNT; i++)
            {
                GameObject messageObject = Instantiate(messagePrefab) as GameObject;
                messageObject.PlaceUnder(MessagesAnchor);

                var message = messageObject.GetComponent<HUDKillInfoMessage>();
                ResetMessage(message);
            }
        }

        void AddMessage(string text, UnityEngine.Color color)
        {
            _messageQueue.Enqueue(text);
        }

        void ShowMessage(string text)
        {
            // When all eight instances are in use, the text that Update has already dequeued is
            // dropped.
            if (_inactiveMessages.Count == 0)
                return;

            Vector3 localPosition = new Vector3(0, 0, 0);

            // IsShowing is the message's active flag, so stacking continues until the previous
            // message has finished disappearing and reset itself.
            if (_lastMessage != null && _lastMessage.IsShowing())
            {
                localPosition = _lastMessage.transform.localPosition;
                localPosition.y -= MESSAGES_SHIFT_Y;
                ShiftMessagesAnchor();
            }
            else
            {
                ResetMessagesAnchor();
            }

            var message = _inactiveMessages.Pop();
            message.transform.localPosition = localPosition;
            // This callback returns the message to the pool when its disappear animation
            // completes.
            message.Init(text, Color.white, () => ResetMessage(message));

            _lastMessage = message;
        }

        void ShiftMessagesAnchor()
        {
            _messagesAnchorY += MESSAGES_SHIFT_Y;

            // Starts from the anchor's current position, not the last target, so a shift begun
            // mid-animation continues from where the anchor is. It moves 35 units over 0.2 s with
            // a circular ease-out.
            _messagesAnchorMoveAnimation.Setup(MessagesAnchor.transform.localPosition, new Vector3(0, _messagesAnchorY, 0), 0, 0.2f, Interpolators.EasingType.CircularOut);
            _messagesAnchorMoveAnimation.ForcePlay();
        }

        void ResetMessagesAnchor()
        {
            _messagesAnchorMoveAnimation.Stop();
            MessagesAnchor.transform.localPosition = Vector3.zero;
            _messagesAnchorY = 0;
        }

        void ResetMessage(HUDKillInfoMessage message)
        {
            message.Reset();
            _inactiveMessages.Push(message);
        }

        #endregion
    }
}
