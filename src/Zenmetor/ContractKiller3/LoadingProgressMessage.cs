namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Send message about current loading progress step.
    /// </summary>
    public class LoadingProgressMessage : Message
    {
        /// <summary>
        /// Interface to subscribe for event.
        /// </summary>
        public interface ISubscriber : Message.ISubscriber
        {
            void OnLoadingProgress(ProgressData data);
        }

        /// <summary>
        /// Passes the same ProgressData object to every subscriber; each must implement the nested
        /// ISubscriber.
        /// </summary>
        public void Send(ProgressData data)
        {
            SendAll((m) =>
                    {
                        (m as ISubscriber).OnLoadingProgress(data);
                    });
        }
    }
}
