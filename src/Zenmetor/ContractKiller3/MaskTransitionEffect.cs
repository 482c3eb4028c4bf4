/*
 * Provides a screen transition. A lazily created overlay captures the current UI camera image into
 * a render texture, then animates a shader mask over that image and hides itself. CaptureScreen
 * must come before PlayTransition, because the overlay texture is cleared and released when each
 * transition finishes. Both static entry points use the same instance, loaded from a prefab on
 * first use and parented under the first UIRoot.
 */
using Zenmetor.Localization;

using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3 {
public class MaskTransitionEffect : MonoBehaviour {

    private const string RESOURCE_PATH = "GUI/Common/Prefabs/MaskTransitionEffect";
    private const float GRID_SCALE = 0.5f;
    public UITexture overlayTexture;
    public UIAnimationShaderMaskTransition overlayTextureAnimation;

    RenderTexture _texture;

    private static MaskTransitionEffect _instance = null;
    /// <summary>
    /// Created on first access and reused afterwards. Once the object is destroyed, Unity's null
    /// check makes the getter load a new one.
    /// </summary>
    private static MaskTransitionEffect instance {
        get {
            if (_instance == null) {
                _instance = Utils.LoadAndInstantiate(RESOURCE_PATH).GetComponent<MaskTransitionEffect>();
                _instance.transform.parent = UIRoot.list[0].transform;
                _instance.transform.localScale = Vector3.one;
                Assertion.Check(_instance != null, "Cannot create MaskTransitionEffect instance from {0}", RESOURCE_PATH);
            }
            return _instance;
        }
    }

    public static void CaptureScreen() {
        instance.CaptureScreenImpl();
    }

    public static void PlayTransition() {
        instance.PlayTransitionImpl();
    }

    void Awake() {
        Assertion.Check(overlayTexture != null);
        Assertion.Check(overlayTextureAnimation != null);

        // Sized to the screen at Awake; a later resolution change does not resize it.
        _texture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
    }
    
    void OnDestroy() {
        _texture.Release();
        _texture = null;
    }

    void CaptureScreenImpl() {
        Camera renderCamera = UICamera.list[0].cachedCamera;

        // render to texture
        renderCamera.targetTexture = _texture;
        renderCamera.Render();
        // Clearing targetTexture returns the camera to rendering on screen after the one-off
        // capture.
        renderCamera.targetTexture = null;

        // apply to the sprite
        overlayTexture.mainTexture = _texture;
    }

    void PlayTransitionImpl() {
        gameObject.SetActive(true);

        // With GRID_SCALE 0.5 each axis is doubled: if GetScreenAspect returns 1.5, the projection
        // is (3, 2).
        overlayTextureAnimation.textureProjection = new Vector2(
            Utils.GetScreenAspect() / GRID_SCALE,
            1f / GRID_SCALE
        );

        overlayTextureAnimation.skipFramesAfterStart = 4; // escape flickering
        overlayTextureAnimation.onFinish = () => {
            overlayTexture.mainTexture = null;
            _texture.Release();
            gameObject.SetActive(false);
            overlayTextureAnimation.onFinish = null;
        };
        overlayTextureAnimation.Play();
    }
}

}
