namespace SS
{
    /// <summary>
    /// Represents atomic event in the level scene
    /// </summary>
    public abstract class Action : Element
    {
        /// <summary>
        /// Executes the event; composite actions such as Action_List and Action_Delayed forward
        /// this call to child actions.
        /// </summary>
        public abstract void Perform();
    }
}
