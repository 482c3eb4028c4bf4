/*
 * Describes an achievement by its Type, a free-form parameter and a localization id, and maps each
 * Type to the kind of progress value it tracks.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
    public class AchievementRef : EntityRef, ILocRef
    {
        public enum Type
        {
            GainLevel = 1,
            CompleteTutorial = 2,
            /// <summary>
            /// Implicit values follow on from 2, so KillBoss is 3 and WinPVP is 7.
            /// </summary>
            KillBoss,
            KillWithHeadshot,
            CompleteContract,
            CompleteChallenge,
            WinPVP
        }

        public enum Prop
        {
            None = 0,
            Countable = 1,
            Integer = 2,
            String = 3
        }

        public Type type;
        public string parameter;

        public string lid { get; set; }

        /// <summary>
        /// Returns Countable for the tally kinds, Integer for GainLevel and String for KillBoss;
        /// any other value, such as a cast integer 0, gives None.
        /// </summary>
        public static Prop GetAchievementPropByType(Type type)
        {
            switch (type)
            {
                case Type.CompleteTutorial:
                case Type.KillWithHeadshot:
                case Type.CompleteContract:
                case Type.CompleteChallenge:
                case Type.WinPVP:
                    return Prop.Countable;
                case Type.GainLevel:
                    return Prop.Integer;
                case Type.KillBoss:
                    return Prop.String;
                default:
                    return Prop.None;
            }
        }
    }
}
