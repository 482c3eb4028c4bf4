/*
 * Extends typing with a "sticking" glitch: one randomly chosen visible character flickers through
 * other characters of the same case until the animation ends. OnPlay runs after the base has
 * captured the text, picks that character and builds its pool of replacements. OnUpdate swaps the
 * character inside the revealed text before running the base typing. Typing is compressed into the
 * first typingPart of the timeline.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections.Generic;

namespace Zenmetor.UIAnimation
{
    public class UIAnimationTypingTextWithSticking : UIAnimationTypingText
    {
        /// <summary>
        /// The share of the timeline spent typing; at 0.5 the text is fully typed at a factor of
        /// 0.5, and the rest of the timeline only sticks.
        /// </summary>
        [Range(0, 1)]
        public float typingPart = 0.5f;

        /// <summary>
        /// The minimum gap between swaps, measured in animation factor rather than seconds.
        /// </summary>
        [Range(0, 1)]
        public float stickingCharChangePeriod = 0.1f;

        private List<char> _randomCharsSelection = new List<char>();
        private int _stickedIndex;
        private char _originalChar;
        
        private float _lastCharChangeFactor;

        public UIAnimationTypingTextWithSticking Setup(float typingPart, float stickingCharChangePeriod
            , float delay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
        {
            this.typingPart = typingPart;
            this.stickingCharChangePeriod = stickingCharChangePeriod;
            return Setup(delay, duration, easingType) as UIAnimationTypingTextWithSticking;
        }

        protected override void OnPlay()
        {
            base.OnPlay();
            
            // Starting one period back lets the first swap happen on the first update with a
            // positive factor.
            _lastCharChangeFactor = -stickingCharChangePeriod;
            _stickedIndex = -1;
            _randomCharsSelection.Clear();

            if(_text != null)
            {
                int realLength = 0;

                // The first pass counts visible characters: the last visible index plus one.
                IterateTextWithSkipping((c, i, j) =>
                {
                    realLength = j + 1;
                });

                // The integer Random.Range excludes its maximum, so the result is a valid visible
                // index.
                int sticked = realLength > 0 ? UnityEngine.Random.Range(0, realLength) : -1;

                // Converts the chosen visible index into its raw index in _text.
                IterateTextWithSkipping((c, i, j) =>
                {
                    if (sticked == j)
                    {
                        _stickedIndex = i;
                    }
                });

                if (_stickedIndex >= 0)
                {
                    _originalChar = _text[_stickedIndex];
                    bool isUpper = Char.IsUpper(_originalChar);

                    // The pool keeps duplicates, so letters that appear often are picked more
                    // often; characters that are not uppercase, such as digits, are pooled with
                    // lowercase letters.
                    IterateTextWithSkipping((c, i, j) =>
                    {
                        if(Char.IsUpper(c) == isUpper && i != _stickedIndex)
                        {
                            _randomCharsSelection.Add(c);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Walks _text, skipping spaces and bracket tags, and calls action with each character, its
        /// raw index i and its visible index j. "[-" skips three characters, any other "[" skips
        /// eight, and a "[" at the very end counts as visible.
        /// </summary>
        private void IterateTextWithSkipping(Action<char, int, int> action)
        {
            int i = 0, j = 0;
            while (i < _text.Length)
            {
                if (_text[i] == '[' && i + 1 < _text.Length)
                {
                    if (_text[i + 1] == '-') i += 3; // Skip [-]
                    else i += 8; // Skip [xxxxxx]
                }
                else if(_text[i] == ' ')
                {
                    i++;
                }
                else
                {
                    action.Invoke(_text[i], i, j);
                    i++;
                    j++;
                }
            }
        }

        protected override void OnUpdate(float factor)
        {
            // Acts only once the chosen character has been revealed and there is at least one
            // replacement.
            if(!String.IsNullOrEmpty(_readyText) && (
                _stickedIndex >= 0 && _stickedIndex < _readyText.Length && _randomCharsSelection.Count > 0))
            {
                if(factor < 1f) // Sticking
                {
                    if (_lastCharChangeFactor + stickingCharChangePeriod < factor)
                    {
                        // The timestamp advances by a random amount smaller than one period
                        // instead of jumping to the factor, so when it lags, swaps happen on
                        // consecutive updates until it catches up.
                        _lastCharChangeFactor += UnityEngine.Random.Range(0, stickingCharChangePeriod);
                        var randChar = _randomCharsSelection[UnityEngine.Random.Range(0, _randomCharsSelection.Count)];
                        SetStickedSymbol(randChar);
                    }
                }
                else // Show original sticked char
                {
                    // At the end, the real character is put back.
                    SetStickedSymbol(_originalChar);
                }
            }

            // With typingPart 0.5, a factor of 0.25 becomes 0.5 for the base, which then shows
            // half of the text.
            base.OnUpdate(Mathf.Clamp01(factor / typingPart));
        }

        private void SetStickedSymbol(char c)
        {
            // Replaces one character in _readyText; the base update then writes the result to the
            // label.
            var sb = new StringBuilder(_readyText);
            sb[_stickedIndex] = c;
            _readyText = sb.ToString();
        }
    }
}
