namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Simple message to notify about loading player.
    /// </summary>
    public class PlayerLoadedMessage : Message
    {
        /// <summary>
        /// Interface to subscribe for event.
        /// </summary>
        public interface ISubscriber : Message.ISubscriber
        {
            void OnPlayerLoaded();
        }

        /// <summary>
        /// Notifies every current subscriber; each is expected to implement the nested ISubscriber,
        /// since it is called through an as-cast.
        /// </summary>
        public void Send()
        {
            SendAll((m) =>
                    {
                        (m as ISubscriber).OnPlayerLoaded();
                    });
        }
    }
}
