/*
 * Declares SessionWriter as a service with no members of its own.
 */
namespace Assets.Scripts.Services.Network
{
	public class SessionWriter : global::Services.Service
	{
	}
}
