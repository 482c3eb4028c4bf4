using Zenmetor.ContractKiller3.Model;
using System;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Class that computes if a reward is a base parameter
    /// </summary>
    static public class BaseParameter
    {
        /// <summary>
        /// Assert if the reward is a base parameter
        /// </summary>
        /// <param name="id">id of the reward to test</param>
        static public bool IsBaseParameter(string id)
        {
            // Checks every enum value, so an id matching none of them, null included, gives false.
            foreach (BaseUpgradeRef.Type type in Enum.GetValues(typeof(BaseUpgradeRef.Type)))
            {
                if (BaseUpgradeRef.idFromType(type) == id)
                    return true;
            }

            return false;

        }
    }
}
