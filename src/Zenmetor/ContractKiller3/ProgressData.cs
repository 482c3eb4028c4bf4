/*
 * Progress payloads for LoadingProgressMessage: a step index plus fractional progress within that
 * step, with subclasses adding a text message or a pack id. Receivers tell payloads apart by
 * runtime type, as SimpleLoadingScreen does for its indicators.
 */
namespace Zenmetor.ContractKiller3
{
    public class ProgressData
    {
        /// <summary>
        /// Names two step numbers only; ShowBootLoading sends step 0 as a plain integer.
        /// </summary>
        public enum STANDART_BOOT_SEQUENCE
        {
            COLLECTING_ASSETS = 5,
            LOADING_ASSETS = 6
        }

        public int Step { get; private set; }
        public float StepProgress { get; private set; }

        public ProgressData(int step, float stepProgress)
        {
            Step = step;
            StepProgress = stepProgress;
        }
    }

    public class ProgressData_Message : ProgressData
    {
        private readonly string _message;

        public string Message
        {
            get { return _message; }
        }

        /// <summary>
        /// Starts the step at progress 0.
        /// </summary>
        public ProgressData_Message(int step, string message)
            : this(step, 0.0f, message)
        {
        }

        public ProgressData_Message(int step, float stepProgress, string message)
            : base(step, stepProgress)
        {
            _message = message;
        }
    }

    public class ProgressData_Pack : ProgressData
    {
        private readonly string _packId;

        public string PackId
        {
            get { return _packId; }
        }

        public ProgressData_Pack(int step, float stepProgress, string packId)
            : base(step, stepProgress)
        {
            _packId = packId;
        }
    }
}
