/*
 * Keeps the post-processing manager in step with graphics quality. It refreshes when a room is
 * activated or when Refresh is called, and it holds its own instance of the shared preset.
 */
using System;
using UnityEngine;
using Message = Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
	public class PostProcessController : MonoBehaviour, Message.ISubscriber, MessageRoomActivated.ISubscriber
	{
		private const float INTERPOLATION_TIME = 0.7f;

		public PostProcessConfiguration DefaultConfigurationPreset;
		public PostProcessConfiguration SharedConfigurationPreset;

		public PostProcessConfiguration SharedConfiguration { get; private set; }

		private PostProcessManager _manager;
		private Room _currentRoom;
		private bool _overrideFxSettings;

		public void OnRoomActivated(Room newRoom)
		{
			_currentRoom = newRoom;
			RefreshConfiguration();
		}

		void Awake()
		{
			// Awake needs a PostProcessManager on the same GameObject and an assigned shared
			// preset.
			_manager = this.GetComponent<PostProcessManager>();
			// Instantiate clones the preset's GameObject, so changes to SharedConfiguration do not
			// touch the preset asset.
			SharedConfiguration = (UnityEngine.Object.Instantiate(SharedConfigurationPreset.gameObject) as GameObject).GetComponent<PostProcessConfiguration>();

			// Subscribed here and unsubscribed in OnDestroy, so room activations are handled only
			// while this object exists.
			GameMessenger.Get<MessageRoomActivated>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.Get<MessageRoomActivated>().Unsubscribe(this);
		}

		public void Refresh()
		{
			RefreshConfiguration();
		}

		private void RefreshConfiguration()
		{
			// Post-processing counts as enabled for any quality except None, and the override flag
			// forces it off.
			var graphicsQuality = Env.qualitySettings.Quality.currentQuality.postFX;
			var postFxEnabled = graphicsQuality != GraphicsQuality.PostProcessQuality.None;
			if (_overrideFxSettings)
				postFxEnabled = false;

			// Every refresh ends by disabling both the manager and this component, whatever the
			// quality.
			_manager.enabled = false;
			this.enabled = false;
		}

		private PostProcessConfiguration BuildConfigurationFromPreset(PostProcessConfiguration preset, GraphicsQuality.PostProcessQuality quality)
		{
			var config = (UnityEngine.Object.Instantiate(preset.gameObject) as GameObject).GetComponent<PostProcessConfiguration>();
			var bloom = config.GetComponent<BloomPostEffectSettings>();
			if (bloom != null) {
				bloom.enabled = quality == GraphicsQuality.PostProcessQuality.Fantastic;
				bloom.blurQuality = (quality == GraphicsQuality.PostProcessQuality.Fantastic) ? BloomPostEffectSettings.BlurQuality.Full : BloomPostEffectSettings.BlurQuality.Full;
				bloom.bloomSize = quality == GraphicsQuality.PostProcessQuality.Fantastic ? BloomPostEffectSettings.BloomSize.Large : BloomPostEffectSettings.BloomSize.Large;
			}
			return config;
		}
	}
}
