/*
 * Keeps a completion callback in a static field so it survives loading the intro scene. When that
 * scene's Intro component starts, it plays the intro movie and invokes the stored callback. The
 * callback is cleared afterwards whether it succeeds or throws.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class Intro : MonoBehaviour
    {
        const string INTRO_SCENE_NAME = "Intro";
        const string INTRO_MOVIE_FILENAME = "Movies/intro.3gp";

        static Action _onComplete;
        
        public static void Play(Action onComplete)
        {
            _onComplete = onComplete;
            Application.LoadLevel(INTRO_SCENE_NAME);
        }

        void Start()
        {
            MoviePlayer.MoviePlayer.PlayMovie(INTRO_MOVIE_FILENAME, true, OnMovieFinished);
            OnMovieFinished();
        }

        void OnMovieFinished()
        {
            try
            {
                _onComplete();
                _onComplete = null;
            }
            catch (Exception ex)
            {
                ADebug.LogError("DDD: Intro.OnMovieFinished -> " + ex);
                _onComplete = null;
            }
        }
    }
}
