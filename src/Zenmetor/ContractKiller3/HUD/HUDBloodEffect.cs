/*
 * Gives on-screen feedback when the player's health drops. Each drop shows the overlay parts and
 * spawns a blood splat, taken in turn from a pool, with random size, rotation and position. A
 * countdown set from curves then fades the overlay out. While health is at or below
 * minHealthPercent, the countdown pauses and the overlay widgets blink by a looping curve. The
 * component removes itself in Awake when the quality settings turn blood effects off.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class HUDBloodEffect : MonoBehaviour, MessageUnitHealthChanged.ISubscriber
	{
		public HUDElementVisibility[] parts;
		public HUDElementVisibility[] blood;

		public AnimationCurve timeToDamage;
		public AnimationCurve timeToHealth;
		public AnimationCurve hideTimeToHealth;
		public AnimationCurve loopBlinkOnLowHealth;

		public float minHealthPercent = 0.2f;
		public float minBloodScale = 0.5f;
		public float maxBloodScale = 3f;

		private HUDElementVisibility _visibility;
		private float _hideHitTime;
		private float _blinkTime;
		/// <summary>
		/// Starts at 0, so until the first health message Update takes the low-health branch.
		/// </summary>
		private float _lastPlayerHealthPercent;
		private int _currentBlood;
		/// <summary>
		/// Cached in Awake from parts, one widget per entry, so Blink can set alpha without looking
		/// components up every frame.
		/// </summary>
		private UIWidget[] _widgets;

		public void OnUnitHealthChanged(DestructibleActor actor)
		{
			if (actor is PlayerUnit)
			{
				// The player's health as a fraction of maximum.
				float newPlayerHealthPercent = actor.destructible.hp / actor.destructible.maxHP;
				
				if (newPlayerHealthPercent < _lastPlayerHealthPercent)
				{
					Show();
					// The fade delay is the longer of the damage-curve time and the health-curve
					// time.
					float hideTime = Mathf.Max(GetTimeByDamage((_lastPlayerHealthPercent - newPlayerHealthPercent) / actor.destructible.maxHP), GetTimeByHP(newPlayerHealthPercent));
					SpawnBlood();
					// Each hit restarts the blink cycle.
					_blinkTime = 0f;

					// Keeps the longer delay so a small hit cannot shorten a countdown that is
					// already running.
					_hideHitTime = Mathf.Max(hideTime, _hideHitTime);
					// With no delay and health above the low threshold, the overlay starts fading
					// at once.
					if (_hideHitTime <= 0f && newPlayerHealthPercent > minHealthPercent)
					{
						Desappear(GetHideTimeByHP(newPlayerHealthPercent));
					}
				}
				else if (newPlayerHealthPercent != _lastPlayerHealthPercent && _hideHitTime > 0f)
				{
					// A rise in health while the countdown runs starts the fade straight away.
					Desappear(GetHideTimeByHP(newPlayerHealthPercent));
				}
				
				_lastPlayerHealthPercent = newPlayerHealthPercent;
			}
		}

		private void Show()
		{
			if (parts != null)
			for (int i = 0; i < parts.Length; i ++)
			{
				parts[i].SetStatus(HUDElementVisibility.VisibilityStatus.Visible);
			}
		}

		private void Desappear(float time)
		{
			if (parts != null)
			for (int i = 0; i < parts.Length; i ++)
			{
				parts[i].FadeTime = time;
				parts[i].SetStatus(HUDElementVisibility.VisibilityStatus.Disappearing);
			}
		}

		private void Blink(float alpha)
		{
			if (_widgets != null)
			for (int i = 0; i < _widgets.Length; i++)
			{
				_widgets[i].alpha = alpha;
			}
		}

		private void SpawnBlood()
		{
			_currentBlood ++;
			// The pool is reused in a ring. With three splats the indices go 1, 2, 0, 1 and so on,
			// since the increment comes before the first use.
			if (_currentBlood >= blood.Length) _currentBlood = 0;

			blood[_currentBlood].transform.localScale = Vector3.one * Random.Range(minBloodScale, maxBloodScale);
			blood[_currentBlood].transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
			// Places the splat anywhere within half the screen's width and height of the parent's
			// origin.
			blood[_currentBlood].transform.localPosition = new Vector3(Random.Range(-1f, 1f) * Screen.width/2,
				Random.Range(-1f, 1f) * Screen.height/2, 0);

			// Setting Visible before Disappearing restarts the fade from full even if this splat
			// is still fading.
			blood[_currentBlood].SetStatus(HUDElementVisibility.VisibilityStatus.Visible);
			blood[_currentBlood].SetStatus(HUDElementVisibility.VisibilityStatus.Disappearing);
		}

		private float GetTimeByDamage(float damage)
		{
			float result = 0f;
			if (timeToDamage != null)
			{
				result = timeToDamage.Evaluate(damage);
			}
			return result;
		}

		private float GetTimeByHP(float hp)
		{
			float result = 0f;
			if (timeToHealth != null)
			{
				result = timeToHealth.Evaluate(hp);
			}
			return result;
		}

		private float GetHideTimeByHP(float hp)
		{
			// Without a curve the fade lasts 0.5; the other lookups default to 0 and an alpha of
			// 1.
			float result = 0.5f;
			if (hideTimeToHealth != null)
			{
				result = hideTimeToHealth.Evaluate(hp);
			}
			return result;
		}

		private float GetAlphaByTime(float time)
		{
			float result = 1f;
			if (loopBlinkOnLowHealth != null)
			{
				result = loopBlinkOnLowHealth.Evaluate(time);
			}
			return result;
		}
		
		private void Awake()
		{
			if (!Env.qualitySettings.Quality.currentQuality.bloodEffect)
			{
				// Removes only this component, and the return skips caching the widgets.
				Destroy(this);
				return;
			}
			if (parts != null)
			{
				_widgets = new UIWidget[parts.Length];
				for (int i = 0; i < parts.Length; i++)
				{
					_widgets[i] = parts[i].GetComponent<UIWidget>();
				}
			}
		}
		
		private void Start()
		{
			GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
		}
		
		private void Update()
		{
			// Low health takes priority, so the hide countdown does not advance and the overlay
			// stays up while blinking.
			if (_lastPlayerHealthPercent <= minHealthPercent)
			{
				_blinkTime += Time.deltaTime;
				Blink(GetAlphaByTime(_blinkTime));
			}
			else if (_hideHitTime > 0f)
			{
				_hideHitTime -= Time.deltaTime;
				if (_hideHitTime <= 0f)
				{
					Desappear(GetHideTimeByHP(_lastPlayerHealthPercent));
				}
			}
		}
		
		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
