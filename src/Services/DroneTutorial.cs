/*
 * Runs the drone tutorial as a per-frame service. After StartUp it polls a
 * DroneTutorialStartCondition on each Update. Once that reports success, it discards the condition
 * and builds a DroneTutorialSteps sequence, then updates that sequence every frame until it
 * reports Completed, at which point the play state records the drone tutorial as done. The
 * tutorial HUD reference is kept current through HUD started and destroyed messages and is exposed
 * to the steps through the hud property. The condition is created only in StartUp and discarded on
 * success, so the tutorial starts at most once per StartUp.
 */
using Zenmetor.ContractKiller3;
using System;
using UnityEngine;

namespace Services
{
    public class DroneTutorial : Service, Zenmetor.ContractKiller3.Message.ISubscriber, Zenmetor.ContractKiller3.TutorialHUDDestroyedMessage.ISubscriber, Zenmetor.ContractKiller3.TutorialHUDStartedMessage.ISubscriber, Zenmetor.ContractKiller3.ITutorialHUDProvider
    {
        private TutorialHUD _thud;
        private DroneTutorialStartCondition _startCondition;
        private DroneTutorialSteps _steps;

        /// <summary>
        /// True from the moment Start creates the step sequence until the steps complete or the
        /// service shuts down.
        /// </summary>
        public bool Executing
        {
            get
            {
                return _steps != null;
            }
        }

        public override void StartUp()
        {
            base.StartUp();
            Subscribe();
            _startCondition = new DroneTutorialStartCondition();
            _startCondition.Init();
            LoggerSingleton<Logger>.Info("Service started", new object[0]);
        }

        public override void ShutDown()
        {
            // Each Destroy helper checks for null, so ShutDown works whether the tutorial is still
            // waiting, running or already finished; the direct OnTutorialHUDDestroyed call drops
            // the cached HUD.
            Unsubscribe();
            DestroyStartCondition();
            DestroySteps();
            OnTutorialHUDDestroyed();
            base.ShutDown();
            LoggerSingleton<Logger>.Info("Service stopped", new object[0]);
        }

        public override void Update()
        {
            base.Update();
            // The start check runs before the step update, so on the frame the condition succeeds
            // the new steps already get their first Update.
            CheckStartCondition();
            UpdateSteps();
        }

        private void CheckStartCondition()
        {
            if (_startCondition != null)
            {
                _startCondition.Update();
                if (_startCondition.Succeed)
                {
                    // The condition is destroyed before Start so it cannot succeed again on a
                    // later frame.
                    DestroyStartCondition();
                    Start();
                }
            }
        }

        private void UpdateSteps()
        {
            if (_steps != null)
            {
                _steps.Update();
                if (_steps.Completed)
                {
                    // Steps are cleared before completion is reported, so Executing already reads
                    // false when CompleteDroneTutorial runs.
                    DestroySteps();
                    OnAllStepsCompleted();
                }
            }
        }

        public TutorialHUD hud
        {
            get
            {
                return _thud;
            }
        }

        private void Start()
        {
            LoggerSingleton<Logger>.Info("Start", new object[0]);
            // If no HUD-started message has arrived, the HUD is looked up in the scene; it stays
            // null if none exists.
            if (_thud == null)
            {
                _thud = UnityEngine.Object.FindObjectOfType<TutorialHUD>();
            }
            // This service is handed to the steps; it implements ITutorialHUDProvider, whose hud
            // property returns the cached HUD.
            _steps = new DroneTutorialSteps(this);
            _steps.Start();
        }

        private void OnAllStepsCompleted()
        {
            LoggerSingleton<Logger>.Info("All steps completed", new object[0]);
            Env.play.CompleteDroneTutorial();
        }

        private void DestroyStartCondition()
        {
            if (_startCondition != null)
            {
                _startCondition.Destroy();
                _startCondition = null;
            }
        }

        private void DestroySteps()
        {
            if (_steps != null)
            {
                _steps.Destroy();
                _steps = null;
            }
        }

        private void Subscribe()
        {
            GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
            GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);
        }

        private void Unsubscribe()
        {
            GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
            GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);
        }

        public void OnTutorialHUDStarted(TutorialHUD thud)
        {
            _thud = thud;
        }

        public void OnTutorialHUDDestroyed()
        {
            _thud = null;
        }

        /// <summary>
        /// Logger tagged with the Tutorial.DroneTutorial name, used for the service's Info
        /// messages.
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger() : base()
            {
                SetLoggerName("Tutorial.DroneTutorial");
            }
        }
    }
}
