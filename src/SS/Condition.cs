/*
 * Base for checks that report through Succeeded whether they currently hold.
 */
namespace SS
{
    public abstract class Condition : Element
    {
        public abstract bool Succeeded();
    }
}
