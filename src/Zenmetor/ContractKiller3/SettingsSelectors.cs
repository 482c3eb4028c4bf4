/*
 * Connects the settings selectors to a GameSettingsData object. Boolean settings map to selector
 * index 0 or 1, and sensitivity uses its level directly as the index. Every change writes into the
 * same settings object and pushes the whole object through Env.play.SetGameSettings, so Init must
 * run before any selector fires. The notifications and bragging selectors are null-checked, so a
 * prefab may omit them.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class SettingsSelectors : ModalDialogContent
    {
        public UISelector Sound;
        public UISelector Music;
        public UISelector Sensitivity;
        public UISelector Notifications;
        public UISelector Bragging;

        private GameSettingsData _settings;

        /// <summary>
        /// The settings object is kept by reference and mutated by every handler below.
        /// </summary>
        public void Init(GameSettingsData settings)
        {
            _settings = settings;
            Sound.Init(_settings.SoundsEnabled ? 1 : 0, OnSoundSelected);
            Music.Init(_settings.MusicEnabled ? 1 : 0, OnMusicSelected);
            Sensitivity.Init(_settings.SensivityLevel, OnSensitivitySelected);
            if (Notifications != null)
            {
                Notifications.Init(_settings.NotificationsEnabled ? 1 : 0, OnNotificationsSelected);
            }
            if (Bragging != null)
            {
                Bragging.Init(_settings.BraggingEnabled ? 1 : 0, OnBraggingSelected);
            }
        }
        
        public void OnSoundSelected(int val)
        {
            // Only index 1 counts as enabled; any other index turns the setting off.
            _settings.SoundsEnabled = val == 1;
            Env.play.SetGameSettings(_settings);
        }

        public void OnMusicSelected(int val)
        {
            _settings.MusicEnabled = val == 1;
            Env.play.SetGameSettings(_settings);
        }

        public void OnSensitivitySelected(int val)
        {
            _settings.SensivityLevel = val;
            Env.play.SetGameSettings(_settings);
        }

        public void OnNotificationsSelected(int val)
        {
            _settings.NotificationsEnabled = val == 1;
            // Turning notifications on also raises the global anyNotificationsEnabled flag if it
            // was off; turning them off leaves that flag unchanged.
            if(_settings.NotificationsEnabled && !Env.notifications.anyNotificationsEnabled)
                Env.notifications.anyNotificationsEnabled = true;
            Env.play.SetGameSettings(_settings);
        }

        public void OnBraggingSelected(int val)
        {
            _settings.BraggingEnabled = val == 1;
            Env.play.SetGameSettings(_settings);
        }
    }
}
