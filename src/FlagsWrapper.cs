/// <summary>
/// Keeps bit flags of an int-backed enum T in one int, converting through object, so T must unbox
/// as int. Has is true only when every bit of the mask is set: with flags 0b0110, Has(0b0010) is
/// true but Has(0b0011) is false. Set ORs bits in, Reset clears them and Toggle flips them.
/// </summary>
public class FlagsWrapper<T> where T : struct
{
    private int iFlags;

    public FlagsWrapper(T flags)
    {
        this.iFlags = (int)((object)flags);
    }

    public FlagsWrapper(int flags)
    {
        this.iFlags = flags;
    }

    public FlagsWrapper()
    {
    }

    public bool Has(T mask)
    {
        int num = (int)((object)mask);
        return (this.iFlags & num) == num;
    }

    public void Set(T mask)
    {
        this.iFlags |= (int)((object)mask);
    }

    public void Set(T mask, bool value)
    {
        if (value)
        {
            this.Set(mask);
        }
        else
        {
            this.Reset(mask);
        }
    }

    public void Reset(T mask)
    {
        int num = (int)((object)mask);
        this.iFlags &= ~num;
    }

    public void Toggle(T mask)
    {
        int num = (int)((object)mask);
        this.iFlags ^= num;
    }

    public T Get()
    {
        return (T)((object)this.iFlags);
    }
}
