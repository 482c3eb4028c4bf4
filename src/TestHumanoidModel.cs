/*
 * A scene harness for a single HumanoidModelMB. The GUI lets you pick a weapon grip, a time scale
 * and a pose tab, and its buttons ask the humanoid's HumanoidModel to change mode in place,
 * relocate, or switch to motion shooting. The mode object that each completion callback returns is
 * stored in _currentModel, and OnGUI type-tests it to show the controls for that mode. Update
 * orbits the camera (this object) around the origin with WASD and lets a right-mouse drag place
 * and turn LocationMarker. The marker is the start point for Init and the destination for every
 * path that is built.
 */
using UnityEngine;

using Zenmetor.Actor;

using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;

public class TestHumanoidModel : MonoBehaviour
{
    /// <summary>
    /// Muzzle point. MakeShot spawns its projectile cubes from this transform's position and
    /// rotation.
    /// </summary>
    public Transform FireDummy;
    public Transform Target;
    /// <summary>
    /// Starting position and facing passed to Init, and the end point of every path that is
    /// computed. UpdateCoverPosition moves it.
    /// </summary>
    public Transform LocationMarker;

    /// <summary>
    /// Exactly one of the three weapon models is active at a time, the one matching _weaponGrip.
    /// This is set in Start and again whenever the grip toolbar changes.
    /// </summary>
    public GameObject RifleModel;
    public GameObject PistolModel;
    public GameObject MinigunModel;

    /// <summary>
    /// Shows the facing of LocationMarker as a two-point line on the ground, but only while the
    /// right mouse button is down.
    /// </summary>
    LineRenderer _lineRenderer;
    
    /// <summary>
    /// 0 = Idle, 1 = Covered, 2 = Shooting. The value chooses which pose selector is drawn and
    /// which request the Setup and Relocate buttons make.
    /// </summary>
    int _toolbarSelection = 0;

    /// <summary>
    /// Each tab keeps its own pose, so switching tabs does not lose the earlier choice.
    /// </summary>
    IdlePoses _idlePose = IdlePoses.None;
    CoveredPoses _coveredPose;

    ShootingPoses _shootingPose;

    WeaponGrip _weaponGrip = WeaponGrip.AssaultRifle;

    public void Update()
    {
        UpdateControls();
        UpdateCoverPosition();

        // Draws a 20-unit yellow ray along the muzzle's forward axis for one frame, so the aim can
        // be checked in the Scene view.
        Debug.DrawRay(FireDummy.position, FireDummy.forward * 20, Color.yellow);
    }



    public void Start()
    {
        // A LineRenderer must sit on this same GameObject; otherwise this line and every later use
        // of _lineRenderer fails.
        _lineRenderer = GetComponent<LineRenderer>();
        _lineRenderer.enabled = false;

        // Static flag; the "Enable LookAt" toggle in OnGUI shows its inverse.
        AnimatorTools.DISABLE = false;

        // Finds the first active HumanoidModelMB in the scene. OnGUI and Relocate repeat this
        // lookup on every call instead of caching it.
        var humanoid = FindObjectOfType(typeof(HumanoidModelMB)) as HumanoidModelMB;

        RifleModel.SetActive(_weaponGrip == WeaponGrip.AssaultRifle);
        PistolModel.SetActive(_weaponGrip == WeaponGrip.Pistol);
        MinigunModel.SetActive(_weaponGrip == WeaponGrip.Minigun);

        // Both delegates return their argument unchanged.
        _navigation = new Navigation(
            op => op,
            op => op
            );
        
        // The humanoid starts at the marker, facing along the marker's forward axis, with the grip
        // chosen in the field initializer.
        humanoid.HumanoidModel.Init(LocationMarker.position, LocationMarker.forward, _weaponGrip,
            _weaponGrip == WeaponGrip.AssaultRifle // HACK
            );
    }

    #region temp UI

    INavigation _navigation;
    /// <summary>
    /// The last mode object handed back by a transition callback. It is reset to null right after
    /// each request is issued, so only a callback firing after that point brings the mode controls
    /// back.
    /// </summary>
    object _currentModel;

    public void OnGUI()
    {
        var humanoid = FindObjectOfType(typeof(HumanoidModelMB)) as HumanoidModelMB;

        GUILayout.Label("Use WASD to move camera");
        GUILayout.Label("click and drag with right mouse button to relocate cover");

        AnimatorTools.DISABLE = !GUILayout.Toggle(!AnimatorTools.DISABLE, "Enable LookAt");

        // The toolbar index is cast straight to WeaponGrip. This only works if the enum values 0,
        // 1 and 2 are AssaultRifle, Pistol and Minigun, in the order of the labels.
        var weaponGrip = (WeaponGrip)GUILayout.Toolbar((int)_weaponGrip, new[]{"AssaultRifle", "Pistol", "Minigun"});
        if (weaponGrip != _weaponGrip)
        {
            _weaponGrip = weaponGrip;
            var currentHumanoid = humanoid.HumanoidModel;
            // Re-initialises at the humanoid's current position and direction, so changing grip
            // does not move it.
            currentHumanoid.Init(currentHumanoid.position, currentHumanoid.direction, _weaponGrip,
                _weaponGrip == WeaponGrip.AssaultRifle);
            RifleModel.SetActive(_weaponGrip == WeaponGrip.AssaultRifle);
            PistolModel.SetActive(_weaponGrip == WeaponGrip.Pistol);
            MinigunModel.SetActive(_weaponGrip == WeaponGrip.Minigun);
        }

        // The slider runs from 0.1 to 1.0 and is written to Time.timeScale on every OnGUI pass.
        // For example, 0.5 halves game time, which also halves Time.deltaTime for camera movement
        // and slows the Time.time values that MakeShot measures.
        float timeScale = GUILayout.HorizontalSlider(_timeScale, 0.1f, 1.0f, GUILayout.Width(400));
        _timeScale = Time.timeScale = timeScale;

        _toolbarSelection = GUILayout.Toolbar(_toolbarSelection, new[] { "Idle", "Covered", "Shooting" });

        if (GUILayout.Button("To Motion Shooting"))
        {
            // The path runs from the humanoid's current position to the marker. The targeter
            // lambda reads Target on every call, so aiming follows a moving target. Both callbacks
            // overwrite _currentModel, so the controls shown belong to whichever callback ran
            // last.
            humanoid.HumanoidModel.ToMotionShooting(
                _navigation.CalculatePath(new []{humanoid.transform.position, LocationMarker.position}, true),
                () => Target.transform.position,
                mshmod => _currentModel = mshmod,
                shmod => _currentModel = shmod);
            _currentModel = null;
        }
        switch (_toolbarSelection)
        {
            case 0: 
                OnGUI_Idle();
                break;

            case 1:
                OnGUI_Covered();
                break;

            case 2:
                OnGUI_Shooting();
                break;
        }

        if (GUILayout.Button("HIT"))
        {
            humanoid.HumanoidModel.Hit();

        }

        #region Setup in place
        // Asks for the selected tab's pose without moving the humanoid.
        if (GUILayout.Button("Setup in place"))
        {
            switch (_toolbarSelection)
            {
                case 0:
                    // Reset so that the idle section offers "Enable LookAt" for the idle model
                    // that is about to arrive.
                    _idleLookAtEnabled = false;
                    humanoid.HumanoidModel.ToIdle(_idlePose, m => { 
                        LogWarning("Idle ready"); 
                        _currentModel = m;
                    });
                    break;

                case 1:
                    humanoid.HumanoidModel.ToCovered(_coveredPose, m => { 
                        LogWarning("Covered ready"); 
                        _currentModel = m;
                    });
                    break;

                case 2:
                    humanoid.HumanoidModel.ToShooting(_shootingPose, () => Target.position, 
                        m => { 
                            LogWarning("Shooting ready"); 
                            _currentModel = m;
                        });
                    break;
            }
            _currentModel = null;
        }
        #endregion

        #region Relocation section
        // Hidden on the Shooting tab because Relocate has no branch for tab 2.
        if (_toolbarSelection != 2)
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Relocate Run"))
            {
                Relocate(MotionPoses.Run);
            }
            if (GUILayout.Button("Relocate Walk"))
            {
                Relocate(MotionPoses.Walk);
            }
            GUILayout.EndHorizontal();
        }
        #endregion

        #region Section with current model
        // This section is a separate if, not part of the chain below, so a model that implements
        // more than one of these interfaces shows the shooting controls as well as one of the
        // other sections.
        if (_currentModel is IHumanoidShootingModel)
        {
            GUILayout.Label("Shot interval: " + _shotInterval);
            // The shot interval is in the 0.1 to 1.0 range and is shared with the motion-shooting
            // StartFiring below.
            _shotInterval = GUILayout.HorizontalSlider(_shotInterval, 0.1f, 1.0f, GUILayout.Width(300));
            var shootingModel = _currentModel as IHumanoidShootingModel;
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("StartIdle"))
            {
                shootingModel.StartIdle();
            }
            if (GUILayout.Button("StartFiring"))
            {
                shootingModel.StartFiring(_shotInterval, MakeShot);
            }
            GUILayout.EndHorizontal();

            // Compare this label with the slider. With a 0.5 interval and a time scale of 1,
            // consecutive shots should show about 0.500.
            GUILayout.Label("Time between two last shots"+_lastShotDuration.ToString("0.000"));

            if (GUILayout.Button("Do reload button"))
            {
                (_currentModel as IHumanoidShootingModel).DoReload(2, () => LogWarning("Reloaded"));
            }
        }

        // In this chain Covered is checked before MotionShooting, and MotionShooting before Idle.
        // Only the first match draws its buttons.
        if (_currentModel is IHumanoidCoveredModel)
        {
            if (GUILayout.Button("Do reload button"))
            {
                (_currentModel as IHumanoidCoveredModel).DoReload(() => LogWarning("Reloaded"));
            }

            if (GUILayout.Button("Do Idle anim"))
            {
                (_currentModel as IHumanoidCoveredModel).DoIdleAnim(() => LogWarning("Idle anim played"));
            }

            if (GUILayout.Button("Do SwitchWeapon"))
            {
                (_currentModel as IHumanoidCoveredModel).DoSwitchWeapon(
                    () => LogWarning("Weapon switched"),
                    () => LogWarning("Weapon switch finished"));
            }
        }
        else if (_currentModel is IHumanoidMotionShootingModel)
        {
            GUILayout.Label("MotionShooting");

            var motionShootingModel = _currentModel as IHumanoidMotionShootingModel;
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("StartIdle"))
            {
                motionShootingModel.StartIdle();
            }
            if (GUILayout.Button("StartFiring"))
            {
                motionShootingModel.StartFiring(_shotInterval, MakeShot);
            }
            GUILayout.EndHorizontal();
        }
        else if (_currentModel is IHumanoidIdleModel)
        {
            // Whether look-at is on is tracked here, not read from the model, and it decides which
            // of the two buttons is drawn.
            if (!_idleLookAtEnabled)
            {
                if (GUILayout.Button("Enable LookAt"))
                {
                    (_currentModel as IHumanoidIdleModel).EnableLookAt(() => Target.position);
                    _idleLookAtEnabled = true;
                }
            }
            else
            {
                if (GUILayout.Button("Disable LookAt"))
                {
                    (_currentModel as IHumanoidIdleModel).DisableLookAt();
                    _idleLookAtEnabled = false;
                }
            }
        }
        #endregion
    }

    void OnGUI_Idle()
    {
        _idlePose = RenderEnumSelector(_idlePose);
    }

    void OnGUI_Covered()
    {
        _coveredPose = RenderEnumSelector(_coveredPose);
    }

    void OnGUI_Shooting()
    {
        _shootingPose = RenderEnumSelector(_shootingPose);
    }

    /// <summary>
    /// Moves the humanoid along a path from its position to the marker and settles it facing the
    /// marker's forward axis in the current tab's pose. The first callback gives the motion model
    /// and the second gives the final one.
    /// </summary>
    void Relocate(MotionPoses motionPose)
    {
        var humanoid = FindObjectOfType(typeof(HumanoidModelMB)) as HumanoidModelMB;
        switch (_toolbarSelection)
        {
            case 0:
                humanoid.HumanoidModel.RelocateToIdle(
                    motionPose,
                    _navigation.CalculatePath(new []{humanoid.transform.position, LocationMarker.position}, true),
                    LocationMarker.forward,
                    _idlePose,
                    m => {
                        LogWarning("Motion started");
                        _currentModel = m;
                    },
                    m => {
                        LogWarning("Relocated Idle ready");
                        _currentModel = m;
                    });
                break;

            case 1:
                humanoid.HumanoidModel.RelocateToCovered(
                    motionPose,
                    _navigation.CalculatePath(new[] { humanoid.transform.position, LocationMarker.position }, true),
                    LocationMarker.forward, 
                    _coveredPose, 
                    m => { 
                        LogWarning("Motion started");
                        _currentModel = m; 
                    }, 
                    m => { 
                        LogWarning("Relocated Cover ready"); 
                        _currentModel = m; 
                    });
                break;
        }
        _currentModel = null;
    }

    /// <summary>
    /// Zero means no shot has happened yet, so the first shot reports a duration of 0.
    /// </summary>
    private float _lastShotTime;
    private float _lastShotDuration;

    /// <summary>
    /// Records the time between shots. For example, shots at Time.time 3.0 and 3.5 set
    /// _lastShotDuration to 0.5. It then launches a small physical cube from the muzzle as a
    /// visible bullet.
    /// </summary>
    void MakeShot()
    {
        _lastShotDuration = 0;
        if (_lastShotTime > 0)
        {
            _lastShotDuration = Time.time - _lastShotTime;
        }
        _lastShotTime = Time.time;
        if (FireDummy != null)
        {
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The cube is 0.06 units wide. The 400-unit force is applied along the muzzle's
            // forward axis, and the cube is destroyed after 4 seconds so the spent cubes do not
            // pile up.
            cube.transform.localScale = 0.06f*Vector3.one;
            cube.transform.position = FireDummy.position;
            cube.transform.rotation = FireDummy.rotation;
            cube.AddComponent<Rigidbody>();
            cube.rigidbody.AddForce(400 * FireDummy.transform.forward);
            Destroy(cube, 4f);
        }

        LogWarning("Boom");
    }

    void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    /// <summary>
    /// Draws one toggle per enum value, which together act as a radio group. Values and names both
    /// come in value order, so index i matches. Because each toggle's checked state uses the
    /// updated selected, clicking index 0 while index 2 is current sets selected to 0, and index 2
    /// is then drawn unchecked. If currentValue is not in the enum, actual is -1; with no click,
    /// list[-1] throws.
    /// </summary>
    T RenderEnumSelector<T>(T currentValue)
    {
        var list = new System.Collections.Generic.List<T>();

        foreach (var value in System.Enum.GetValues(typeof(T)))
        {
            list.Add((T)value);
        }
        int actual = list.IndexOf(currentValue);
        int selected = actual;

        var valueNames = System.Enum.GetNames(typeof(T));

        for (int i = 0; i < valueNames.Length; i++)
        {
            bool enabled = GUILayout.Toggle(selected == i, valueNames[i]);
            if (enabled)
            {
                selected = i;
            }
        }

        return list[selected];
    }
    #endregion

    #region
    float _shotInterval = 0.5f;
    bool _idleLookAtEnabled;
    float _timeScale = 1;

    #endregion

    /// <summary>
    /// The keys have priority D &gt; A &gt; W &gt; S, so only one acts per frame. D and A orbit
    /// around the world origin at 45°/s, and W and S raise or lower the camera by 2 units/s.
    /// Afterwards the camera always turns to look at the origin.
    /// </summary>
    bool UpdateControls()
    {
        bool camera_moved = false;

        // Read before any change; only the W and S branches write it back.
        var campos = transform.position;
        if (Input.GetKey(KeyCode.D))
        {
            camera_moved = true;
            transform.RotateAround(Vector3.zero, Vector3.up, 45*Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.A))
        {
            camera_moved = true;
            transform.RotateAround(Vector3.zero, Vector3.up, -45 * Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.W))
        {
            camera_moved = true;
            campos.y += 2 * Time.deltaTime;
            transform.position = campos;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            camera_moved = true;
            campos.y -= 2 * Time.deltaTime;
            transform.position = campos;
        }

        transform.LookAt(Vector3.zero, Vector3.up);

        return camera_moved;
    }

    /// <summary>
    /// On the frame the right button goes down, the marker jumps to the ground point under the
    /// mouse, clamped to ±4.5 on x and z. While the button is held, the marker turns toward the
    /// mouse. Both line points are raised 0.01 above the y = 0 plane.
    /// </summary>
    void UpdateCoverPosition()
    {
        if (Input.GetMouseButtonDown(1))
        {
            Vector3 pos = GetClickGroundPoint();
            pos.x = Mathf.Clamp(pos.x, -4.5f, 4.5f);
            pos.z = Mathf.Clamp(pos.z, -4.5f, 4.5f);
            LocationMarker.transform.position = pos;

            _lineRenderer.enabled = true;
            _lineRenderer.SetPosition(0, pos + 0.01f * Vector3.up);
            _lineRenderer.SetPosition(1, pos + LocationMarker.transform.forward * 1.2f + 0.01f * Vector3.up);
        }
        else if (Input.GetMouseButton(1))
        {
            var mouseGround = GetClickGroundPoint();

            LocationMarker.transform.LookAt(mouseGround, Vector3.up);

            _lineRenderer.enabled = true;
            // The line end sits exactly 1 unit from the marker toward the mouse, whatever the
            // mouse's distance.
            _lineRenderer.SetPosition(1, LocationMarker.transform.position +
                                       (mouseGround - LocationMarker.transform.position).normalized +
                                       0.01f * Vector3.up);
        }
        else
        {
            _lineRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Intersects the mouse ray from Camera.main with the y = 0 plane. If the ray is parallel to
    /// the plane or points away from it, it returns the origin.
    /// </summary>
    Vector3 GetClickGroundPoint()
    {
        Plane ground = new Plane(Vector3.up, Vector3.zero);
        Ray cameraRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        float distToGround;
        if (ground.Raycast(cameraRay, out distToGround))
        {
            return cameraRay.GetPoint(distToGround);
        }
        return Vector3.zero;
    }
}
