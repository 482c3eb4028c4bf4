/*
 * Declares a source of a rotation, returned as a Unity quaternion.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public interface IRotationProvider
    {
        Quaternion GetRotation();
    }
}
