/*
 * Renders a custom shadow map for a directional light through a hidden orthographic
 * replacement-shader camera, and exposes the map, its view-projection matrix, colour, strength,
 * depth bias and light direction as global shader properties. OnEnable builds the camera. Start
 * picks the map size from the quality setting, or destroys the object when shadows are off or
 * blobs are used. UpdateSerializedProperties pushes settings and creates the map. Each frame
 * Update clears the map and LateUpdate repositions the camera through ShadowProjectionGenerator.
 * Whenever the map is destroyed, a shared white 1x1 texture is bound in its place.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class ShadowLight : MonoBehaviour
{
    private const string shadowDepthBiasName = "_GlobalShadowDepthBias";
    private const string shadowColorAndStrengthName = "_GlobalShadowColorAndStrength";
    private const string shadowMapName = "_GlobalShadowMap";
    private const string shadowMatrixName = "_GlobalShadowMatrix";
    private const string shadowLightDirectionName = "_GlobalShadowLightDirection";
    /// <summary>
    /// Static, so one texture serves every instance; it is created lazily by
    /// SetDummyShadowMapTexture and destroyed when any instance is destroyed.
    /// </summary>
    private static UnityEngine.Texture2D WHITE_TEXTURE = null;
    public UnityEngine.Shader shadowMapShader;
    public string shadowReplacementTag = "ShadowMap";
    [SerializeField]
    private UnityEngine.Color m_ShadowColor = UnityEngine.Color.black;
    private Transform m_ShadowCameraTransform;
    private Camera m_ShadowCamera;
    /// <summary>
    /// Edge length in pixels of the square map. It stays 512 during OnEnable and is replaced in
    /// Start by the quality setting.
    /// </summary>
    private int m_ShadowMapSize = 512;
    [SerializeField]
    private float m_ShadowStrength = 1;
    [SerializeField]
    private float m_ShadowDepthBias = 0.01f;
    [SerializeField]
    private UnityEngine.LayerMask m_CullingMask = -1;
    [SerializeField]
    private float m_ShadowCameraDepth = -10;
    public RenderTexture ShadowMap
    {
        get;
        private set;
    }
    private static readonly UnityEngine.Color CLEAR_COLOR = new UnityEngine.Color(1,1,1,1);
    /// <summary>
    /// m_HasStarted gates Update and LateUpdate. m_PausedWhileStarted remembers that a pause
    /// interrupted a started light, so the resume still rebuilds the map even though m_HasStarted
    /// was cleared.
    /// </summary>
    private bool m_HasStarted = false;
    private bool m_PausedWhileStarted = false;
    private ShadowProjectionGenerator _projectionGenerator;

    public UnityEngine.Color shadowColor
    {
        get
        {
            return m_ShadowColor;
        }

        set
        {
            // Globals are pushed only on an actual change, so assigning the same colour repeatedly
            // costs nothing.
            if (m_ShadowColor != value)
            {
                m_ShadowColor = value;
                UpdateShadowColor();
            }
        }
    }

    public float shadowStrength
    {
        get
        {
            return m_ShadowStrength;
        }

        set
        {
            if(m_ShadowStrength != value)
            {
                m_ShadowStrength = value;
                UpdateShadowColor();
            }
        }
    }

    public UnityEngine.LayerMask cullingMask
    {
        get
        {
            return m_CullingMask;
        }

        set
        {
            if(m_CullingMask != value)
            {
                m_CullingMask = value;
                // The camera exists only between OnEnable and OnDisable; a mask set without it is
                // applied later by UpdateSerializedProperties.
                if(null != m_ShadowCamera)
                {
                    m_ShadowCamera.cullingMask = m_CullingMask;
                }
            }
        }
    }

    void Awake()
    {
        m_HasStarted = false;
        _projectionGenerator = gameObject.GetComponent<ShadowProjectionGenerator>();
    }

    void Start()
    {
        // Outside a running environment the quality counts as None, so the component destroys its
        // own object.
        GraphicsQuality.ShadowQuality q = Env.flags.Has(EnvFlags.EnvRunning) ? Env.qualitySettings.Quality.currentQuality.shadowType : GraphicsQuality.ShadowQuality.None;

        // Blobs are used instead
        if (q == GraphicsQuality.ShadowQuality.None || q == GraphicsQuality.ShadowQuality.Blobs)
        {
            Destroy(gameObject);
            return;
        }

        if(q != GraphicsQuality.ShadowQuality.Blobs)
        {
            // Quality values not listed keep the current size, 512 by default.
            switch (q)
            {
                case GraphicsQuality.ShadowQuality.Size512:
                    m_ShadowMapSize = 512;   
                    break;
                case GraphicsQuality.ShadowQuality.Size1024:
                    m_ShadowMapSize = 1024;
                    break;
                case GraphicsQuality.ShadowQuality.Size2048:
                    m_ShadowMapSize = 2048;
                    break;
            }
        }

        // Set before UpdateSerializedProperties so that the LateUpdate call inside it publishes
        // the matrix; during OnEnable the flag was still false and that call returned at once.
        m_HasStarted = true;

        if (null == shadowMapShader)
        {   
            shadowMapShader = Shader.Find("AGT/Shadow/ShadowMap");
        }

        // OnEnable already built a 512 map. With Size1024, for example, CreateShadowMap sees width
        // 512 against 1024, destroys the old map and creates a 1024 one.
        UpdateSerializedProperties();
    }

    private void OnDestroy()
    {
        if(null != WHITE_TEXTURE)
        {
            UnityEngine.Object.DestroyImmediate(WHITE_TEXTURE);
            WHITE_TEXTURE = null;
        }
    }
    
    void OnApplicationPause(bool pause)
    {
        if((m_HasStarted || m_PausedWhileStarted) && enabled)
        {
            // On pause, started state moves into m_PausedWhileStarted, which keeps this branch
            // reachable on resume.
            if(pause) 
            {	
                Debug.Log("DEV: ShadowLight.OnApplicationPause() m_HasStarted = false");
                m_HasStarted = false;
                m_PausedWhileStarted = true;
            }
            
            // This runs on both pause and resume, so resuming always rebuilds the map from
            // scratch.
            if (null != ShadowMap)
            {   
                DestroyShadowMap();
            }
            if (! pause)
            {   
                CreateShadowMap();
                m_HasStarted = true;
                m_PausedWhileStarted = false;
            }
        }
    }
    
	void SetDummyShadowMapTexture()
	{
		if(null == WHITE_TEXTURE)
        {
			WHITE_TEXTURE = new UnityEngine.Texture2D(1,1,UnityEngine.TextureFormat.ARGB32, false);
			WHITE_TEXTURE.name = GetType() + " WHITE_TEXTURE";
			WHITE_TEXTURE.hideFlags = UnityEngine.HideFlags.DontSave;
			WHITE_TEXTURE.SetPixel(0, 0, UnityEngine.Color.white);
			WHITE_TEXTURE.Apply(false);
		}
		
		Shader.SetGlobalTexture(shadowMapName, WHITE_TEXTURE);
	}

    void CreateShadowMap()
    {
        // An existing map is reused only if its width still equals the requested size.
        if (null != ShadowMap)
        {
            if (ShadowMap.width == m_ShadowMapSize)
            {   
                return;
            }
            else 
            {
                DestroyShadowMap();
            }
        }

	    string shadowmapName = name + "[" + GetInstanceID() + "] " + GetType() + " Shadowmap";
        ShadowMap = new RenderTexture(m_ShadowMapSize, m_ShadowMapSize, 16, UnityEngine.RenderTextureFormat.ARGB32);
	    ShadowMap.name = shadowmapName;
	    ShadowMap.hideFlags = HideFlags.DontSave;
	    ShadowMap.filterMode = UnityEngine.FilterMode.Bilinear;
	    ShadowMap.wrapMode = UnityEngine.TextureWrapMode.Clamp;
	    ShadowMap.useMipMap = false; 

        // If ARGB32 cannot be created, the code retries with the default format. If that also
        // fails, the component disables itself and the camera keeps no target.
        if (! ShadowMap.Create())
        {
            ShadowMap = new RenderTexture(m_ShadowMapSize, m_ShadowMapSize, 16);
            ShadowMap.name = shadowmapName;
            ShadowMap.hideFlags = HideFlags.DontSave;
            ShadowMap.filterMode = UnityEngine.FilterMode.Bilinear;
            ShadowMap.wrapMode = UnityEngine.TextureWrapMode.Clamp;
            ShadowMap.useMipMap = false;

            if (! ShadowMap.Create())
            {
                enabled = false;
                Debug.LogError(GetType() + "[" + name + "]" + ": Failed to create shadowmap.");
                return;
            }
        }

        // Relies on the camera created in OnEnable.
        m_ShadowCamera.targetTexture = ShadowMap;
        
        Shader.SetGlobalTexture(shadowMapName, ShadowMap); 

        // Example: size 1024 gives an inverse pixel size of about 0.000977.
        Shader.SetGlobalFloat("_GlobalShadowMapInvPixelSize", 1.0f/ m_ShadowMapSize);
        
        // we're leaving the one pixel edge frame around the shadowmap not being rendered to
        // we fill it with white to make PVR not trigger an exception on this frame
        m_ShadowCamera.pixelRect = new UnityEngine.Rect(1,1, m_ShadowMapSize-2, m_ShadowMapSize-2);
    }

    void DestroyShadowMap()
    {
        // The map is unbound as the active render target before it is destroyed.
        if(UnityEngine.RenderTexture.active == ShadowMap)
		{
			UnityEngine.RenderTexture.active = null;
        }

        if(m_ShadowCamera != null)
        {
            m_ShadowCamera.targetTexture = null;
        }
        
        DestroyImmediate(ShadowMap);
        ShadowMap = null;

        // Rebinds the global map to the white 1x1 texture so shaders don't sample the destroyed
        // one.
        SetDummyShadowMapTexture();
    }

    void OnEnable()
    {
        // Non-directional lights disable the component and bind the white texture, so receivers
        // still have a valid map.
        if (GetComponent<Light>().type != UnityEngine.LightType.Directional)
        {
            enabled = false;
            SetDummyShadowMapTexture();
            Debug.LogError(GetType() + "[" + name + "]" + ": only directional lights are supported.");
        }
        else
        {
            GameObject cameraObject = new GameObject(name + "[" + GetInstanceID() + "] " + GetType() + " Camera", typeof(Camera));
            cameraObject.hideFlags = HideFlags.DontSave;
            m_ShadowCamera = cameraObject.camera;
            m_ShadowCamera.clearFlags = UnityEngine.CameraClearFlags.Nothing;
            m_ShadowCamera.orthographic = true;
            m_ShadowCamera.orthographicSize = 100;
            // A negative near plane lets the orthographic camera capture casters lying up to 100
            // units behind its own position.
            m_ShadowCamera.nearClipPlane = -100;
            _projectionGenerator.Init(m_ShadowCamera);

            UpdateSerializedProperties();
        }
    }

    void OnDisable()
    {
        if (null != m_ShadowCamera)
        {
            DestroyImmediate(m_ShadowCamera.gameObject);
            m_ShadowCamera = null;
        }
        if(null != ShadowMap)
        {
            DestroyShadowMap();
        }
    }

    void Update()
    {
        if(! m_HasStarted)
            return;
        try 
        {
            // The viewport covers the full map, including the one-pixel border outside the
            // camera's pixelRect, so the border is cleared white every frame.
            UnityEngine.RenderTexture.active = ShadowMap; 
	        UnityEngine.GL.Viewport( new UnityEngine.Rect( 0, 0, m_ShadowMapSize, m_ShadowMapSize));
            UnityEngine.GL.Clear(true, true, CLEAR_COLOR);
        }
        catch(Exception)
        {
            Debug.Log("DEV: Caught exception in ShadowLight.Update()!!!");
        }
    }

    // Can't be done in update, because the shadow camera position
    // has to be synchronized to the slide camera position.
    void LateUpdate()
    {
        if(! m_HasStarted)
            return;
        _projectionGenerator.UpdateCamera();
        // The camera is moved first, then its combined projection and view matrix is published so
        // shaders can map world positions into shadow-map space.
        Shader.SetGlobalMatrix(shadowMatrixName, m_ShadowCamera.projectionMatrix * m_ShadowCamera.worldToCameraMatrix);
    }

    void UpdateShadowColor()
    {
        UnityEngine.Color c;
        // Example: colour (0.5,0.5,0.5) at strength 0.4 gives rgb 0.2 and alpha 0.6; at strength
        // 1, alpha is 0.
        c.r = m_ShadowColor.r * m_ShadowStrength;
        c.g = m_ShadowColor.g * m_ShadowStrength;
        c.b = m_ShadowColor.b * m_ShadowStrength;
        c.a = 1 - m_ShadowStrength;
        Shader.SetGlobalColor(shadowColorAndStrengthName, c);
        Shader.SetGlobalVector(shadowLightDirectionName, GetComponent<Light>().transform.forward);
    }

    public void UpdateSerializedProperties()
    {
        Shader.SetGlobalFloat(shadowDepthBiasName, m_ShadowDepthBias);
        UpdateShadowColor();
        
        if (null != m_ShadowCamera)
        {
            m_ShadowCamera.SetReplacementShader(shadowMapShader, shadowReplacementTag);
            m_ShadowCamera.cullingMask = m_CullingMask;
            m_ShadowCamera.depth = m_ShadowCameraDepth;
            m_ShadowCamera.useOcclusionCulling = false;
            m_ShadowCamera.clearFlags = CameraClearFlags.Nothing;
            CreateShadowMap();
            // The map is rebound even when CreateShadowMap kept the existing one.
            Shader.SetGlobalTexture(shadowMapName, ShadowMap);
            LateUpdate();
        }
    } 
}
