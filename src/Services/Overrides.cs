/*
 * Applies a time-scheduled reference override and fires a callback whenever the schedule crosses a
 * boundary. Init parses the patch schedule from bytes and finds the nearest upcoming boundary.
 * Update polls server time outside gameplay, invokes the callback once that time has passed, and
 * then looks for the next boundary.
 */
using System;
using System.IO;

using Zenmetor;
using Zenmetor.ContractKiller3;

namespace Services
{
    public class Overrides : Service
    {
        DateTime _nearestOverrideChangeTime;
        Action _onOverrideChanged;
        bool _waitingForOverrideChange;
        /// <summary>
        /// Padding added to each boundary so the check fires just after the change, not exactly on
        /// it.
        /// </summary>
        public readonly TimeSpan Delta = TimeSpan.FromSeconds(1);

        public Overrides()
        {
        }

        public void Init(byte[] referenceOverride, Action onOverrideChanged)
        {
            Env.play.reference.ParsePatchingSchedule(new MemoryStream(referenceOverride));
            _onOverrideChanged = onOverrideChanged;
            // Must run after parsing, because it reads the parsed schedule.
            FindNearestOverrideChangeTime();
        }

        public void FindNearestOverrideChangeTime()
        {
            _waitingForOverrideChange = false;
            _nearestOverrideChangeTime = DateTime.MaxValue;
            var serverTime = Env.serverTime.UtcNow;

            foreach (var patch in Env.play.reference.patchingSchedule.patches)
            {
                foreach (var timing in patch.timings)
                {
                    var range = timing.GetCloseRange(serverTime);
                    if(range == null)
                        continue;

                    // An upcoming range is tracked by its start, and one already begun is tracked
                    // by its end. For example, a range starting in the future at 12:00:00 makes
                    // Update fire at 12:00:01.
                    var time = range.start;
                    if(time < serverTime)
                        time = range.end;
                    if(time < _nearestOverrideChangeTime)
                        _nearestOverrideChangeTime = time;
                    if(!_waitingForOverrideChange)
                        _waitingForOverrideChange = true;
                }
            }

            // If no timing has a close range, the time stays at MaxValue and Update does nothing
            // until this is called again.
            if(_waitingForOverrideChange)
            {
                _nearestOverrideChangeTime += Delta;
            }
        }

        public override void Update()
        {
            // Changes are postponed while gameplay is active and are handled on the first Update
            // after it ends.
            if(GameplayController.isGameplayActive)
                return;

            base.Update();

            if(!_waitingForOverrideChange)
                return;

            if(Env.serverTime.UtcNow >= _nearestOverrideChangeTime)
            {
                LangUtils.InvokeEvent(_onOverrideChanged);
                FindNearestOverrideChangeTime();
            }
        }
    }
}
