/*
 * Maps four explosion kinds to sound effects looked up from reference data, and plays them at
 * world positions when a GameplaySoundMessage arrives. It also owns an ambient sound player. Init
 * must run before any sound is sent, and Release drops the effects, the ambient player and the
 * subscription.
 */
namespace Zenmetor.ContractKiller3
{
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.SoundManager;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class GameplaySoundManager : GameplaySoundMessage.ISubscriber, Message.ISubscriber
    {
        private AmbientSounds _ambientSoundManager;
        private Dictionary<Sound, ISoundEffect> _sounds = new Dictionary<Sound, ISoundEffect>();
        /// <summary>
        /// The values are reference parameter names, which AddSound resolves to sound data paths.
        /// </summary>
        private Dictionary<Sound, string> SoundParamNames = new Dictionary<Sound, string>();

        public GameplaySoundManager()
        {
            this.SoundParamNames.Add(Sound.Explosion, "explosion");
            this.SoundParamNames.Add(Sound.SGExplosion, "explosion_sentrygun");
            this.SoundParamNames.Add(Sound.BarrelExplosion, "explosion_barrel");
            this.SoundParamNames.Add(Sound.CarExplosion, "explosion_car");
        }

        private void AddSound(Sound sound, string paramName)
        {
            string pathToSoundDataCfg = SoundsRef.GetString(Env.play.reference, paramName);
            Assertion.Check(pathToSoundDataCfg != null, "Cannot find sound path for sound {0}", new object[] { paramName });
            // The indexer overwrites any existing entry, so loading the same sound twice does not
            // throw.
            this._sounds[sound] = SoundManager.Instance.GetEffect(pathToSoundDataCfg);
        }

        public void Init()
        {
            // Releasing first keeps a second Init from subscribing twice or leaking the previous
            // ambient player.
            this.Release();
            foreach (KeyValuePair<Sound, string> pair in this.SoundParamNames)
            {
                this.AddSound(pair.Key, pair.Value);
            }
            GameMessenger.Get<GameplaySoundMessage>().Subscribe(this);
            this._ambientSoundManager = new AmbientSounds();
            this._ambientSoundManager.Init();
        }

        public void OnPlaySound(Sound sound, Vector3 pos)
        {
            // The dictionary indexer throws if the sound was not loaded, for example after Release
            // has cleared the map.
            this._sounds[sound].Play(pos);
        }

        public void Release()
        {
            this._sounds.Clear();
            if (this._ambientSoundManager != null)
            {
                this._ambientSoundManager.Release();
                this._ambientSoundManager = null;
            }
            GameMessenger.Get<GameplaySoundMessage>().Unsubscribe(this);
        }

        public enum Sound
        {
            Explosion,
            SGExplosion,
            BarrelExplosion,
            CarExplosion
        }
    }
}
