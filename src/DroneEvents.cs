using UnityEngine;
using Zenmetor.ContractKiller3.StateMachine;

public class DroneEvents
{
    // The drone is unlocked
    public class Alerted : BaseEvent<Alerted>
    {
        
    }

    // The drone is destroyed
    public class Killed : BaseEvent<Killed>
    {

    }

    /// <summary>
    /// Triggered by Drone when a final sequence starts.
    /// </summary>
    public class FinalSequenceState : BaseEvent<FinalSequenceState>
    {

    }
}
