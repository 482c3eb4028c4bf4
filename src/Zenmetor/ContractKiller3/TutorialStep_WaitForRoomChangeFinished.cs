/*
 * Shows the forward cover-change control and completes on the first MessagePlayerChangedRoom after
 * OnStart, whichever room is entered; the subscription ends in OnFinish.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_WaitForRoomChangeFinished : TutorialStep,
                                                          MessagePlayerChangedRoom.ISubscriber
    {
        bool _roomChanged;

        protected override void OnStart()
        {
            Show(TutorialElements.ItemType.ChangeCoverForward);

            _roomChanged = false;
            GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _roomChanged;
        }

        /// <summary>
        /// The new room is ignored; any room change counts.
        /// </summary>
        public void OnPlayerChangedRoom(Room newRoom)
        {
            _roomChanged = true;
        }
    }
}
