/*
 * Caches sound effects by name. Play fetches each effect from SoundManager the first time its name
 * is asked for and reuses it afterwards. Init and Release both empty the cache, so effects are
 * fetched again after either call.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
    public class ThrowableWeaponSounds
    {
        private Dictionary<string, ISoundEffect> _sounds = new Dictionary<string, ISoundEffect>();
        
        public void Init()
        {
            Release();
        }

        public void Release()
        {
            _sounds.Clear();
        }

        public void Play(string sound, Vector3 pos)
        {
            ISoundEffect soundEffect;
            // The first Play of a name adds its effect to the cache; later calls with the same
            // name reuse the stored effect.
            if(!_sounds.TryGetValue(sound, out soundEffect))
            {
                soundEffect = AddSound(sound);
            }
            soundEffect.Play(pos);
        }

        private ISoundEffect AddSound(string paramName)
        {
            Assertion.Check(paramName != null, "Cannot find sound path for sound {0}", paramName);
            // The effect is stored exactly as GetEffect returns it, and Play then calls it at the
            // given position.
            _sounds[paramName] = SoundManager.SoundManager.Instance.GetEffect(paramName);
            return _sounds[paramName];
        }
    }
}
