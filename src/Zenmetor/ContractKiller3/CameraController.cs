/*
 * An empty MonoBehaviour that adds no fields or behaviour of its own.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CameraController : MonoBehaviour
    {
    }
}
