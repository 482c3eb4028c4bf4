/*
 * A purchase button that shows a price with the icon and background of one currency. Init stores
 * the currency, amount and receiver, and a press hands both values back to the receiver.
 */
namespace Zenmetor.ContractKiller3
{
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.Localization;
    using UnityEngine;
    public class ButtonBuy : MonoBehaviour
    {
        public LabelLocalization Number; 
        public GameObject SCIcon;
        public GameObject HCIcon;
        public GameObject TCIcon;
        public GameObject SCBackground;
        public GameObject HCBackground;
        public GameObject TCBackground;

        private CountableItem.Type _currency;
        private int _number;
        public IReceiver _receiver;

        public interface IReceiver
        {
            void OnBuyButtonPressed(CountableItem.Type currency, int number);
        }

        public void Init(CountableItem.Type currency, int number, IReceiver receiver)
        {
            _currency = currency;
            _number = number;
            _receiver = receiver;
            SetCurrency(_currency);
            SetNumber(_number);
        }

        /// <summary>
        /// Sends the currency and amount stored by Init, so Init must run before the button is
        /// pressed.
        /// </summary>
        public void OnPressed()
        {
            _receiver.OnBuyButtonPressed(_currency, _number);
        }

        /// <summary>
        /// Unlocking restores the stored price, so locking never loses it.
        /// </summary>
        public void SetLocked(bool locked)
        {
            if (locked)
                Number.nonLocalizedText = Strings.GetString("LID_LOCKED");
            else
                SetNumber(_number);
        }

        /// <summary>
        /// Each icon and background matches one currency; a type other than sc, hc or tc leaves all
        /// six hidden.
        /// </summary>
        private void SetCurrency(CountableItem.Type currency)
        {
            SCIcon.SetActive(currency == CountableItem.Type.sc);
            HCIcon.SetActive(currency == CountableItem.Type.hc);
            TCIcon.SetActive(currency == CountableItem.Type.tc);

            SCBackground.SetActive(currency == CountableItem.Type.sc);
            HCBackground.SetActive(currency == CountableItem.Type.hc);
            TCBackground.SetActive(currency == CountableItem.Type.tc);
        }

        /// <summary>
        /// Formatted with n0, e.g. 12500 becomes 12,500 under an English culture.
        /// </summary>
        private void SetNumber(int number)
        {
            Number.nonLocalizedText = number.ToString("n0");
        }
    }
}
