/*
 * Runs the drone tutorial as a fixed chain of six steps. Start hands the first step its HUD
 * provider and calls Prepare and then Start. Each Update ticks the current step and, once it
 * reports Completed, finishes it and starts the next. When the last step finishes, the current
 * step becomes null and Completed turns true. Destroy finishes any running step and drops all
 * references.
 */
using System.Collections.Generic;


namespace Zenmetor.ContractKiller3
{
    public class DroneTutorialSteps
    {
        ITutorialHUDProvider _hudProvider;
        TutorialStep _currentStep;
        List<TutorialStep> _steps = new List<TutorialStep>()
        {
            new DroneTutorialStep_LandingScreen(),
            new DroneTutorialStep_WaitForBaseCategoryScreen(),
            new DroneTutorialStep_WaitForDronesScreen(),
            new DroneTutorialStep_WaitForDroneCraft(),
            new DroneTutorialStep_WaitForDroneEquip(),
            new DroneTutorialStep_Final(),
        };

        public bool Completed { get; private set; }

        public DroneTutorialSteps(ITutorialHUDProvider hudProvider)
        {
            _hudProvider = hudProvider;
        }

        public void Start()
        {
            StartStep(_steps[0]);
        }

        public void Update()
        {
            UpdateStep();
        }

        public void Destroy()
        {
            // Finishes the active step so its OnFinish cleanup still runs; Start cannot be used
            // afterwards because the list is nulled.
            if (_currentStep != null) {
                _currentStep.Finish();
                _currentStep = null;
            }

            _steps.Clear();
            _steps = null;
            _hudProvider = null;
        }

        /// <summary>
        /// The HUD provider must be set before Prepare and Start, since steps reach the HUD through
        /// it.
        /// </summary>
        private void StartStep(TutorialStep tutorialStep)
        {
            _currentStep = tutorialStep;

            Services.DroneTutorial.Logger.Info("{0} starting", _currentStep);

            _currentStep.SetHUDProvider(_hudProvider);

            _currentStep.Prepare();
            _currentStep.Start();
        }

        private void UpdateStep()
        {
            if (_currentStep != null) {
                _currentStep.Update();

                if (_currentStep.Completed()) {
                    _currentStep.Finish();

                    Services.DroneTutorial.Logger.Info("{0} completed", _currentStep);

                    AdvanceToNextStep();
                }
            }
        }

        private void AdvanceToNextStep()
        {
            _currentStep = NextOf(_steps, _currentStep);

            if (_currentStep != null) {
                StartStep(_currentStep);
            } else {
                Completed = true;
            }
        }

        /// <summary>
        /// Returns the element after item, or default when item is missing or last; with six steps,
        /// index 5 gives null, which ends the sequence.
        /// </summary>
        private static T NextOf<T>(IList<T> list, T item) {
            T next = default(T);
            int i = list.IndexOf(item);

            if (i >= 0 && i < list.Count - 1) {
                next = list[i + 1];
            }

            return next;
        }
    }
}
