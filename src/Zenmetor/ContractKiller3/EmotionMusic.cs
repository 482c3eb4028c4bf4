/*
 * Switches background music between a peace track and a war track in response to gameplay
 * messages. SetState records a pending state and arms a half-second timer, and Update applies it
 * once the timer runs out. On a switch, Update stops and disposes both instances and fetches a
 * fresh one for the new state. A war-state activation requests War directly. The last unit's death
 * schedules a delayed check that requests Peace only if the protagonist's next node forward is a
 * finish node it can move to and the objective has no result. Start requests Peace, and OnDestroy
 * unsubscribes and disposes.
 */
using UnityEngine;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
public class EmotionMusic : MonoBehaviour, Message.ISubscriber, MessageLastUnitDied.ISubscriber, MessageUnitWarStateActivated.ISubscriber
{
	private const float DELAY = 0.5f;

	public string PeaceSoundId;
	public string WarSoundId;
	
	private ISoundEffectInstance _peaceMusic;
	private ISoundEffectInstance _warMusic;
	
	/// <summary>
	/// _state is the track playing; _nextState is the pending request, and None means nothing is
	/// pending.
	/// </summary>
	private EmotionMusicState _state;
	private EmotionMusicState _nextState;
	private float _timer;

	public void OnUnitWarStateActivated()
	{
		SetState(EmotionMusicState.War);
	}

	public void OnLastUnitDied()
	{
		if (CanStopWarMusic())
		{
			// The conditions are checked again after DELAY seconds in SetPeaceStateAfterDelay
			// before Peace is requested.
			Invoke("SetPeaceStateAfterDelay", DELAY);
		}
	}

	private void Awake()
	{
		_peaceMusic = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(PeaceSoundId);
		_warMusic = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(WarSoundId);
	}

	private void Start()
	{
		GameMessenger.Get<MessageUnitWarStateActivated>().Subscribe(this);
		GameMessenger.Get<MessageLastUnitDied>().Subscribe(this);

		SetState(EmotionMusicState.Peace);
	}

	private void OnDestroy()
	{
		GameMessenger.UnsubscribeFromAll(this);
		if (_peaceMusic != null)
		{
			_peaceMusic.Dispose();
		}
		if (_warMusic != null)
		{
			_warMusic.Dispose();
		}
	}

	private bool CanStopWarMusic()
	{
		UnitNode node = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
		// Takes the first link whose node has a higher Frontline than the current node, meaning
		// the next node ahead.
		UnitNodeLink link = node.Links.Find(l => { return l.LinkedNode.Frontline > node.Frontline; });
		return link != null && (link.LinkedNode as PlayerNode).Type == PlayerNode.NodeType.Finish && 
				 GameplayController.PlayerController.PlayerCanChangeNode(link.LinkedNode) && 
				 GameplayController.ObjectiveController.Objective.Result == ObjectiveResult.None;
	}

	private void SetPeaceStateAfterDelay()
	{
		if (CanStopWarMusic() && _nextState != EmotionMusicState.Peace)
		{
			SetState(EmotionMusicState.Peace);
		}
	}

	private void SetState(EmotionMusicState state)
	{
		if (state == _state)
		{
			return;
		}
		// A repeated request keeps the running countdown, so War at t=0 and again at t=0.3 still
		// switches at about t=0.5. A request equal to the current state returns early above and
		// leaves any other pending request in place.
		if (_nextState != state)
		{
			_nextState = state;
			_timer = DELAY;
		}
	}

	private void Update()
	{
		// The timer keeps going negative while idle, but nothing happens because a switch also
		// needs a pending state.
		_timer -= Time.deltaTime;

		if (_timer < 0 && _nextState != EmotionMusicState.None)
		{
			_state = _nextState;
			_nextState = EmotionMusicState.None;

			// Each switch disposes both instances and plays a freshly fetched one, so the new
			// track starts from a new instance.
			if (_peaceMusic != null)
			{
				_peaceMusic.Stop();
				_peaceMusic.Dispose();
			}
			if (_warMusic != null)
			{
				_warMusic.Stop();
				_warMusic.Dispose();
			}

			switch(_state)
			{
				case EmotionMusicState.Peace:
				{
					_peaceMusic = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(PeaceSoundId);
					_peaceMusic.Play();
					break;
				}
				case EmotionMusicState.War:
				{
					_warMusic = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(WarSoundId);
					_warMusic.Play();
					break;
				}
			}
		}
	}
}
}
