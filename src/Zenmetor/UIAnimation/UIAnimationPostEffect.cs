/*
 * Base for animations that drive one post-processing effect's settings on the PostProcessManager
 * of the same object. OnPlay fetches the current settings for the subclass's effect type, clones
 * them onto a temporary backup component and enables them; subclasses change them in OnUpdate
 * through GetSetting, and OnStop clones the backup back onto them and destroys it.
 */
using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public abstract class UIAnimationPostEffect : UIAnimation
	{
		public PostProcessManager manager { get; set; }

		protected T GetSetting<T>() where T : PostEffectSettings
		{
			return _settingCurrent as T;
		}

		protected abstract Type GetEffectType();

		private void Awake()
		{
			manager = GetComponent<PostProcessManager>();
		}

		private PostEffectSettings _settingCurrent;
		private PostEffectSettings _settingBackup;

		private GameObject _backup;

		protected override void OnPlay()
		{
			_settingCurrent = manager.CurrentConfiguration.GetSettings(GetEffectType());
			Assertion.Check(_settingCurrent != null);
			
			_backup = new GameObject("_PostEffectBackup");
			_settingBackup = _backup.AddComponent(_settingCurrent.GetType()) as PostEffectSettings;
			_settingCurrent.Clone(_settingBackup);
			_settingCurrent.enabled = true;
		}

		protected override void OnStop()
		{
			_settingBackup.Clone(_settingCurrent);
			Destroy(_backup);
		}
	}
}
