using System;
using System.Linq;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	///  Extension of Zenmetor.UIAnimation.UIAnimation.UIAnimation.
	///  Base class for UIAnimations. Don't use it directly. Use it's derived classes.
	/// </summary>
	/// <remarks>
	/// Uses Zenmetor.UIAnimation.Interpolators.EasingType and Zenmetor.UIAnimation.Interpolators.Interpolator
	/// </remarks>
	public abstract class UIAnimation : MonoBehaviour
	{
		/// <summary>
		/// Shared by all animations. Any animation whose lod is above this value snaps to its end
		/// as soon as it is played.
		/// </summary>
		public static int maximumLod = int.MaxValue;

		// --------------------------------------------------------------------------------------------------------------------------
		// -- PUBLIC  -------------------------------------------------------------------------------------------------------------

		/// <summary>
		/// Identifier of an animation. May or may not be used by thirdparty.
		/// </summary>
		public string id;
		/// <summary>
		/// Duration of animation in secords. Without delayBeforeStart and delayAfterStart
		/// </summary>
		public float duration = 1;
		/// <summary>
		/// Start animation automatically or not
		/// </summary>
		public bool playOnStart;
		/// <summary>
		/// Animation will wait a bit before starting if you set this parameter
		/// </summary>
		public float delayBeforeStart;
		/// <summary>
		/// Additional wait after start before the animation time begins to run. For looped animations it is also applied between loops.
		/// </summary>
		public float delayAfterStart;
		/// <summary>
		/// After animation will finish this Zenmetor.UIAnimation.UIAnimation.UIAnimation component will be destroyed
		/// </summary>
		public bool destroyOnFinish;
		public System.Action onFinish;
		/// <summary>
		/// Specifies easing type of animation. By default - Linear. The whole list is in Zenmetor.UIAnimation.Interpolators.EasingType
		/// </summary>
		public Interpolators.EasingType easingType = Interpolators.EasingType.Linear;
		public bool ignoreTimeScale = true;
		/// <summary>
		/// After animation would end it start playing backwards. Gives 2*duration time to animation.
		/// </summary>
		public bool pingPong;
		/// <summary>
		/// Makes the animation played from the start after it ends.
		/// </summary>
		public bool looped;
		/// <summary>
		/// Number of loops before animation will stop. pingPong animation makes one loop by going there and back. -1 - for infinite loop.
		/// </summary>
		[NonSerialized]
		public int loopsCount = -1;

		/// <summary>
		/// Counts frames with positive delta that are swallowed without advancing time.
		/// NonSerialized, so only code sets it.
		/// </summary>
		[NonSerialized]
		public int skipFramesAfterStart = 0;

		/// <summary>
		/// Animation will not play and automatically finish if lod > Zenmetor.UIAnimation.UIAnimation.maximumLod.
		/// This is for performace optimization on low-end devices.
		/// </summary>
		public int lod;
		/// <summary>
		/// Animation curve after the easing of choice. Makes it possible to extend animation types. By default - from 0 to 1.
		/// </summary>
		public AnimationCurve animationCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0) });

		private float _factor;
		private float _time;
		private float _delayBeforeStart;
		private float _delayAfterStart;
		private int _skipFramesAfterStart;
		private bool _isPlaying;

		private Interpolators.Interpolator _interpolator;
		private Interpolators.EasingType _easingTypeCached = Interpolators.EasingType.Linear;

		/// <summary>
		/// factor of animation progress [0, 1]
		/// </summary>
		public float factor
		{
			get { return _factor; }
		}

		/// <summary>
		/// total duration of animation includes delayBeforeStart, duration and delayAfterStart
		/// </summary>
		public float totalDuration
		{
			get
			{
				return this.delayBeforeStart + delayAfterStart + duration;
			}
		}

		/// <summary>
		/// Is animation playing in this moment?
		/// </summary>
		public bool isPlaying
		{
			// Playing needs both the flag and the enabled component; the setter ties them so
			// Update runs only while playing.
			get
			{
				return _isPlaying && enabled;
			}
			protected set
			{
				enabled = _isPlaying = value;
			}
		}

		/// <summary>
		/// Sets all most useful parameters of an animation.
		/// </summary>
		public UIAnimation Setup(float delayAfterStart_, float duration_, Interpolators.EasingType easingType_)
		{
			this.delayAfterStart = delayAfterStart_;
			this.duration = duration_;
			this.easingType = easingType_;
			return this;
		}

		//shortcuts:

		/// <summary>
		/// Sets a pause before animation start.
		/// </summary>
		public UIAnimation SetDelayBeforeStart(float delayBeforeStart)
		{
			this.delayBeforeStart = delayBeforeStart;
			return this;
		}

		/// <summary>
		/// Assigns a callback which will be called when animation has finished.
		/// </summary>
		public UIAnimation SetOnFinish(System.Action onFinish)
		{
			this.onFinish = onFinish;
			return this;
		}

		/// <summary>
		/// Skips updates some frames after start
		/// This allows to make world transit properly in some new frame
		/// </summary>
		public UIAnimation SetSkipFrame(int skipFrame)
		{
			this.skipFramesAfterStart = skipFrame;
			return this;
		}

		public UIAnimation SetLoopParameters(bool pingPong, bool looped)
		{
			this.pingPong = pingPong;
			this.looped = looped;
			return this;
		}

		public UIAnimation SetLOD(int lod)
		{
			this.lod = lod;
			return this;
		}

		private void Awake()
		{
			// Disables Update until Play, unless Play already ran before Awake.
			if (!this.playOnStart && !this.isPlaying)
			{
				this.enabled = false;
			}
		}

		private void Start()
		{
			if (this.playOnStart)
			{
				this.Play();
			}
		}

		/// <summary>
		/// Forces looping. loopsCount 2 plays the animation three times, because each restart
		/// decrements it and the run ending at 0 stops. -1 loops forever.
		/// </summary>
		public UIAnimation Play(int loopsCount)
		{
			this.loopsCount = loopsCount;
			this.looped = true;
			return this.Play();
		}

		public UIAnimation Play(System.Action onFinish)
		{
			this.SetOnFinish(onFinish);
			this.Play();
			return this;
		}

		public UIAnimation Play()
		{
			// Play never restarts a running animation; use ForcePlay for that.
			if (this.isPlaying)
			{
				return this;
			}

			this.PlayImpl();
			return this;
		}

		/// <summary>
		/// destroyOnFinish is cleared first so the Stop below cannot destroy this component before
		/// Play.
		/// </summary>
		public UIAnimation ForcePlay()
		{
			this.destroyOnFinish = false;
			this.Stop();
			this.Play();
			return this;
		}

		public UIAnimation ForcePlay(System.Action onFinish)
		{
			this.destroyOnFinish = false;
			// The old callback is removed so the forced Stop does not fire it; the new one is
			// attached only afterwards.
			this.SetOnFinish(null);
			this.Stop();
			this.SetOnFinish(onFinish);
			this.Play();
			return this;
		}

		/// <summary>
		/// Copies the configured delays into working counters so every Play starts from them.
		/// OnPlay runs before the immediate Update so subclasses are ready for the first frame.
		/// </summary>
		private void PlayImpl()
		{
			isPlaying = true;
			this._time = 0;
			this._delayBeforeStart = this.delayBeforeStart;
			this._delayAfterStart = this.delayAfterStart;
			this._skipFramesAfterStart = this.skipFramesAfterStart;
			this.OnPlay();

			if (this.lod > UIAnimation.maximumLod)
			{
				this.Stop();
			}
			else
			{
				this.Update();
			}
		}

		/// <summary>
		/// Checks the flag only, so a disabled but playing animation still stops. After Pause the
		/// flag is false, so Stop does nothing and onFinish is not called.
		/// </summary>
		public UIAnimation Stop()
		{
			if (this._isPlaying)
			{
				this.StopImpl();
			}

			return this;
		}

		public UIAnimation Pause()
		{
			this.isPlaying = false;
			return this;
		}

		public UIAnimation Resume()
		{
			this.isPlaying = true;
			return this;
		}

		/// <summary>
		/// Applies the end frame before clearing the flag. With pingPong that end factor comes from
		/// time 0. The callback runs before the component is destroyed.
		/// </summary>
		private void StopImpl()
		{
			this.OnUpdate(this.GetFactor(this.duration));

			isPlaying = false;
			this.OnStop();
			if(this.onFinish != null) this.onFinish();

			if (destroyOnFinish)
			{
				UnityEngine.GameObject.Destroy(this);
			}
		}

		protected virtual void OnPlay()
		{
		}

		protected virtual void OnStop()
		{
		}

		/// <summary>
		/// Gets animation factor from time.
		/// </summary>
		/// <returns>
		/// The factor.
		/// </returns>
		/// <param name='time'>
		/// Time.
		/// </param>
		public float GetFactor(float time)
		{
			// Folds the round trip into one duration. With duration 1, time 0.25 gives 0.5, time
			// 0.5 gives 1 and time 1 gives 0.
			if (this.pingPong)
			{
				time = this.duration - Mathf.Abs(this.duration - 2 * time);
			}

			float factor = GetInterpolator().Invoke(Mathf.Clamp(time, 0, this.duration), 0, 1, this.duration);

			// The curve is applied after easing; without a curve the eased value is used directly.
			return (this.animationCurve != null) ? this.animationCurve.Evaluate(factor) : factor;
		}

		protected virtual void Update()
		{
			if (!isPlaying)
			{
				this.enabled = false;
				return;
			}

			float deltaTime = (this.ignoreTimeScale) ? RealTime.deltaTime : UnityEngine.Time.deltaTime;

			//before start
			if (_delayBeforeStart > 0)
			{
				_delayBeforeStart -= deltaTime;
				// Any overshoot carries into this frame. With a 0.3 delay and a 0.5 delta, 0.2 s
				// goes on to the next stages.
				deltaTime = _delayBeforeStart > 0 ? 0 : -_delayBeforeStart;
			}

			if (deltaTime > 0)
			{
				// Skipped frames are counted only once delayBeforeStart is over.
				if (_skipFramesAfterStart > 0)
				{
					_skipFramesAfterStart--;
					deltaTime = 0;
				}
				else
				{
					//delay after start
					if (_delayAfterStart > 0)
					{
						_delayAfterStart -= deltaTime;
						deltaTime = 0;
					}
					// The overshoot of delayAfterStart becomes play time. With 0.1 left and a 0.25
					// delta, the counter goes to -0.15, so 0.15 is added.
					if (_delayAfterStart < 0)
					{
						deltaTime -= _delayAfterStart;
						_delayAfterStart = 0;
					}
				}

				//playing excactly
				_time += deltaTime;
				if (looped)
				{
					if (loopsCount != 0 && _time > duration)
					{
						// Overshoot past the end is taken from the next loop's delay so loops
						// don't drift. With delay 0.2, duration 1 and time 1.05, the next delay is
						// 0.15. A zero delay goes negative, and that amount is added back next
						// frame.
						_delayAfterStart = delayAfterStart - (_time - duration);
						_time = 0;

						if (loopsCount > 0)
						{
							loopsCount--;
						}
					}
				}
				_factor = GetFactor(_time);
				OnUpdate(_factor);
			}

			// Restarted loops reset time to 0, so only a non-looped run or one whose loopsCount
			// reached 0 ends here.
			if (_time > duration)
			{
				StopImpl();
			}
		}

		private Interpolators.Interpolator GetInterpolator()
		{
			// The interpolator is looked up again only when easingType changes.
			if (_interpolator == null || _easingTypeCached != easingType)
			{
				_interpolator = Interpolators.GetInterpolator(easingType);
				_easingTypeCached = easingType;
			}

			return _interpolator;
		}

		/// <summary>
		/// Here you should implement your code that will be executed on each frame during animation.
		/// </summary>
		/// <param name='factor'>
		/// Factor.
		/// </param>
		protected abstract void OnUpdate(float factor);
	}

}
