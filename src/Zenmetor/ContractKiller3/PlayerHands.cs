/*
 * Spawns the hands model under this object and exposes its camera and weapon mount points, found
 * by dummy name. On every late update, the hands' rotation springs toward facing opposite the
 * camera mount's forward, so the hands trail the camera's turns.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerHands : MonoBehaviour {
        public Transform CameraMountTransform { get; private set; }
        public Transform WeaponMountTransform { get; private set; }
        public Animation Animation { get; private set; }

        public GameObject PlayerHandsModel;

        public string CameraMountDummyName;
        public string WeaponMountDummyName;

        private GameObject _handsGO;

        public float LatencyCoeff = 5f;
        private Quaternion _prevRot;
        private Vector3 _prevTarget;

        void Awake() {
            var handsGO =  (GameObject)(GameObject.Instantiate(PlayerHandsModel, Vector3.zero, Quaternion.identity));
            handsGO.transform.parent = transform;
            _handsGO = handsGO;

            CameraMountTransform = Utils.FindChildTransform(handsGO.transform, CameraMountDummyName);
            // Reparented to this object so that the lagging rotation applied to the hands model
            // does not carry the camera mount along.
            CameraMountTransform.parent = transform;

            WeaponMountTransform = Utils.FindChildTransform(handsGO.transform, WeaponMountDummyName);

            Animation = handsGO.animation;
        }

        void Start() {
            GetComponent<CharacterLightDataCollector>().SetAffectedUnit(GameplayController.PlayerController.Protagonist);
            _prevRot = _handsGO.transform.rotation;
        }

        private void LateUpdate() {
            // A LatencyCoeff of zero turns the lag off and leaves the hands' rotation untouched.
            if (LatencyCoeff > float.Epsilon) {
                Quaternion target = Quaternion.LookRotation(-CameraMountTransform.forward);
                // Raising frame time to the power 0.7 enlarges small steps, for example 0.016 s
                // becomes about 0.055.
                float dt = Mathf.Pow(Time.smoothDeltaTime, 0.7f);
                _prevRot = NGUIMath.SpringLerp(_prevRot, target, LatencyCoeff, dt);
                _handsGO.transform.rotation = _prevRot;
            }
        }
    }
}
