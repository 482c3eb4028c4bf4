/*
 * Named setting entry holding one string value, with static helpers that look a setting up by id
 * and return it raw, split on commas, or parsed as an int.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
    public class PlayerRef : EntityRef
    {
        public string value;

        /// <summary>
        /// Asserts the entry exists before reading its value.
        /// </summary>
        public static string GetString(IReference reference, string param)
        {
            PlayerRef playerRef = reference.Get<PlayerRef>(param);
            Assertion.Check(playerRef != null, "Cannot find PlayerRef with id = \"{0}\"", param);

            return playerRef.value;
        }

        /// <summary>
        /// Split keeps empty and untrimmed entries, so "a, b," gives ["a", " b", ""]; a null value
        /// makes Split throw, which is reported, and null is returned if Assertion.Fail returns.
        /// </summary>
        public static string[] GetList(IReference reference, string param)
        {
            string listString = GetString(reference, param);

            string[] res = null;
            try
            {
                res = listString.Split(',');
            }
            catch (Exception e)
            {
                Assertion.Fail("Error getting list of items from PlayerRef \"{0}\"", param);
            }
            return res;
        }

        /// <summary>
        /// "42" gives 42; text that is not an int is reported, and 0 is returned if Assertion.Fail
        /// returns.
        /// </summary>
        public static int GetInt(IReference reference, string param)
        {
            string valueString = GetString(reference, param);
            int res = 0;
            try
            {
                res = int.Parse(valueString);
            }
            catch (Exception e)
            {
                Assertion.Fail("Error casting PlayerRef \"{0}\" to int", param);
            }
            return res;
        }
    }
}
