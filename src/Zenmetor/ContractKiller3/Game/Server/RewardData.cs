/*
 * Plain reward record for one battle. The Win flag sits beside experience, soft currency, three
 * third-currency amounts, victory points and AP, and ToString renders them as one log line.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
    public class RewardData
    {
        public bool Win;
        public int Experience;
        public int SoftCurrency;
        public int ThirdCurrency = 0;
        public int ThirdCurrencyVault = 0;
        public int ThirdCurrencySupply = 0;
        public int VictoryPoints= 0;
        public int AP = 0;

        /// <summary>
        /// The third-currency fields are summed, not printed one by one. For example, 5 + 2 + 3
        /// prints tc=10, and Win prints as "win" or "lose".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, xp={1}, sc={2}, tc={3}, r={4}, ap={5}", this.Win ? "win" : "lose", this.Experience, this.SoftCurrency, this.ThirdCurrency + this.ThirdCurrencyVault + this.ThirdCurrencySupply, this.VictoryPoints, this.AP);
        }

    }
}
