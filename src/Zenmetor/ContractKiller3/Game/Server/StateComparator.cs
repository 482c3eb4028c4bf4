/*
 * Decides whether the client and server copies of a GameState agree. Both are normalised, each is
 * encoded to indented JSON, and the two strings are compared. On a mismatch, both JSON texts are
 * written to files for inspection. Normalising mutates the states that were passed in: inventory
 * lists are sorted, and a few client fields are overwritten with the server's values.
 */
using System;
using System.IO;
using Zenmetor.JSON;
using Random = System.Random;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public static class StateComparator
    {
        /// <summary>
        /// The file names are fixed, so each mismatch overwrites the files left by the previous
        /// one.
        /// </summary>
        private const string CLIENT_STATE_FILENAME = "unsynced_CLIENT_State.txt";
        private const string SERVER_STATE_FILENAME = "unsynced_SERVER_State.txt";

		/// <summary>
		/// Compares client and server states.
		/// </summary>
		/// <returns>The states.</returns>
		/// <param name="clientState">Client state.</param>
		/// <param name="serverState">Server state.</param>
		public static bool CompareStates( GameState clientState, GameState serverState )
        {
            // This must run before encoding. Otherwise, list order or the copied fields alone
            // could make otherwise equal states compare as different.
            PrepareStateS(clientState, serverState);

            string clientStateStringed = JSONCodec.Encode(clientState, true);
            string serverStateStringed = JSONCodec.Encode(serverState, true);
            bool isEquals = clientStateStringed == serverStateStringed;
            if(isEquals == false)
            {
                SaveStates(clientStateStringed, serverStateStringed);
            }
            return isEquals;
        }


        private static void PrepareStateS( GameState clientState, GameState serverState )
        {
            PrepareState(clientState);
            PrepareState(serverState);

            // The leaderboard sync time and the mission ids are taken from the server so that they
            // can never cause a mismatch.
            clientState.PlayerData.LastLeaderboardSync = serverState.PlayerData.LastLeaderboardSync;

            clientState.LastPlayedMissionID = serverState.LastPlayedMissionID;
            clientState.ActiveMissionID = serverState.ActiveMissionID;
        }

		/// <summary>
		/// Prepare state some fields is evaluated on client and they should be ignored
		/// </summary>
		/// <param name="state">State.</param>
		private static void PrepareState( GameState state )
        {
            // Sorting the inventory lists by id removes differences that come only from the order
            // in which items were added.
            state.Inventory.SortById();
        }

        private static void SaveStates ( string clientStateStringed, string serverStateStringed )
        {
            // Files go under AJavaTools.GameInfo.GetFilesPath(), and File.CreateText replaces any
            // earlier file with the same name.
            using (StreamWriter writer = File.CreateText(AJavaTools.GameInfo.GetFilesPath() + "/" + CLIENT_STATE_FILENAME))
            {
                writer.WriteLine(clientStateStringed.ToString());
            }

            using (StreamWriter writer = File.CreateText(AJavaTools.GameInfo.GetFilesPath() + "/" + SERVER_STATE_FILENAME))
            {
                writer.WriteLine(serverStateStringed.ToString());
            }
        }
    }
}
