/*
 * Android player that starts a full-screen movie through Unity's Handheld API, cancellable by
 * input only when canSkip is set, and always reports completion.
 */
using UnityEngine;

namespace MoviePlayer
{
	public class MoviePlayerAndroid : IMoviePlayer
	{
		public void StartMovie(string filename, bool canSkip)
		{
			Handheld.PlayFullScreenMovie(filename, Color.black, 
				canSkip ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden, 
				FullScreenMovieScalingMode.AspectFill);
		}
		
		public void UpdateMovie(){}
			
		public void RenderMovie(){}
		
		public void FinishMovie(){}
		
		public bool IsComplete()
		{
			return true;
		}
	}
}
