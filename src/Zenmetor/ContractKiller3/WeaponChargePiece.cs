using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponChargePiece : ProgressDot<UIWidget>
    {
        private int _maxWidth;

        public void SetWidth(int width)
        {
            if (_maxWidth == 0)
            {
                _maxWidth = Mathf.Max(Marked.width, Unmarked.width);
            }

            Marked.width = Marked.width * width / _maxWidth;
            Unmarked.width = Unmarked.width * width / _maxWidth;
        }
    }
}
