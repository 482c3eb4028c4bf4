/*
 * Maps each player sound to a reference parameter name, resolves each name to a sound path through
 * the play reference, and keeps one sound effect per sound from the sound manager. Init must run
 * before Play or Stop, because both index the effect dictionary directly and an absent key throws.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
	public class PlayerSounds
	{
		public enum Sound
		{
			Swap,
			StandUp,
			SitDown,
			ZoomIn,
			ZoomOut,
			Step,
			HitWhileBombPlanting,
			UseMedkit,
			ZoomSlide
		}


		public void Init()
		{
			// Disposes and drops the effects from any earlier Init, so calling Init twice does not
			// keep stale effects.
			Release ();
            foreach (var sound in SoundParamNames)
				AddSound (sound.Key, sound.Value);
		}


		public void Release()
		{
            foreach ( var sound in _sounds.Values )
                sound.Dispose ();
            
            _sounds.Clear();
		}

        public void Play( Sound sound )
        {
            _sounds[sound].Play();
        }

        public void Stop( Sound sound )
        {
            // Disposes the effect but leaves its entry in the dictionary; only Release or another
            // Init replaces it.
            _sounds[sound].Dispose();
        }


		Dictionary < Sound, string > SoundParamNames = new Dictionary<Sound, string>
        {
            { Sound.Swap, "swap_weapons" },
            { Sound.StandUp, "stand_up" },
            { Sound.SitDown, "sit_down" },
            { Sound.ZoomIn, "zoom_in" },
            { Sound.ZoomOut, "zoom_out" },
			{ Sound.Step, "running" },
			{ Sound.HitWhileBombPlanting, "hit_while_bomb_planting"},
            { Sound.UseMedkit, "player_use_medkit"},
            { Sound.ZoomSlide, "player_scope_zoom"}
        };

        Dictionary<Sound, SoundManager.ISoundEffect> _sounds = new Dictionary<Sound, SoundManager.ISoundEffect>();


		void AddSound( Sound sound, string paramName )
		{
			var soundPath = Model.PlayerRef.GetString(Env.play.reference, paramName);
            // A parameter with no path in the reference fails this assertion before the manager is
            // asked for an effect.
            Assertion.Check(soundPath != null, "Cannot find sound path for sound {0}", paramName);
			_sounds[sound] = SoundManager.SoundManager.Instance.GetEffect( soundPath );
		}
	}
}
