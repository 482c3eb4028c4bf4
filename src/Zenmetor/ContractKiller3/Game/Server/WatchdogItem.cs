/*
 * Serializable pair of an id and an expiration DateTime. ToString prints both for logging.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class WatchdogItem
    {
        public string Id;
        public DateTime ExpirationTime;

        public override string ToString()
        {
            return string.Format("id = {0}, expirationTime = {1}", this.Id, this.ExpirationTime.ToString());
        }
    }
}
