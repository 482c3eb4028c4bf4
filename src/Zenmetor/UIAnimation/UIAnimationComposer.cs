/*
 * Runs UIAnimation components as a dependency graph of nodes. Each Node waits until all of its
 * non-null parents complete, counts down its own delay, plays its animations, and completes once
 * none of them is playing. Play resets every node to Waiting and enables the component. Update
 * then advances each node with Time.deltaTime and disables the component when all nodes are
 * complete. Parent ids are resolved against nodes already added, so parents must be added before
 * their children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	///  Extension of Zenmetor.UIAnimation.UIAnimation.
	///  Uses as a container for different kind of UI animations. Composes animations to the tree.
	/// </summary>
	/// <remarks>
	/// Usage: myGameObject.AddComponent&lt;Scale&gt;() or myGameObject.AddComponent&lt;Alpha&gt;()
	/// </remarks>
	public class UIAnimationComposer : MonoBehaviour
	{
		/// <summary>
		/// When false, Awake disables the component, so Update does not run until Play is called.
		/// </summary>
		public bool runOnStart;

		private Dictionary<string, Node> _nodes;
		private bool _isPlaying;

		private string _lastAddedNodeId;

		/// <summary>
		/// The dictionary is built lazily from nodesList on first access, and a duplicate id in
		/// nodesList makes Dictionary.Add throw. After that, AddNode writes to both collections,
		/// but direct edits to nodesList are not seen.
		/// </summary>
		public Dictionary<string, Node> nodes
		{
			get
			{
				if (_nodes == null)
				{
					_nodes = new Dictionary<string, Node>();

					foreach (var node in nodesList)
					{
						_nodes.Add(node.id, node);
					}
				}

				return _nodes;
			}
		}

		public List<Node> nodesList = new List<Node>();

		public bool isPlaying
		{
			get
			{
				return _isPlaying && this.enabled;
			}
			protected set
			{
				this.enabled = _isPlaying = value;
			}
		}

		private void Awake()
		{
			if (!this.runOnStart)
			{
				this.enabled = false;
			}
		}

		private void Start()
		{
			if (this.runOnStart)
			{
				this.Play();
			}
		}

		public Node AddNode(Node node, string[] afterNodes)
		{
			// A duplicate id is logged and the existing node is returned; the passed node is not
			// added.
			if (this.nodes.ContainsKey(node.id))
			{
				Debug.LogError(string.Format("Node id: {0} already exists", node.id));
				return this.nodes[node.id];
			}

			//resolve parents
			for (int i = 0; afterNodes != null && i < afterNodes.Length; i++)
			{
				// A null or unknown parent id still adds a null entry to parentNodes, and
				// Node.Update skips it, so the node does not wait on that parent.
				Node parentNode = null;

				string afterNodeId = afterNodes[i];
				if (afterNodeId != null)
				{
					this.nodes.TryGetValue(afterNodeId, out parentNode);
					if (parentNode == null)
					{
						Debug.LogWarning("Wrong node id: " + afterNodeId);
					}
				}

				node.parentNodes.Add(parentNode);
			}

			this.nodes.Add(node.id, node);
			this.nodesList.Add(node);
			// AddNextNode reads this to chain the next node after this one.
			this._lastAddedNodeId = node.id;

			return node;
		}

		public Node AddNode(string id, params UIAnimation[] animations)
		{
			return this.AddNode(id, (string[])null, animations);
		}

		public Node AddNode(string id, string[] afterNodes, params UIAnimation[] animations)
		{
			return this.AddNode(id, 0, null, afterNodes, animations);
		}

		public Node AddNode(string id, string afterNode, params UIAnimation[] animations)
		{
			return this.AddNode(id, 0, null, afterNode, animations);
		}

		public Node AddNode(string id, float delay, string[] afterNodes, params UIAnimation[] animations)
		{
			return this.AddNode(id, delay, null, afterNodes, animations);
		}
		public Node AddNode(string id, float delay, string afterNode, params UIAnimation[] animations)
		{
			return this.AddNode(id, delay, null, afterNode, animations);
		}
		public Node AddNode(string id, float delay, Action<string> onNodeComplete, string afterNode, params UIAnimation[] animations)
		{
			// A single afterNode is wrapped in an array; a null afterNode becomes a null parent,
			// meaning no dependency.
			return this.AddNode(id, delay, onNodeComplete, new[] { afterNode }, animations);
		}
		public Node AddNode(string id, float delay, Action<string> onNodeComplete, string[] afterNodes, params UIAnimation[] animations)
		{
			Node node = new Node
			{
				id = id,
				delay = delay,
				animations = animations,
				onNodeComplete = onNodeComplete,
			};
			return this.AddNode(node, afterNodes);
		}

		public Node AddNextNode(string id, params UIAnimation[] animations)
		{
			return this.AddNextNode(id, 0, null, animations);
		}
		public Node AddNextNode(string id, float delay, params UIAnimation[] animations)
		{
			return this.AddNextNode(id, delay, null, animations);
		}
		public Node AddNextNode(string id, float delay, Action<string> onNodeComplete, params UIAnimation[] animations)
		{
			// Before any node is added _lastAddedNodeId is null, so the first node added this way
			// has no parent.
			return this.AddNode(id, delay, onNodeComplete, new string[] { this._lastAddedNodeId }, animations);
		}

		public void Stop()
		{
			// UIAnimation.Stop applies the final frame and calls onFinish only for animations that
			// are playing.
			foreach (var entry in this.nodes)
			{
				System.Array.ForEach(entry.Value.animations, a => a.Stop());
			}

			this.isPlaying = false;
		}

		public void Play()
		{
			if (isPlaying)
			{
				return;
			}

			// Stopping first snaps animations that are still running to their end, before the
			// nodes are reset.
			Stop();

			foreach (var entry in this.nodes)
			{
				entry.Value.Reset();
			}

			isPlaying = true;
		}

		private void Update()
		{
			if (!isPlaying)
			{
				this.enabled = false;
				return;
			}

			bool completedAll = true;
			foreach (var entry in nodes)
			{
				var node = entry.Value;
				// Node delays follow Time.deltaTime and so the time scale, unlike UIAnimation's
				// default ignoreTimeScale. A child visited before its parent sees that parent
				// complete only on the next frame.
				node.Update(Time.deltaTime);
				if (!node.IsCompleted())
				{
					completedAll = false;
				}
			}

			if (completedAll)
			{
				this.isPlaying = false;
			}
		}

		/// <summary>
		/// _state starts as Waiting, the first enum value, so a new node behaves as if already
		/// Reset.
		/// </summary>
		[Serializable]
		public class Node
		{
			public string id;
			public Zenmetor.UIAnimation.UIAnimation[] animations;
			/// <summary>
			/// Callback, when all animations on this node are complete
			/// </summary>
		    public Action<string> onNodeComplete;
			/// <summary>
			/// Duration before node start to play
			/// </summary>
			public float delay;
			/// <summary>
			/// May hold null entries; these count as completed parents.
			/// </summary>
			public List<Node> parentNodes = new List<Node>();

			private enum State
			{
				Waiting, /* wait for parents completion */
				Delaying, /* wait for delay */
				Playing, /* play animations */
				Completed, /* all node animations are complete */
			}

			private State _state;
			private float _delay;

			public void Reset()
			{
				_state = State.Waiting;
            }

			public bool IsCompleted()
			{
				return _state == State.Completed;
			}

			public void Update(float dt)
			{
				// With no parents, or only null ones, the node moves to Delaying on its first
				// update.
				if (_state == State.Waiting)
				{
					bool copleteAll = true;
					foreach (var parentNode in parentNodes)
					{
						if (parentNode != null)
						{
							if (!parentNode.IsCompleted())
							{
								copleteAll = false;
							}
						}
					}

					if (copleteAll)
					{
						_state = State.Delaying;
						// The countdown works on a copy, so the configured delay is kept for later
						// runs.
						_delay = this.delay;
					}
				}

				if (_state == State.Delaying)
				{
					_delay -= dt;
					// dt is subtracted before the strict check, so a delay of 0 with dt 0.016
					// gives -0.016 and the node starts this update. If dt is 0 (time scale 0), a
					// zero delay never passes.
					if (_delay < 0)
					{
						_state = State.Playing;

						foreach(var animation in animations)
						{
							// Every entry must be non-null; Play does nothing to an animation that
							// is already playing.
							animation.Play();
						}
					}
				}

				// States fall through within one update, so a node can go from Waiting to
				// Completed in one frame. For example, an animation whose lod exceeds
				// UIAnimation.maximumLod is stopped inside Play.
				if (_state == State.Playing)
				{
					bool allCompleted = true;
					foreach (var animation in this.animations)
					{
						// An empty animations array completes at once.
						if (animation.isPlaying)
						{
							allCompleted = false;
						}
					}

					if (allCompleted)
					{
						_state = State.Completed;
						if (onNodeComplete != null) this.onNodeComplete(id);
					}
				}
			}
		}
	}
}
