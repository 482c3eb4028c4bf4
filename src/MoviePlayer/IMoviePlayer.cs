/*
 * Declares a movie player's calls: start a skippable file, update, render, finish, report
 * completion.
 */
namespace MoviePlayer
{
	public interface IMoviePlayer
	{
		void StartMovie(string filename, bool canSkip);
		void UpdateMovie();
		void RenderMovie();
		void FinishMovie();
		bool IsComplete();
	}
}
