/*
 * Scales a charge dot's marked and unmarked widgets to a target width while keeping their original
 * width ratio.
 */
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponChargePiece : ProgressDot<UIWidget>
    {
        private int _maxWidth;
        private int _markedWidth;
        private int _unmarkedWidth;

        public void SetWidth(int width)
        {
            // The first call records the prefab widths, with zero meaning not yet recorded. For
            // example, widths 40 and 20 with a target of 30 become 30 and 15.
            if (_maxWidth == 0)
            {
                _maxWidth = Mathf.Max(Marked.width, Unmarked.width);
                _markedWidth = Marked.width;
                _unmarkedWidth = Unmarked.width;
            }

            Marked.width = _markedWidth * width / _maxWidth;
            Unmarked.width = _unmarkedWidth * width / _maxWidth;
        }
    }
}
