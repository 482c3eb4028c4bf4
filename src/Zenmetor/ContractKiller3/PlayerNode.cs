/*
 * Player-side node in the unit node graph. It holds the node's kind, objective, door and standing
 * flags, overpass side, camera shifts and placement transforms, plus a serialized firing-zone bit
 * mask and angle limits. Awake turns the mask into a list of ZoneFire flags, and CanShootFrom
 * checks that list, so changes made through FiringFloors after Awake do not affect CanShootFrom.
 * NodeForward and NodeForwardRotation both choose a local direction from the door and standing
 * flags and the overpass side, then rotate it by the node's transform. FindEndNode follows first
 * links through transitional nodes until it reaches a node that is not transitional or has no
 * links.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	using AI;
	using AI.Humanoid;

	public class PlayerNode : UnitNode
	{
		public enum DoorType
		{
			Wing,
			Auto
		}

		public enum OverpassType
		{
			Left,
			Right,
		}

		public enum NodeType
		{
			Start,
			Other,
			Finish,
			Objective,
		}

		public enum ObjectiveType
		{
			BomberPlant,
			BomberExit,
			InfiltrateExit,
			GhostExit,
			Intel
		}

		public enum ZoneFire
		{
			Zone_0	= 1 << 0,
			Zone_1	= 1 << 1,
			Zone_2	= 1 << 2,
			Zone_3	= 1 << 3,
			Zone_4	= 1 << 4,
			Zone_5	= 1 << 5,
			Zone_6	= 1 << 6,
			Zone_7	= 1 << 7,
			Zone_8	= 1 << 8,
			Zone_9	= 1 << 9,
			Zone_10	= 1 << 10,
			Zone_11	= 1 << 11,
			Zone_12	= 1 << 12,
			Zone_13	= 1 << 13,
			Zone_14	= 1 << 14,
			Zone_15	= 1 << 15,
		}

		public NodeType Type;
		public OverpassType NodeOverpassType;
		public ObjectiveType NodeObjectiveType;

		public bool		IsDoorNode;
		public DoorType TypeOfDoor;
		public bool		IsStandingNode;

		public OverpassType EntranceType;

		/// <summary>
		/// The default of -1 sets every bit, so all sixteen zones are allowed.
		/// </summary>
		[SerializeField]
		private int _firingZones = -1;
		public int FiringFloors
		{
			get	{	return _firingZones;	}
			set	{	_firingZones = value;	}
		}

		[SerializeField]
		private Vector4 _maxAngles = new Vector4(90.0f, 90.0f, 45f, 45f);
		public Vector4 MaxAngles
		{
			get	{	return _maxAngles;	}
			set	{	_maxAngles = value;	}
		}


		public float CameraHorizontalShift;
		public float CameraForwardShift;

		public Transform		ButtonObjectPlacement;
		public Transform		AttachedObjectPlacement;
		public Transform		CameraObjectPlacement;

		private List<ZoneFire>	_firingFloorsList = new List<ZoneFire>();

		void Awake()
		{
			foreach (ZoneFire t in Enum.GetValues(typeof(ZoneFire)))
			{
				// For example, a mask of 5 (bits 0 and 2) gives Zone_0 and Zone_2.
				if (((int) t & _firingZones) > 0)
				{
					_firingFloorsList.Add(t);
				}
			}
		}

		public bool CanShootFrom(int zone)
		{
			// Zone n maps to the flag 1 << n; zone 3 becomes 8, which is Zone_3.
			return _firingFloorsList.Contains((ZoneFire)(1 << zone));
		}

		/// <summary>
		/// A door node faces back on the Left side and right on the Right side. A standing node
		/// faces back on either side. Any other node faces left or right to match its side. The
		/// local direction is then rotated into world space by the node's rotation.
		/// </summary>
		public Vector3 NodeForward
		{
			get
			{
				Vector3 forward = Vector3.zero;
				if(IsDoorNode)
				{
					switch(NodeOverpassType)
					{
					case PlayerNode.OverpassType.Left:
						forward = Vector3.back;
						break;
					case PlayerNode.OverpassType.Right:
						forward = Vector3.right;
						break;
					}
				}
				else if(IsStandingNode)
				{
					switch(NodeOverpassType)
					{
					case PlayerNode.OverpassType.Left:
						forward = Vector3.back;
						break;
					case PlayerNode.OverpassType.Right:
						forward = Vector3.back;
						break;
					}
				}
				else
				{
					switch(NodeOverpassType)
					{
					case PlayerNode.OverpassType.Left:
						forward = Vector3.left;
						break;
					case PlayerNode.OverpassType.Right:
						forward = Vector3.right;
						break;
					}
				}
				return transform.rotation * forward;
			}
		}

		/// <summary>
		/// Makes the same direction choice as NodeForward, but returns the rotation that turns
		/// local forward onto that direction, combined with the node's rotation; the back cases
		/// turn 180 degrees.
		/// </summary>
		public Quaternion NodeForwardRotation
		{
			get
			{
				Vector3 forward = Vector3.zero;
				if(IsDoorNode)
				{
					switch(NodeOverpassType)
					{
					case PlayerNode.OverpassType.Left:
						forward = Vector3.back;
						break;
					case PlayerNode.OverpassType.Right:
						forward = Vector3.right;
						break;
					}
				}
				else if(IsStandingNode)
				{
					switch(NodeOverpassType)
					{
					case PlayerNode.OverpassType.Left:
						forward = Vector3.back;
						break;
					case PlayerNode.OverpassType.Right:
						forward = Vector3.back;
						break;
					}
				}
				else
				{
					switch(NodeOverpassType)
					{
					case PlayerNode.OverpassType.Left:
						forward = Vector3.left;
						break;
					case PlayerNode.OverpassType.Right:
						forward = Vector3.right;
						break;
					}
				}
				return transform.rotation * Quaternion.FromToRotation(Vector3.forward, forward);
			}
		}

		/// <summary>
		/// Only the first link of each transitional node is followed. A transitional node with no
		/// links is returned as the end.
		/// </summary>
		public static PlayerNode FindEndNode(PlayerNode node)
		{
			PlayerNode iter = node;
			while(iter.IsTransitional)
			{
				if(0 == iter.Links.Count)
					break;
				iter = iter.Links[0].LinkedNode as PlayerNode;
			}
			return iter;
		}
	}

	/// <summary>
	/// Component that holds a list of enemy spawn nodes.
	/// </summary>
	public class PlayerNodeAssignedSpawns : MonoBehaviour
	{
		public List<EnemySpawnNode>	SpawnNodes;
	}
}
