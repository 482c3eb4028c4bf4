/*
 * Runs the tutorial as a fixed sequence of steps. TutorialSteps holds the current step and moves
 * it forward in Update. TutorialStepsList owns the ordered steps and one shared enumerator, which
 * Seek resets and Next and NextChapter advance. Starting a step gives it the HUD provider and
 * prepares it. When game state must be updated, it saves the step type, shows a modal wait dialog
 * while queued server operations flush, and starts the step in the flush callback. When the list
 * runs out, NoMoreStepsHandler fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class TutorialSteps
    {
        /// <summary>
        /// Built by Init and nulled by Release; HUDUpdated, ContinueFrom and the cheat methods all
        /// need it set.
        /// </summary>
        private TutorialStepsList _stepsList;
        private readonly ITutorialHUDProvider _hudProvider;
        private readonly ITutorialLocalizer _localizer;
        /// <summary>
        /// Null means no step is running, and Update then does nothing.
        /// </summary>
        private TutorialStep _currentStep;

        public TutorialSteps(ITutorialHUDProvider hudProvider, ITutorialLocalizer localizer)
        {
            _hudProvider = hudProvider;
            _localizer = localizer;
        }

        public event Action NoMoreStepsHandler;

        /// <summary>
        /// Must run before HUDUpdated, ContinueFrom or the cheats. Each call builds new step
        /// objects, dropping any state the old ones held.
        /// </summary>
        public void Init()
        {
            _stepsList = new TutorialStepsList();
        }

        public void HUDUpdated()
        {
            // Localization is cached only once a HUD exists, and each call re-localizes every
            // step.
            if (_hudProvider.hud != null)
            {
                _stepsList.CacheLocalization(_localizer);
            }
        }

        /// <summary>
        /// Finishes the running step and drops all subscribers; after this Update does nothing and
        /// Init is needed again.
        /// </summary>
        public void Release()
        {
            if (_currentStep != null)
            {
                _currentStep.Finish();
                _currentStep = null;
            }

            _stepsList = null;
            NoMoreStepsHandler = null;
        }

        public void ContinueFrom(TutorialData.Step step)
        {
            _currentStep = _stepsList.Seek(step);
            // Passing false skips saving and flushing, so the resumed step starts at once without
            // rewriting the saved progress.
            StartStep(false);
        }

        public void Update()
        {
            if (_currentStep == null)
            {
                return;
            }

            _currentStep.Update();

            // Completion is checked before the chapter skip, so a step that is both completed and
            // asking to skip simply advances to the next step.
            if (_currentStep.Completed())
            {
                _currentStep.Finish();
                _currentStep = _stepsList.Next();
                TryToStartStep();
                return;
            }

            if (_currentStep.NeedToSkipToTheNextChapter())
            {
                _currentStep.Finish();
                // Unlike Next, this also passes over Interim steps, landing on the first real step
                // after the current one.
                _currentStep = _stepsList.NextChapter();
                TryToStartStep();
                return;
            }
        }

        /// <summary>
        /// Jumps straight to the marker step; StartStep(true) saves that step and flushes it to the
        /// server before it starts.
        /// </summary>
        public void CheatComplete_BeforePVP()
        {
            if (_currentStep != null)
            {
                _currentStep.Finish();
            }
            _currentStep = _stepsList.Seek(TutorialData.Step.Cheat_BeforePVP);
            StartStep(true);
        }

        public void CheatComplete_All()
        {
            if (_currentStep != null)
            {
                _currentStep.Finish();
            }
            _currentStep = _stepsList.Seek(TutorialData.Step.Cheat_All);
            StartStep(true);
        }

        public Type CurrentStepType
        {
            // Needs a current step; with none, reading this throws NullReferenceException.
            get { return _currentStep.GetType(); }
        }

        /// <summary>
        /// A null step here means the list is exhausted, which is when NoMoreStepsHandler is
        /// raised.
        /// </summary>
        private void TryToStartStep()
        {
            if (_currentStep != null)
            {
                StartStep(true);
                return;
            }

            if (NoMoreStepsHandler != null)
            {
                NoMoreStepsHandler();
            }
        }

        void StartStep(bool updateGameState)
        {
            TutorialSteps.Logger.Info("{0} step \"{1}\"", updateGameState ? "Starting" : "Continuing", _currentStep);
            _currentStep.SetHUDProvider(_hudProvider);
            _currentStep.Prepare();
            // Interim steps are never saved as progress; they and resumed steps start immediately.
            if (updateGameState && _currentStep.Type != TutorialData.Step.Interim)
            {
                Env.play.SetTutorialStep(_currentStep.Type);
                DialogWait.ShowModal();
                // The callback starts whatever step is current when the flush completes, and does
                // nothing if Release has cleared it meanwhile.
                Env.netflow.FlushOperationsQueue(() =>
                    {
                        DialogWait.HideModal();
                        if (_currentStep != null)
                        {
                            _currentStep.Start();
                        }
                    });
                return;
            }

            _currentStep.Start();
        }

        /// <summary>
        /// A logger singleton, named "Tutorial.TutorialSteps", used for step start messages.
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("Tutorial.TutorialSteps");
            }
        }
    }

    public class TutorialStepsList
    {
        /// <summary>
        /// The one position in the list, shared by Seek, Next and NextChapter. Seek must run first,
        /// since Next on a null enumerator throws.
        /// </summary>
        private IEnumerator<TutorialStep> _enumerator;
        /// <summary>
        /// The order of this list is the tutorial order. Seek stops at the first step whose Type
        /// matches, so duplicate types after it are reached only through Next.
        /// </summary>
        private List<TutorialStep> _steps = new List<TutorialStep>
            {
                // start
                new TutorialStep_Start(),

                // mission 1
                new TutorialStep_Mission_001(),
                new TutorialStep_ShowHands(),
                new TutorialStep_TapFireToZoom(),
                new TutorialStep_TapShootToKill(),
                new TutorialStep_TapCoverButton(),
                new TutorialStep_Mission_001_Finish(),
                // after mission 1 (until second reward)
                new TutorialStep_After_Mission_001(),
                new TutorialStep_WaitForAssaultStore(),
                new TutorialStep_WaitForAssaultBuy(),
                new TutorialStep_BackFromStore(),
                new TutorialStep_After_Mission_001_WithAssault(),
                new TutorialStep_After_Mission_001_Finish(),

                // mission 2
                new TutorialStep_Mission_002(),
                new TutorialStep_ChangeCoverRight02(),
                new TutorialStep_Mission02KillWave1(),
                new TutorialStep_ChangeCoverForward02(),
                new TutorialStep_Mission02KillWave2(),
                new TutorialStep_Mission02RoomChanged(),
                new TutorialStep_Mission_002_Finish(),
                // after mission 2 (until third reward)
                new TutorialStep_After_Mission_002(),
                new TutorialStep_After_Mission_002_Finish(),

                // mission 3
                new TutorialStep_Mission_003(),
                new TutorialStep_Mission_003_Finish(),
                // after mission 3 (until the permanent upgrade)
                new TutorialStep_After_Mission_003(),
                new TutorialStep_WaitForWeaponUpgradeScreen(),
                new TutorialStep_TapWeaponStat(),
                new TutorialStep_WaitForUpgradeBuy(),
                new TutorialStep_BackFromWeaponUpgrade(),
                new TutorialStep_After_Mission_003_WithUpgrade(),
                new TutorialStep_After_Mission_003_Finish(),

                // mission 4
                new TutorialStep_Mission_004(),
                new TutorialStep_Mission_004_TapKnifeButton1(),
                new TutorialStep_Mission_004_KillWithKnife1(),
                new TutorialStep_Mission_004_TapKnifeButton2(),
                new TutorialStep_Mission_004_KillWithKnife2(),
                new TutorialStep_Mission_004_ChangeCoverForward(),
                new TutorialStep_Mission_004_PlantBomb(),
                new TutorialStep_Mission_004_Finish(),

                // next Chapter
                new TutorialStep_Wait_For_Mission_005(),

                // mission 5
                new TutorialStep_Mission_005(),
                new TutorialStep_Mission_005_WaitForSecondWave(),
                new TutorialStep_Mission_005_ChooseRocket(),
                new TutorialStep_Mission_005_FireRocket(),
                new TutorialStep_Mission_005_Finish(),

                // mission 6
                new TutorialStep_Until_After_Mission_006(),
                new TutorialStep_After_Mission_006(),
                new TutorialStep_After_Mission_006_Finish(),

                // mission 1001
                new TutorialStep_Mission_1001(),
                new TutorialStep_Mission_1001_Finish(),

                // collect map
                new TutorialStep_WaitForSomeMissions(),
                new TutorialStep_Cheat_BeforePVP(),
                new TutorialStep_Collect_Map(),
                new TutorialStep_Collect_WaitForButton(),

                // base map
                new TutorialStep_Base_Map(),
                new TutorialStep_Base_WaitForBaseCategoryScreen(),
                new TutorialStep_Base_WaitForUpgradeScreen(),
                new TutorialStep_Base_TapStat(),
                new TutorialStep_Base_WaitForUpgradeBuy(),
                new TutorialStep_Base_MapWithUpgrade(),

                // pvp map
                new TutorialStep_PVP_Map(),
                new TutorialStep_PVP_WaitForLanding(),
                new TutorialStep_PVP_WaitForMatch(),
                new TutorialStep_PVP_WaitForAttack(),
                new TutorialStep_PVP_WaitForMissionFinish(),
                new TutorialStep_PVP_Finish(),

                // Cheats
                new TutorialStep_Cheat_All(),

                new TutorialStep_Complete(),

                // Finish it!
                new TutorialStep_Completed()
            };

        public TutorialStepsList()
        {
        }

        public void CacheLocalization(ITutorialLocalizer localizer)
        {
            foreach (TutorialStep step in _steps)
            {
                step.Localize(localizer);
            }
        }

        /// <summary>
        /// Restarts from the top and leaves the enumerator on the match, so the following Next
        /// continues after it. If nothing matches, the enumerator ends past the last item and Next
        /// then returns null.
        /// </summary>
        public TutorialStep Seek(TutorialData.Step stepType)
        {
            _enumerator = _steps.GetEnumerator();
            while (_enumerator.MoveNext())
            {
                if (_enumerator.Current.Type == stepType)
                {
                    return _enumerator.Current;
                }
            }

            Assertion.Fail("Cannot find tutorial step of type \"{0}\"", stepType);
            return null;
        }

        /// <summary>
        /// Steps marked ITutorialStepSeekOnly are passed over, so they are reachable only through
        /// Seek. At the end of the list the result is null, and further calls stay null.
        /// </summary>
        public TutorialStep Next()
        {
            bool hasNext = false;
            do
            {
                hasNext = _enumerator.MoveNext();
            } while (hasNext && (_enumerator.Current is ITutorialStepSeekOnly));

            return hasNext ? _enumerator.Current : null;
        }

        /// <summary>
        /// For a current step followed by two Interim steps and then X, this returns X; seek-only
        /// steps are also skipped, since Next does that.
        /// </summary>
        public TutorialStep NextChapter()
        {
            TutorialStep step = null;
            do
            {
                step = Next();
            } while (step != null && step.Type == TutorialData.Step.Interim);

            return step;
        }
    }
}
