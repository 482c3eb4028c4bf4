// Stand-in for the device integrity (jailbreak/root) check: this machine is not jailbroken.

public static class Integrity
{
	public static bool IsJailbroken()
	{
		return false;
	}
}
