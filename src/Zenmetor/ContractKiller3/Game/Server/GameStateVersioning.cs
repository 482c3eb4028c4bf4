/*
 * Upgrades a saved GameState to the newest format by running per-version converters in a chain.
 * Versions lists the formats from oldest to newest. ConvertToNewest finds the index of the state's
 * own version and applies every later converter in order, stamping the version after each step. A
 * state already at the last version comes back unchanged. Converters may return a different
 * object, such as a fresh initial state, so callers must use the returned state rather than the
 * one they passed in.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public static class GameStateVersioning
    {
        public const string VERSION_0_2_0 = "0.2.0";
        public const string VERSION_0_3_0 = "0.3.0";
        public const string VERSION_0_4_0 = "0.4.0";
        public const string VERSION_0_4_1 = "0.4.1";
		public const string VERSION_1_0_0 = "1.0.0";
        public const string VERSION_1_0_1 = "1.0.1";
        public const string VERSION_1_1_0 = "1.1.0";
        public const string VERSION_1_2_0 = "1.2.0";
        public const string VERSION_2_0_0 = "2.0.0";

        /// <summary>
        /// List position defines the conversion order, so a new version must be appended at the end
        /// together with its converter. The first entry has a null version and a null converter. A
        /// state whose version is null matches it at index 0, and then every real converter runs,
        /// starting with 0.2.0.
        /// </summary>
        private static List<VersionRecord> Versions = new List<VersionRecord>()
        {
            new VersionRecord(),
            new VersionRecord()
            {
                version = VERSION_0_2_0,
                converter = new GameVersionConverter_0_2_0()
            },

             new VersionRecord()
            {
                version = VERSION_0_3_0,
                converter = new GameVersionConverter_0_3_0()
            },

            new VersionRecord()
            {
                version = VERSION_0_4_0,
                converter = new GameVersionConverter_0_4_0()
            },

            new VersionRecord()
            {
                version = VERSION_0_4_1,
                converter = new GameVersionConverter_0_4_1()
            },

            new VersionRecord()
            {
                version = VERSION_1_0_0,
                converter = new GameVersionConverter_1_0_0()
            },

            new VersionRecord()
            {
                version = VERSION_1_0_1,
                converter = new GameVersionConverter_1_0_1()
            },

            new VersionRecord()
            {
                version = VERSION_1_1_0,
                converter = new GameVersionConverter_1_1_0()
            },

            new VersionRecord()
            {
                version = VERSION_1_2_0,
                converter = new GameVersionConverter_1_2_0()
            },

            new VersionRecord()
            {
                version = VERSION_2_0_0,
                converter = new GameVersionConverter_2_0_0()
            }
        };

        /// <summary>
        /// Example: a state at "1.0.1" sits at index 6, so the converters for 1.1.0, 1.2.0 and
        /// 2.0.0 (indices 7 to 9) run in turn.
        /// </summary>
        public static GameState ConvertToNewest( GameState gameState, IReference reference)
        {
            int currentVersionNumber = GetVersionIndex(gameState.version);
            // A version string that matches no record gives -1, and this assertion reports it.
            Assertion.Check(currentVersionNumber >= 0, "Cannot find versionId for passed gameState.version = {0}", gameState.version);
            // Step past the current version so that its own converter is not applied again.
            currentVersionNumber++;     

            for(; currentVersionNumber < Versions.Count; currentVersionNumber++)
            {
                LoggerSingleton<Logger>.Info("Converting to version \"{0}\"", Versions[currentVersionNumber].version);
                // The returned object replaces the local one, because a converter may hand back a
                // newly created initial state. The version is written after the call so that the
                // stamp lands on whichever object was returned.
                gameState = Versions[currentVersionNumber].converter.Convert(gameState, reference);
                gameState.version = Versions[currentVersionNumber].version;
            }

            return gameState;
        }

        /// <summary>
        /// Linear search by exact string match. Returns -1 when no record matches.
        /// </summary>
        private static int GetVersionIndex( string version )
        {
            for(int v = 0; v < Versions.Count; v++)
            {
                if(Versions[v].version == version)
                    return v;
            }

            return -1;
        }

        private struct VersionRecord
        {
            public string version;
            public IGameVersionConverter converter;
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GameStateVersioning");
            }
        }
    }
}
