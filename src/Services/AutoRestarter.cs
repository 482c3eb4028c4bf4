/*
 * Service that watches connectivity once the play state is loaded and the game has started. While
 * offline outside gameplay it counts down a configured delay and then dispatches a restart-type
 * network error dialog. After a telbeto reconnect or an app resume it restarts when the time since
 * the last server contact exceeds a menu or gameplay threshold from reference data. Both pieces of
 * state reset whenever the game is not running.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class AutoRestarter : Service
    {
        private float _deltaToRestartInMenu;
        private float _deltaToRestartInGameplay;
        private float _deltaToCheckNetwork;
        /// <summary>
        /// Countdown in seconds; zero means no countdown is running.
        /// </summary>
        private float _noInternetTime;
        private bool _telbetoDisconnected;

        private ActionSequence _checkNetwork;

        public AutoRestarter()
        {}

        public override void StartUp()
        {
            base.StartUp();

            _deltaToRestartInMenu = RefUtils.GetFloat(Env.play.reference, "seconds_in_pause_to_restart_menu");
            _deltaToRestartInGameplay = RefUtils.GetFloat(Env.play.reference, "seconds_in_pause_to_restart_game");
            _deltaToCheckNetwork = RefUtils.GetFloat(Env.play.reference, "seconds_in_menu_to_restart_popup");
            _noInternetTime = 0;
            _telbetoDisconnected = false;

            Env.telbeto.OnTelbeToDisconnect += Handle_TelbetoDisconnect;
        }

        public override void ShutDown()
        {
            base.ShutDown();

            Env.telbeto.OnTelbeToDisconnect -= Handle_TelbetoDisconnect;
        }

        private void Handle_TelbetoDisconnect()
        {
            _telbetoDisconnected = true;
        }

        public override void Update()
        {
            // Clearing here stops offline time or a disconnect seen before the game started from
            // acting later.
            if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has(EnvFlags.GameStarted))
            {
                _noInternetTime = 0;
                _telbetoDisconnected = false;
                
                return;
            }

            if (_noInternetTime > 0)
            {
                _noInternetTime -= Env.realTime.Delta;
                // When the countdown expires the dialog is dispatched, and if the device is still
                // offline the branch below re-arms it in the same frame, so the dialog repeats
                // every interval: with a delay of 10, once per 10 real seconds.
                if (_noInternetTime <= 0)
                {
                    _noInternetTime = 0;
                    var errorDesc = new NetworkErrorDesc();
                    errorDesc.caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR");
                    errorDesc.message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
                    errorDesc.printoutUI = new OperationError().GetPrintoutForUI();
                    errorDesc.dialogType = ErrorDialogType.Restart;

                    Env.networkWatchdog.ErrorDispatch(errorDesc, Restart);
                }
            }
            // Any status other than Offline cancels the countdown; a new one starts only outside
            // gameplay and only if none is running.
            if (Zenmetor.Platform.Networking.connectionStatus !=
                Zenmetor.Platform.Networking.InternetConnectionStatus.Offline)
            {
                _noInternetTime = 0;
            }
            else if (_noInternetTime <= 0 && !Zenmetor.ContractKiller3.GameplayController.Present)
            {
                _noInternetTime = _deltaToCheckNetwork;
            }

            if (_telbetoDisconnected && Env.telbeto.IsConnectionEstablished())
            {
                // The flag is cleared first so each disconnect leads to at most one restart check.
                _telbetoDisconnected = false;
                TryRestartApp();
            }
        }

        public override void OnApplicationPause(bool pause)
        {
            if (pause == false)
            {
                // If app was restarted - don't need to process other events
                if (!TryRestartApp())
                {
                    Env.playhaven.GameLaunch();
                }
            }
        }

        private bool TryRestartApp()
        {
            // Example: with a menu threshold of 300 and 400 seconds since last contact, Restart
            // runs and true is returned.
            float timeToRestart = (Zenmetor.ContractKiller3.GameplayController.Present) ? _deltaToRestartInGameplay : _deltaToRestartInMenu;

            if (Env.flags.Has(EnvFlags.PlayStateLoaded)
                && Env.flags.Has(EnvFlags.GameStarted)
                && GetNotActiveTime() > timeToRestart)
            {
                
                Restart();
                return true;
            }

            return false;
        }

        private void Restart()
        {

        }

        private float GetNotActiveTime()
        {
            // Takes the later of the last heartbeat and the game state's last request time, then
            // counts the seconds from it to the approximate server UTC now.
            DateTime lastRequestTime = (Env.telbeto.lastHeartBeatTime.HasValue
                    && Env.telbeto.lastHeartBeatTime.Value > Env.play.rules.gameState.lastRequestTime)
                    ? Env.telbeto.lastHeartBeatTime.Value
                    : Env.play.rules.gameState.lastRequestTime;
            LoggerSingleton<AppLogger>.Warn("ApproximatelyServerTime = " + Env.serverTime.ApproximatelyUtcNow + " LastRequestTime = " + Env.play.rules.gameState.lastRequestTime + " LastHeartBeatTime = " + (Env.telbeto.lastHeartBeatTime.HasValue ? Env.telbeto.lastHeartBeatTime.Value.ToString() : "no value"));
            return (float)((Env.serverTime.ApproximatelyUtcNow - lastRequestTime).TotalSeconds);
        }
    }
}
