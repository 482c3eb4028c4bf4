using System;
using System.Collections;
using UnityEngine;

namespace MoviePlayer
{
	// This script manages playing movies.
	public class MoviePlayer : MonoBehaviour
	{
		// Platform specific player
		private IMoviePlayer _player;
		
		// Project dependent defines
		private const string GAME_OBJECT_NAME = "MoviePlayer";
		/// <summary>
		/// With zero, there is no end-of-frame wait and StartMovie runs on the coroutine's first
		/// step.
		/// </summary>
		private const int MOVIE_DELAY_FRAMES_COUNT = 0;
		
		private string _filename;
		private bool _canSkip;
		private Action _onPlayedDelegate;
	
		// If movie is need to be playing
		private bool _movieStarted;
		
		/// <summary>
		/// Awake runs inside AddComponent, but Start runs later, so these fields are set before the
		/// movie is started.
		/// </summary>
		public static void PlayMovie(string filename, bool canSkip, Action onPlayedDelegate)
		{
			MoviePlayer player = new GameObject(GAME_OBJECT_NAME).AddComponent<MoviePlayer>();
			player._filename = filename;
			player._canSkip = canSkip;
			player._onPlayedDelegate = onPlayedDelegate;
		}
		
		private void Awake()
		{
			_player = new MoviePlayerAndroid();
		}
		
		private void Start()
		{
			StartCoroutine(PlayerStartDelayed());
		}

		private void Update()
		{
			// Completion is not polled until the delayed start has run.
			if (_movieStarted) 
			{
				_player.UpdateMovie();
				if (_player.IsComplete())
				{
					PlayerFinish();
				}
			}
		}

		//need to pass filename not only to player, because we should delay startmovie to detect complete event
		//instantly started movie has wrong complete status (we can't know that movie was already completed)
		private IEnumerator PlayerStartDelayed()
		{
			for (int i = 0; i < MOVIE_DELAY_FRAMES_COUNT; ++i)
			{
				yield return new WaitForEndOfFrame();
			}
			
			//start specific movie player
			_player.StartMovie(_filename, _canSkip);
			
			//start play movie
			_movieStarted = true;
		}
		
		private void PlayerFinish()
		{
			_player.FinishMovie();
			
			// Destroy player
			Destroy(gameObject);
			// Destroy takes effect after the current frame, so the delegate still runs while this
			// object is alive.
			if (_onPlayedDelegate != null)
				_onPlayedDelegate();
		}
	}
}
