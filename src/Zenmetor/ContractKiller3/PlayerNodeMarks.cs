/*
 * Shows a pooled marker on each node linked from the player's current node and colors it on every
 * late update. The color depends on whether the move is allowed and whether enemies stand on that
 * node's frontline. Five markers are made up front. After each node change, every marker is
 * returned, cleared and hidden, then handed out again one per link. HUD messages and
 * SetMarksVisible hide the markers, and a flag stops the per-frame updates while they are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using Model = Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class PlayerNodeMarks : MonoBehaviour,
        Message.ISubscriber,
        MessageHUDState.ISubscriber,
        MessagePlayerNodeChangeFinished.ISubscriber,
        MessagePlayerNodeChangeStarted.ISubscriber
    {
        private const string MARKS_HOLDER_NAME = "TouchableMarks";
        private const string MARK_OBJECT_PREFAB_PATH = "Units/Prefabs/PlayerNodeMarkAnim";
        private const string MARK_OBJECT_NAME_TEMPLATE = "{0}_mark";
        /// <summary>
        /// Pool size, so a node may have at most this many links.
        /// </summary>
        private const int MAX_NODE_LINKS_COUNT = 5;

        private PlayerController _playerController;
        private bool _hideAllMarks;
        private bool _hideAllMarksInZoom;

        /// <summary>
        /// Markers in use, keyed by the node they mark; _freeMarks holds the unused ones.
        /// </summary>
        private Dictionary<PlayerNode, PlayerNodeMark> _nodeMarks = new Dictionary<PlayerNode, PlayerNodeMark>();
        private List<PlayerNodeMark> _freeMarks = new List<PlayerNodeMark>();
        void Awake()
        {
            for (int i = 0; i < MAX_NODE_LINKS_COUNT; ++i)
            {
                PlayerNodeMark mark = LoadMark();
                mark.transform.parent = transform;

                mark.Hide();
                _freeMarks.Add(mark);
            }

            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageHUDState>().Subscribe(this);

            // Read in Awake, so the player controller must already be registered. PlayerController
            // creates this object during its own loading.
            _playerController = GameplayController.PlayerController;
            Assertion.Check(_playerController != null, "Cannot find PlayerController on scene");
        }

        void Start()
        {
            // Any positive reference value turns on hiding while zoomed.
            _hideAllMarksInZoom = Model.RefUtils.GetFloat(Env.play.reference, "hide_node_marks_in_zoom") > 0;
        }

        void OnDestroy()
        {
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
            _nodeMarks.Clear();
        }

        public static void Create(GameObject holder)
        {
            var nodeMarksHolderGO = new GameObject(MARKS_HOLDER_NAME);
            nodeMarksHolderGO.AddComponent<PlayerNodeMarks>();
            nodeMarksHolderGO.transform.parent = holder.transform;
        }

        /// <summary>
        /// Danger means the move is allowed but enemies remain on that node's frontline in the
        /// player's current room. Safe means the move is allowed and the frontline is clear.
        /// Blocked means the move is refused.
        /// </summary>
        public void LateUpdate()
        {
            if (_hideAllMarks)
            {
                return;
            }
            foreach (KeyValuePair<PlayerNode, PlayerNodeMark> pair in _nodeMarks)
            {
                if (_playerController.PlayerCanChangeNode(pair.Key))
                {
                    int frontline = pair.Key.Frontline;
                    if (_playerController.Protagonist.roomBehaviour.CurrentRoom.FrontlineController.EnemiesCountOnFrontline(frontline) > 0)
                    {
                        pair.Value.SetState(PlayerNodeMark.CoverState.Danger);
                    }
                    else
                    {
                        pair.Value.SetState(PlayerNodeMark.CoverState.Safe);
                    }
                }
                else
                {
                    pair.Value.SetState(PlayerNodeMark.CoverState.Blocked);
                }
            }
        }

        /// <summary>
        /// Present for the subscriber interface; nothing happens when a move starts.
        /// </summary>
        public void OnPlayerNodeChangeStarted(PlayerNode targetNode)
        {
        }

        /// <summary>
        /// Rebuilds the markers from scratch: every marker goes back to the pool first, then each
        /// link takes the first free marker.
        /// </summary>
        public void OnPlayerNodeChangeFinished(PlayerNode targetNode)
        {
            ClearAllMarks();
            foreach (UnitNodeLink link in targetNode.Links)
            {
                _nodeMarks[link.LinkedNode as PlayerNode] = _freeMarks[0];
                _nodeMarks[link.LinkedNode as PlayerNode].Setup(link.LinkedNode as PlayerNode);
                _freeMarks.RemoveAt(0);
            }
        }

        /// <summary>
        /// The final sequence always hides the markers, and zoom hides them only when enabled. Any
        /// other state only clears the flag, and markers hidden earlier stay hidden until something
        /// shows them, such as SetMarksVisible(true).
        /// </summary>
        public void OnHUDStateChanged(HUDState state)
        {
            if ((_hideAllMarksInZoom && state == HUDState.Zoomed) || (state == HUDState.FinalSequence))
            {
                _hideAllMarks = true;
                HideAllMarks();
            }
            else
            {
                _hideAllMarks = false;
            }
        }

        public void SetMarksVisible(bool visible)
        {
            if (visible)
            {
                ShowAllMarks();
                _hideAllMarks = false;
            }
            else
            {
                HideAllMarks();
                _hideAllMarks = true;
            }
        }

        private PlayerNodeMark LoadMark()
        {
            GameObject loadedMarkGO = Utils.LoadAndInstantiate(MARK_OBJECT_PREFAB_PATH);
            // Every instance gets the same name, PlayerNodeMark_mark.
            loadedMarkGO.name = string.Format(MARK_OBJECT_NAME_TEMPLATE, typeof(PlayerNodeMark).Name);
            return loadedMarkGO.GetComponent<PlayerNodeMark>();
        }

        private void HideAllMarks()
        {
            foreach (KeyValuePair<PlayerNode, PlayerNodeMark> pair in _nodeMarks)
            {
                pair.Value.Hide();
            }
        }

        private void ShowAllMarks()
        {
            foreach (KeyValuePair<PlayerNode, PlayerNodeMark> pair in _nodeMarks)
            {
                pair.Value.Show();
            }
        }

        /// <summary>
        /// Returns used markers before clearing the dictionary, then clears and hides every free
        /// marker, including ones that were never handed out.
        /// </summary>
        private void ClearAllMarks()
        {
            foreach (KeyValuePair<PlayerNode, PlayerNodeMark> pair in _nodeMarks)
            {
                _freeMarks.Add(pair.Value);
            }
            _nodeMarks.Clear();
            foreach (PlayerNodeMark mark in _freeMarks)
            {
                mark.Clear();
                mark.Hide();
            }
        }
    }
}
