/*
 * Pools a fixed number of info plates under the HUD's UIRoot and hands them out on messenger
 * requests. Awake loads the prefab once, builds every plate up front into a free stack and
 * subscribes. Add requests pop a plate and record it as active, and remove requests push it back.
 * A HUD reset or the start of the final sequence returns every active plate to the pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class InfoPlatesController : MonoBehaviour,
		Message.ISubscriber,
		MessageFinalSequence.ISubscriber, MessageHUDReset.ISubscriber, MessageInfoPlateAdd.ISubscriber, MessageInfoPlateRemove.ISubscriber
	{
		#region Constant and static fields

		/// <summary>
		/// Pool size; once this many plates are active, further add requests get no plate.
		/// </summary>
		private const int MAX_PLATES = 10;
		private const string PLATE_PREFAB_PATH = "GUI/HUD/Prefabs/InfoPlate";

		#endregion

		
		#region Fields

		/// <summary>
		/// Holds reset, unused plates; pre-sized to the pool.
		/// </summary>
		private Stack<InfoPlate> _freePlates = new Stack<InfoPlate>(MAX_PLATES);
		/// <summary>
		/// Plates handed out and not yet released; remove requests for plates missing here are
		/// ignored.
		/// </summary>
		private HashSet<InfoPlate> _activePlates = new HashSet<InfoPlate>();

		#endregion


		#region Unity lifecycle

		private void Awake()
		{
			// Plates are parented to the UIRoot found above this object, not to this object
			// itself.
			var hudRoot = NGUITools.FindInParents<UIRoot>(gameObject).transform;

			// Loaded once and reused for every plate instance.
			Object prefab = Utils.Load(PLATE_PREFAB_PATH);

			for (var i = 0; i < MAX_PLATES; ++i)
				_freePlates.Push(InstantiatePlate(prefab, hudRoot));

			SubscribeToEvents();
		}

		private void OnDestroy()
		{
			UnsubscribeFromEvents();
		}

		#endregion


		#region Plates

		private InfoPlate InstantiatePlate(Object prefab, Transform hudRoot)
		{
			var go = Utils.Instantiate(prefab);
			Utils.PlaceUnderAndApplyLayer(go, hudRoot);
			var newPlate = go.GetComponent<InfoPlate>();
			Assertion.Check(newPlate != null);
			// Resetting leaves a new plate in the same state as a released one.
			newPlate.Reset();

			return newPlate;
		}


		private InfoPlate AddPlate(Vector3 worldPosition, string info, Color color)
		{
			// The assertion reports exhaustion; the check below still returns null when the stack
			// is empty.
			Assertion.Check(_freePlates.Count > 0, "Can't spawn more than {0} plates!", MAX_PLATES);

			if (_freePlates.Count == 0)
				return null;

			var availablePlate = _freePlates.Pop();
			availablePlate.Init(worldPosition, info, color);
			_activePlates.Add(availablePlate);

			return availablePlate;
		}


		private void ReleasePlate(InfoPlate plate)
		{
			// Callers must pass an active plate; the handler for remove requests checks this
			// before calling.
			Assertion.Check(_activePlates.Contains(plate), "Can't remove InfoPlate (already removed?)");
			plate.Reset();
			_freePlates.Push(plate);
			_activePlates.Remove(plate);
		}


		private void ReleaseAllPlates()
		{
			// Copied to a list first because ReleasePlate removes from the set being enumerated.
			foreach (var plate in _activePlates.ToList())
				ReleasePlate(plate);
		}

		#endregion


		#region Subscribing

		private void SubscribeToEvents()
		{
			GameMessenger.Get<MessageInfoPlateAdd>().Subscribe(this);
			GameMessenger.Get<MessageInfoPlateRemove>().Subscribe(this);
			GameMessenger.Get<MessageHUDReset>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
		}


		private void UnsubscribeFromEvents()
		{
			GameMessenger.Get<MessageInfoPlateAdd>().Unsubscribe(this);
			GameMessenger.Get<MessageInfoPlateRemove>().Unsubscribe(this);
			GameMessenger.Get<MessageHUDReset>().Unsubscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
		}

		#endregion


		#region ISubscriber implementation

		public void OnInfoPlateAdd(Vector3 worldPos, string info, Color color)
		{
			// The plate returned by AddPlate is discarded here.
			AddPlate(worldPos, info, color);
		}


		public void OnInfoPlateRemove(InfoPlate plate)
		{
			if (_activePlates.Contains(plate))
				ReleasePlate(plate);
		}


		public void OnHUDReset()
		{
			ReleaseAllPlates();
		}


		public void OnFinalSequence(MessageFinalSequence.Type messageType)
		{
			// Other final-sequence message types leave all plates in place.
			if (messageType == MessageFinalSequence.Type.Started)
				ReleaseAllPlates();
		}

		#endregion
	}
}
