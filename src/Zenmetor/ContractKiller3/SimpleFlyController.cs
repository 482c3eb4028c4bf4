/*
 * Free-fly debug camera. On start it removes every other Camera component and every object holding
 * a GameplayTestController, and it can static-batch the Room. Each frame it reads WASD into a
 * movement direction and a right-mouse drag into a rotation delta. It then moves along the
 * camera's own forward and right axes and turns the camera around world up and its horizontal
 * axis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class SimpleFlyController : MonoBehaviour
    {
        public float MoveSpeed = 10;
        public float RotationSpeed = 10;
        /// <summary>
        /// When true, Start combines the Room's meshes for static batching; this needs a Room in
        /// the scene.
        /// </summary>
        public bool UseStaticBatching = true;

        //WASD
        Dictionary<KeyCode, Vector2> Movements = new Dictionary<KeyCode, Vector2>()
        {
            { KeyCode.W, new Vector2(0, 1) },
            { KeyCode.A, new Vector2(-1, 0) },
            { KeyCode.S, new Vector2(0, -1) },
            { KeyCode.D, new Vector2(1, 0) }
        };

        /// <summary>
        /// Both deltas are rebuilt from input every frame and are never carried over.
        /// </summary>
        Vector2 _movementDelta = Vector2.zero;
        Vector3 _orientationDelta = Vector2.zero;
        /// <summary>
        /// Mouse position from the previous drag frame, used to turn mouse movement into a
        /// per-frame delta.
        /// </summary>
        Vector3 _lastFrameMousePos;

        void Start()
        {
            DestroyAllCamerasExceptSelf();
            DestroyAllGamePlayObjects();

            if (UseStaticBatching)
                StaticBatchRoom();
        }

        void Update()
        {
            UpdateMovementFromInput();
            UpdateRotationFromInput();
            ApplyMovement();
            ApplyRotation();
        }

        private static IEnumerable<T> ObjectsOfType<T>() where T : Component
        {
            foreach (UnityEngine.Object obj in FindObjectsOfType(typeof(T)))
                yield return (T)obj;
        }

        private void DestroyAllCamerasExceptSelf()
        {
			foreach (Camera camera in ObjectsOfType<Camera>())
			{
				// this.camera is the Camera on this object; only the other Camera components are
				// destroyed, not their objects.
				if (camera != this.camera)
					Destroy(camera);
			}
        }

        private void DestroyAllGamePlayObjects()
        {
			foreach (GameplayTestController controller in ObjectsOfType<GameplayTestController>())
				Destroy(controller.gameObject);
        }

        private void StaticBatchRoom()
        {
            Room room = FindObjectOfType(typeof(Room)) as Room;
            StaticBatchingUtility.Combine(room.gameObject);
        }

        private void UpdateMovementFromInput()
        {
            _movementDelta = Vector2.zero;
            foreach (KeyValuePair<KeyCode, Vector2> movement in Movements)
            {
                // Keys add up: W plus D gives (1, 1), which is √2 times as fast, and W plus S
                // cancel out.
                if (Input.GetKey(movement.Key))
                    _movementDelta += movement.Value;
            }
        }

        private void UpdateRotationFromInput()
        {
            _orientationDelta = Vector2.zero;
            // Pressing the button resets the reference point, so the first drag frame has no jump.
            if (Input.GetMouseButtonDown(1))
            {
                _lastFrameMousePos = Input.mousePosition;
            }
            if (Input.GetMouseButton(1))
            {
                Vector3 currentPos = Input.mousePosition;
                // Screen-pixel movement since the last frame; x turns left and right, y turns up
                // and down.
                _orientationDelta = currentPos - _lastFrameMousePos;
                _lastFrameMousePos = currentPos;
            }
        }

        private void ApplyMovement()
        {
            // MoveSpeed is in units per second, scaled here by the frame time.
            float deltaTime = Time.deltaTime * MoveSpeed;
            transform.position += deltaTime * _movementDelta.y * transform.forward;
            transform.position += deltaTime * _movementDelta.x * transform.right;
        }

        private void ApplyRotation()
        {
            // Horizontal axis at right angles to both forward and up, used for pitch.
            Vector3 cross = Vector3.Cross(transform.forward, Vector3.up);
            // AngleAxis takes degrees, so Deg2Rad shrinks the turn: a 10-pixel drag at speed 10
            // gives about 1.75 degrees.
            float angleUpDown = _orientationDelta.y * Mathf.Deg2Rad * RotationSpeed;
            float angleLeftRight = _orientationDelta.x * Mathf.Deg2Rad * RotationSpeed;
            transform.forward = Quaternion.AngleAxis(angleLeftRight, Vector3.up) * Quaternion.AngleAxis(angleUpDown, cross) * transform.forward;
        }
    }
}
