/*
 * Keeps at most one room ambient sound playing. Init stores an effect instance for each optional
 * asset tagged with any level room's ambient_sound_id, then subscribes to room activation.
 * OnRoomActivated picks a random asset for the new room, loads it if it is not stored yet, and
 * swaps out the current sound. Instances are keyed by asset path, so rooms that share a path reuse
 * one instance. Release stops the sound, drops the cache and unsubscribes, and Init calls it first
 * so state can be rebuilt.
 */
using System.Collections.Generic;
using Zenmetor.SoundManager;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
public class AmbientSounds : Message.ISubscriber, MessageRoomActivated.ISubscriber
{
	/// <summary>
	/// Effect instances keyed by asset path. It is created in Init and null after Release, so Init
	/// must run before any room activation reaches OnRoomActivated.
	/// </summary>
	private Dictionary<string, ISoundEffectInstance> _ambientSoundsForRooms;
	private ISoundEffectInstance _currentAmbient = null;
	/// <summary>
	/// Path of the sound now playing, or empty when none plays. It is compared with the new room's
	/// path so the same sound is not restarted.
	/// </summary>
	private string _currentSoundID = string.Empty;

	public void OnRoomActivated(Room newRoom)
	{
		RoomRef roomRef = Env.play.reference.Get<RoomRef>(newRoom.name);
		string ambientSoundPath = string.Empty;
		if(roomRef != null && Env.play.HasAvailableOptionalAssetsByTag(roomRef.ambient_sound_id))
		{
			// When a tag has several assets, one is picked at random on each activation, so
			// re-entering a room can switch sounds.
			ambientSoundPath = Env.play.GetAvailableOptionalAssetsByTag(roomRef.ambient_sound_id).GetRandom().path;
		}
		if(!string.IsNullOrEmpty(ambientSoundPath) && !_ambientSoundsForRooms.ContainsKey(ambientSoundPath))
		{
			ISoundEffectInstance ambient = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(ambientSoundPath);

			if(ambient != null)
			{
				_ambientSoundsForRooms.Add(ambientSoundPath, ambient);
			}
			else
			{
				// A path that fails to load is treated as no ambient, and the branch below then
				// stops the current sound.
				ambientSoundPath = string.Empty;
			}
		}

		// The new room resolves to the sound already playing, so it keeps running rather than
		// restarting.
		if(!string.IsNullOrEmpty(_currentSoundID) && _currentSoundID == ambientSoundPath)
		{
			return;
		}

		if(string.IsNullOrEmpty(ambientSoundPath))
		{
			if(_currentAmbient != null)
			{
				_currentAmbient.Stop();
				_currentAmbient = null;
			}
			_currentSoundID = string.Empty;
		}
		else
		{
			ISoundEffectInstance newAmbient;
			if(_ambientSoundsForRooms.TryGetValue(ambientSoundPath, out newAmbient) == true)
			{
				if(_currentAmbient != null)
				{
					_currentAmbient.Stop();
				}
				_currentAmbient = newAmbient;
				_currentAmbient.Play();
				
				_currentSoundID = ambientSoundPath;
			}
		}
	}

	public void Init()
	{
		Release();
		_ambientSoundsForRooms = new Dictionary<string, ISoundEffectInstance>();
		foreach (Room room in Level.Instance.Rooms)
		{
			RoomRef roomRef = Env.play.reference.Get<RoomRef>(room.name);
			if (roomRef != null)
			{
				foreach (var asset in Env.play.GetAvailableOptionalAssetsByTag(roomRef.ambient_sound_id))
				{
					if(!string.IsNullOrEmpty(asset.path) && !_ambientSoundsForRooms.ContainsKey(asset.path))
					{
						ISoundEffectInstance ambient = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(asset.path);
						if (ambient != null)
						{
							_ambientSoundsForRooms.Add(asset.path, ambient);
						}
					}
				}
			}
		}
		GameMessenger.Get<MessageRoomActivated>().Subscribe(this);
	}

	public void Release()
	{
		if(_currentAmbient != null)
		{
			_currentAmbient.Stop();
			_currentAmbient = null;
		}
		_currentSoundID = string.Empty;


		if (_ambientSoundsForRooms != null)
		{
			_ambientSoundsForRooms.Clear();
			_ambientSoundsForRooms = null;
		}
		GameMessenger.Get<MessageRoomActivated>().Unsubscribe(this);
	}


}
}
