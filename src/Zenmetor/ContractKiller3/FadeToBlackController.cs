/*
 * Runs a timed fade and calls back when it ends, preferring a FadeToBlack component found in the
 * scene. When that HUD component exists, the fade is delegated to it and a coroutine fires the
 * callback after the fade time; otherwise only the timing runs, in Update against Env.realTime.
 * PlayFadeWithColor and StopFadeWithColor swap the HUD colour and restore the one captured by
 * Init, so Init must run first.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.HUD;
using System.Collections;

namespace Zenmetor.ContractKiller3
{
    public class FadeToBlackController : MonoBehaviour
    {
        private Action _onFinish;
        private bool _isActive;

        private float _startTime;
        private float _fadeTime;

        private Texture2D _fadeTexture;

        private FadeToBlack _fadeToBlackOnHUD;

        private Color _defaultColor;

        public void Init()
        {
            _fadeTexture = new Texture2D(1, 1);
            _fadeTexture.SetPixel(0, 0, Color.black);
            _fadeTexture.Apply();

            _fadeToBlackOnHUD = Utils.FindObjectOfType<FadeToBlack>();
            if (_fadeToBlackOnHUD != null)
            {
                _defaultColor = _fadeToBlackOnHUD.BaseColor;
            }
        }

        public void Fade(Action onFinish, bool direction, float fadeTime = 0.5f)
        {
            if (_fadeToBlackOnHUD != null)
            {
                // true fades in, false fades out.
                if (direction)
                {
                    _fadeToBlackOnHUD.FadeIn(fadeTime);
                }
                else
                {
                    _fadeToBlackOnHUD.FadeOut(fadeTime);
                }

                StartCoroutine(WaitAndFinish(onFinish, fadeTime));
            }
            else
            {
                _isActive = true;
                _onFinish = onFinish;
                _fadeTime = fadeTime;
                _startTime = Env.realTime.SinceStartup;
            }
        }

        public void PlayFadeWithColor(Color col)
        {
            if (_fadeToBlackOnHUD != null)
            {
                _fadeToBlackOnHUD.BaseColor = col;
                _fadeToBlackOnHUD.FadeIn(0f);
            }
        }

        public void StopFadeWithColor()
        {
            if (_fadeToBlackOnHUD != null)
            {
                _fadeToBlackOnHUD.BaseColor = _defaultColor;
            }
        }

        private IEnumerator WaitAndFinish(Action onFinish, float interval)
        {
            // Scaling by Time.timeScale turns the scaled-time wait back into about the requested
            // real time: at timeScale 0.5 a 0.5 s interval waits 0.25 scaled seconds, which pass
            // in 0.5 real seconds.
            yield return new WaitForSeconds(interval * Time.timeScale);

            if (onFinish != null)
            {
                onFinish();
            }
        }

        private void Update()
        {
            if (_isActive)
            {
                // A non-positive fade time counts as already complete, so the callback runs on the
                // next Update; otherwise 0.25 s elapsed of a 0.5 s fade gives 0.5.
                float progress = _fadeTime > 0f ? (Env.realTime.SinceStartup - _startTime) / _fadeTime : 1.0f;

                if (progress >= 1.0f)
                {
                    // Cleared before the callback so a callback that starts a new Fade is not
                    // cancelled.
                    _isActive = false;

                    if (_onFinish != null)
                    {
                        _onFinish();
                    }
                }
            }
        }
    }
}
