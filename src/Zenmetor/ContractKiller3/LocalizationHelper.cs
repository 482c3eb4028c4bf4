/*
 * Maps each objective type to the localized text shown at five points of a mission: the pause
 * screen, the result screen, the mission start, and two briefing lines. Each extension method
 * switches on the ObjectiveType value and looks up a string id. The id is a fixed prefix for the
 * kind of message plus a suffix for the objective, such as LID_OBJECTIVE_PAUSE_ plus KILL_BOSS.
 * The five methods share no state and can be called in any order. A new objective type needs a
 * case in every one of them, or it falls through to the error text.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
    public static class LocalizationHelper {
        /// <summary>
        /// Returns the pause-screen text for the objective. The case picks the exact key, so
        /// KillBossOnly reads LID_OBJECTIVE_PAUSE_KILL_BOSS_ONLY and not the plain KILL_BOSS id.
        /// </summary>
        public static string ToLocalizedStringPauseMessage(this ObjectiveType objective) {
            // Every case returns directly, so no break statements are needed and control never
            // continues past the switch.
            switch (objective) {
                case ObjectiveType.KillBoss:
                    return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS");
                case ObjectiveType.KillBossOnly:
                    return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS_ONLY");
                case ObjectiveType.KillMinionsThenBoss:
                    return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_MINIONS_THEN_BOSS");
                case ObjectiveType.KillBossThenMinions:
                    return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS_THEN_MINIONS");
                case ObjectiveType.KillBossWithHeadshot:
                    return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_BOSS_WITH_HEADSHOT");
                case ObjectiveType.KillAll:
                    return Strings.GetString("LID_OBJECTIVE_PAUSE_KILL_ALL");
                case ObjectiveType.PlantBomb:
                    return Strings.GetString("LID_OBJECTIVE_PAUSE_PLANT_BOMB");
                case ObjectiveType.DestroyObject:
                    return Strings.GetString("LID_OBJECTIVE_PAUSE_DESTROY_OBJECT");
                // Any value without a case, including an integer cast to ObjectiveType outside the
                // listed members, returns this fixed English marker instead of calling
                // Strings.GetString. A missing case therefore shows on screen rather than
                // throwing.
                default:
                    return "LOCALIZATION ERROR";
            }
        }

        /// <summary>
        /// Result-screen counterpart of the pause text. The eight cases and their order match
        /// ToLocalizedStringPauseMessage; only the RESULT part of each key differs.
        /// </summary>
        public static string ToLocalizedStringResultMessage(this ObjectiveType objective) {
            switch (objective) {
                case ObjectiveType.KillBoss:
                    return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS");
                case ObjectiveType.KillBossOnly:
                    return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS_ONLY");
                case ObjectiveType.KillMinionsThenBoss:
                    return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_MINIONS_THEN_BOSS");
                case ObjectiveType.KillBossThenMinions:
                    return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS_THEN_MINIONS");
                case ObjectiveType.KillBossWithHeadshot:
                    return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_BOSS_WITH_HEADSHOT");
                case ObjectiveType.KillAll:
                    return Strings.GetString("LID_OBJECTIVE_RESULT_KILL_ALL");
                case ObjectiveType.PlantBomb:
                    return Strings.GetString("LID_OBJECTIVE_RESULT_PLANT_BOMB");
                case ObjectiveType.DestroyObject:
                    return Strings.GetString("LID_OBJECTIVE_RESULT_DESTROY_OBJECT");
                default:
                    return "LOCALIZATION ERROR";
            }
        }

        /// <summary>
        /// Text shown when the mission starts, read from keys with the START part. It has the same
        /// eight cases and the same fallback marker as the other four methods.
        /// </summary>
        public static string ToLocalizedStringStartMessage(this ObjectiveType objective) {
            switch (objective) {
                case ObjectiveType.KillBoss:
                    return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS");
                case ObjectiveType.KillBossOnly:
                    return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS_ONLY");
                case ObjectiveType.KillMinionsThenBoss:
                    return Strings.GetString("LID_OBJECTIVE_START_KILL_MINIONS_THEN_BOSS");
                case ObjectiveType.KillBossThenMinions:
                    return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS_THEN_MINIONS");
                case ObjectiveType.KillBossWithHeadshot:
                    return Strings.GetString("LID_OBJECTIVE_START_KILL_BOSS_WITH_HEADSHOT");
                case ObjectiveType.KillAll:
                    return Strings.GetString("LID_OBJECTIVE_START_KILL_ALL");
                case ObjectiveType.PlantBomb:
                    return Strings.GetString("LID_OBJECTIVE_START_PLANT_BOMB");
                case ObjectiveType.DestroyObject:
                    return Strings.GetString("LID_OBJECTIVE_START_DESTROY_OBJECT");
                default:
                    return "LOCALIZATION ERROR";
            }
        }

        /// <summary>
        /// First briefing line for the objective, read from keys containing BRIEFING_1.
        /// ToLocalizedStringBriefing2 reads the BRIEFING_2 keys for the same eight objectives.
        /// </summary>
        public static string ToLocalizedStringBriefing1(this ObjectiveType objective) {
            switch (objective) {
                case ObjectiveType.KillBoss:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS");
                case ObjectiveType.KillBossOnly:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS_ONLY");
                case ObjectiveType.KillMinionsThenBoss:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_MINIONS_THEN_BOSS");
                case ObjectiveType.KillBossThenMinions:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS_THEN_MINIONS");
                case ObjectiveType.KillBossWithHeadshot:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_BOSS_WITH_HEADSHOT");
                case ObjectiveType.KillAll:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_KILL_ALL");
                case ObjectiveType.PlantBomb:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_PLANT_BOMB");
                case ObjectiveType.DestroyObject:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_1_DESTROY_OBJECT");
                default:
                    return "LOCALIZATION ERROR";
            }
        }

        /// <summary>
        /// Second briefing line; for PlantBomb, for example, the key is
        /// LID_OBJECTIVE_BRIEFING_2_PLANT_BOMB. An unlisted value again yields the error marker,
        /// not an empty string.
        /// </summary>
        public static string ToLocalizedStringBriefing2(this ObjectiveType objective) {
            switch (objective) {
                case ObjectiveType.KillBoss:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS");
                case ObjectiveType.KillBossOnly:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS_ONLY");
                case ObjectiveType.KillMinionsThenBoss:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_MINIONS_THEN_BOSS");
                case ObjectiveType.KillBossThenMinions:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS_THEN_MINIONS");
                case ObjectiveType.KillBossWithHeadshot:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_BOSS_WITH_HEADSHOT");
                case ObjectiveType.KillAll:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_KILL_ALL");
                case ObjectiveType.PlantBomb:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_PLANT_BOMB");
                case ObjectiveType.DestroyObject:
                    return Strings.GetString("LID_OBJECTIVE_BRIEFING_2_DESTROY_OBJECT");
                default:
                    return "LOCALIZATION ERROR";
            }
        }

    }
}
