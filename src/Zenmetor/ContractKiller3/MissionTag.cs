/*
 * Shows an on-screen marker for a mission point: an icon, a distance label in meters and a
 * direction arrow. Create instantiates the prefab, stores the point and picks the icon. Start then
 * finds the HUD camera, moves the tag under that camera's panel and activates it. Each Update
 * projects the point into HUD space and clamps it inside a screen rectangle with rounded corners
 * when needed. It also turns the arrow toward the point, refreshes the distance text and sets the
 * scale, which may then pulse.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
    public class MissionTag : MonoBehaviour
    {
        public enum IconType
        {
            RunningMan,
            Bomb,
        }
        /// <summary>
        /// Scale for a tag whose point needs no clamping; OFF_SIZE is used once the point had to be
        /// clamped.
        /// </summary>
        private const float NORMAL_SIZE = 1f;
        // Draw the target less tapered when its very skewed from the camera view
		private const float OFF_SIZE = 0.75f;
        /// <summary>
        /// Offset added to the point for the second projection in UpdateIcon.
        /// </summary>
        private static readonly Vector3 LABEL_SHIFT = Vector3.zero;

        public UISprite IconMan;
        public UISprite IconBomb;
        public UISprite Arrow;
        public LabelLocalization Distance;

        private Vector3 _pos;
        private UISprite _icon;
        /// <summary>
        /// Last whole-meter distance written to the label; Start sets it to int.MinValue so the
        /// first frame always writes the text.
        /// </summary>
        private int _cachedDistInt;
        private bool _isPulse;
        private bool _active;
        /// <summary>
        /// Set by HideArrow; the arrow is then switched off on frames when the point needs no
        /// clamping.
        /// </summary>
        private bool _arrowIsHidden;
        /// <summary>
        /// Set by HideWhenOnScreen; the whole tag is then deactivated on frames when the point
        /// needs no clamping.
        /// </summary>
        private bool _hideWhenOnScreen;
        /// <summary>
        /// The icon's prefab color; _transparentColor is the same color with alpha 0.5, used until
        /// HideArrow or SetPulse restores this one.
        /// </summary>
        private Color _normalColor;
        private Color _transparentColor;
        private Vector3 _pointPos;
        private Transform _playerTransform;
        private Camera _hudCamera;



        // Static methods
        //  ||          ||
        // \||/        \||/
        //  \/          \/
        public static MissionTag Create(Vector3 pointPos, IconType iconType)
        {
            GameObject go = Utils.LoadAndInstantiate("GUI/HUD/Prefabs/MissionObjectTag");
            MissionTag tag = go.GetComponent<MissionTag>();
            tag._pointPos = pointPos;
            // ChooseIcon runs here, before Start, because the SetActive(true) in Start needs
            // _icon.
            tag.ChooseIcon(iconType);

            return tag;
        }
        public static void Destroy(MissionTag tag)
        {
            Object.Destroy(tag.gameObject);
        }

        // MonoBehaviour method implementation
        //  ||                               ||
        // \||/                             \||/
        //  \/                               \/
        private void Start()
        {
            // The HUD camera is searched among all scene cameras by its HUD layer; the assertion
            // reports a missing one.
            if (_hudCamera == null)
            {
                List<Camera> allCams = FindObjectsOfType(typeof(Camera)).Cast<Camera>().ToList();
                _hudCamera = allCams.Find(c => c.gameObject.layer == LayerMask.NameToLayer("HUD"));
                Assertion.Check(_hudCamera != null, "Cannot find HUD camera");
            }

            Utils.PlaceUnderAndApplyLayer(this.gameObject, _hudCamera.transform.parent.GetComponent<UIPanel>().transform);

            _cachedDistInt = int.MinValue;
            _playerTransform = GameplayController.PlayerController.Protagonist.transform;
            SetActive(true);
		}

        private void OnDestroy()
        {
            _hudCamera = null;
            _playerTransform = null;
        }

        private void Update()
        {
            // While inactive, the tag neither moves nor pulses.
            if (!_active)
                return;

            // UpdateIcon sets localScale anew each frame, so UpdatePulse must run after it; its
            // multiplication then never builds up across frames.
            UpdateIcon();
            UpdatePulse();
        }

        //  Public methods
        //   ||          ||
        //  \||/        \||/
        //   \/          \/
        public void SetPulse(bool isPulse)
        {
            _isPulse = isPulse;
            // Turning pulsing on or off also applies HideArrow, which restores full alpha.
            HideArrow();
        }
        public void HideArrow()
        {
            _arrowIsHidden = true;
            SetColor(_normalColor);
        }
        public void HideWhenOnScreen()
        {
            _hideWhenOnScreen = true;
        }

        public void SetActive(bool active)
        {
            _active = active;
            AllPartsSetActive(active);
        }

        //  Private methods
        //   ||          ||
        //  \||/        \||/
        //   \/          \/
        private float NormalizeAngle(float angle)
        {
            // UpdateIcon passes values from acos in 0..180 degrees, so neither loop runs there.
            while (angle > 180.0f)
                angle -= 180.0f;
            while (angle < -180.0f)
                angle += 180.0f;
            return angle;
        }

        private bool WorldToHUD(Vector3 point, ref Vector3 hudPosition)
        {
            float cameraDotCoordZ;
            bool isZPositive;
            hudPosition = Utils.TransformCoordFromMainCameraSpace(_hudCamera, point, out cameraDotCoordZ, out isZPositive);
            // A negative dot product marks a point behind the camera, which ClipPosition always
            // clamps. The returned flag tells whether clamping happened.
            bool isZ = cameraDotCoordZ >= 0;

            bool isClipped = ClipPosition(isZ, ref hudPosition);

            return isClipped;
        }

        private void ChooseIcon(IconType iconType)
        {
            switch (iconType)
            {
                case IconType.RunningMan:
                    _icon = IconMan;
                    IconBomb.gameObject.SetActive(false);
                    break;
                case IconType.Bomb:
                    _icon = IconBomb;
                    IconMan.gameObject.SetActive(false);
                    break;
                // Unknown icon types fall back to the running man.
                default:
                    _icon = IconMan;
                    IconBomb.gameObject.SetActive(false);
                    break;
            }
            // The icon's own color becomes the normal color, and the tag starts at half alpha.
            _normalColor = _transparentColor = _icon.color;
            _transparentColor.a = 0.5f;
            SetColor(_transparentColor);
        }

        private void SetColor(Color newColor)
        {
            _icon.color = newColor;
            Arrow.color = newColor;

            UILabel label = Distance.GetComponent<UILabel>();
            label.color = newColor;
        }

        private void UpdateIcon()
        {
            // isOnScreen holds the clamp flag from WorldToHUD, so it is true when the position had
            // to be clamped.
            bool isOnScreen = WorldToHUD(_pointPos, ref _pos);

            if (!isOnScreen)
            {
                // The point is projected again with LABEL_SHIFT added. If that projection needs
                // clamping, the first one is clamped as if behind the camera, which forces it onto
                // the border. Otherwise the shifted projection is used.
                Vector3 delayedPos = _pos;

                isOnScreen = WorldToHUD(_pointPos + LABEL_SHIFT, ref delayedPos);

                if (isOnScreen)
                {
                    ClipPosition(false, ref _pos);
                }
                else
                {
                    _pos = delayedPos;
                }
            }
            
			transform.position = _pos;

			float angle = 0.0f;

			if (isOnScreen)
			{
				AllPartsSetActive(true);

				// The angle is measured from screen-down through acos of the flipped y, giving
				// 0..180, and is negated on the left half. Example: clamped positions (1, 0), (0,
				// -1) and (-1, 0) give 90, 0 and -90.
				Vector2 vec2dir = new Vector2(_pos.x, -_pos.y);
				angle = NormalizeAngle(Mathf.Acos(vec2dir.normalized.y) * Mathf.Rad2Deg);
				if (_pos.x < 0.0f)
					angle = -angle;
			}
			else
			{
                if (_hideWhenOnScreen)
                    AllPartsSetActive(false);
                if (_arrowIsHidden)
                {
                    Arrow.gameObject.SetActive(false);
                }
			}
			// Rotating the arrow's parent turns the arrow about the screen axis; without clamping,
			// the angle stays 0.
			Arrow.transform.parent.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

			// Distance runs from the player to the stored world point and is floored, so 12.7
			// shows as "12 m". The label is rewritten only when that whole number changes.
			float distance = Vector3.Distance(_playerTransform.position, _pointPos);
			int distInt = Mathf.FloorToInt(distance);
			if (_cachedDistInt != distInt)
			{
				_cachedDistInt = distInt;
				Distance.nonLocalizedText = string.Format("{0} m", _cachedDistInt);
			}

			transform.localScale = (isOnScreen ? OFF_SIZE : NORMAL_SIZE) * Vector3.one;
        }

        private void AllPartsSetActive(bool active)
        {
            // Needs _icon, set by ChooseIcon.
            _icon.gameObject.SetActive(active);
            Distance.gameObject.SetActive(active);
            Arrow.gameObject.SetActive(active);
        }

        private void UpdatePulse()
        {
			if (_isPulse)
			{
				const float amplitude = 0.2f;

				// The factor swings between 0.8 and 1.2 at 5 radians per second, a period of about
				// 1.26 seconds.
				float angle = 1.0f + Mathf.Sin(Time.time * 5.0f) * amplitude;

				transform.localScale *= angle;
            }
        }

        private bool ClipPosition(bool isZPositive, ref Vector3 pos)
        {
            bool isClipped = false;

            // Builds half-extents for a rectangle of aspect by 1 in HUD units. The indents are
            // divided by 100 and subtracted, then 1/3.5 more is removed, leaving 2.5/3.5 of the
            // indented size. Half of that is where the rounded corners begin. Example at 16:9:
            // (1.703, 0.82) shrinks to about (1.216, 0.586), and the corners start at (0.608,
            // 0.293).
            Vector2 INDENT_IN_PIXELS = new Vector2(7.5f, 18.0f);             // left/right indents are fixed, top/bottom are calculated
            Vector2 RECTAGLE_SIZE = new Vector2(GetAspect(), 1f);
            Vector2 RECTAGLE_SIZE_USED = RECTAGLE_SIZE - INDENT_IN_PIXELS / 100f;
            Vector2 CORNER_BORDER = RECTAGLE_SIZE_USED / 3.5f;  // magic
            RECTAGLE_SIZE_USED -= CORNER_BORDER;
            Vector2 HALF_CORNER_BORDER = RECTAGLE_SIZE_USED * 0.5f;

            // The signs are taken before any clamping; Mathf.Sign returns 1 for zero.
            Vector2 SIGN = new Vector2(Mathf.Sign(pos.x), Mathf.Sign(pos.y));
            
            // A point past the side edges, or any point behind the camera, slides along its ray
            // from the center onto the side edge, since y is scaled by the same factor that brings
            // x to the edge. Example: with an edge at 1.2, (2.4, 0.4) becomes (1.2, 0.2).
            if (pos.x > RECTAGLE_SIZE_USED.x || pos.x < -RECTAGLE_SIZE_USED.x || !isZPositive)
            {
                pos.y *= SIGN.x * RECTAGLE_SIZE_USED.x / pos.x;
                pos.x = SIGN.x * RECTAGLE_SIZE_USED.x;
                isClipped = true;
            }
            // The same projection onto the top or bottom edge; behind the camera, both steps
            // always run.
            if (pos.y > RECTAGLE_SIZE_USED.y || pos.y < -RECTAGLE_SIZE_USED.y || !isZPositive)
            {
                pos.x *= SIGN.y * RECTAGLE_SIZE_USED.y / pos.y;
                pos.y = SIGN.y * RECTAGLE_SIZE_USED.y;
                isClipped = true;
            }
            // Behind the camera the vertical step can push x past the side edge again, so the
            // horizontal projection is repeated.
            if (!isZPositive)
            {
                if (pos.x > RECTAGLE_SIZE_USED.x || pos.x < -RECTAGLE_SIZE_USED.x)
                {
                    pos.y *= SIGN.x * RECTAGLE_SIZE_USED.x / pos.x;
                    pos.x = SIGN.x * RECTAGLE_SIZE_USED.x;
                }
            }

            /*
            |-|           |
            | |________   |
            | |        |  |
            |-|        |--|
              |________|
            */
            
            // Corners
            if ( (pos.x > HALF_CORNER_BORDER.x && pos.y > HALF_CORNER_BORDER.y) ||
                 (pos.x > HALF_CORNER_BORDER.x && pos.y < -HALF_CORNER_BORDER.y) ||
                 (pos.x < -HALF_CORNER_BORDER.x && pos.y > HALF_CORNER_BORDER.y) ||
                 (pos.x < -HALF_CORNER_BORDER.x && pos.y < -HALF_CORNER_BORDER.y) )
            {
                // The corner ellipse is centered at the signed HALF_CORNER_BORDER with those
                // half-values as radii. It therefore touches both straight edges and passes
                // through the center. A res above 1 means the point lies outside it.
                HALF_CORNER_BORDER.x *= SIGN.x;
                HALF_CORNER_BORDER.y *= SIGN.y;

                float res = (pos.x - HALF_CORNER_BORDER.x) * (pos.x - HALF_CORNER_BORDER.x) / (HALF_CORNER_BORDER.x * HALF_CORNER_BORDER.x) +
                            (pos.y - HALF_CORNER_BORDER.y) * (pos.y - HALF_CORNER_BORDER.y) / (HALF_CORNER_BORDER.y * HALF_CORNER_BORDER.y);
                if (res > 1.0f)
                {
                    float xy = pos.x * HALF_CORNER_BORDER.y, yx = pos.y * HALF_CORNER_BORDER.x;
                    // k solves ((k·x − a)/a)² + ((k·y − b)/b)² = 1 for a scale along the ray from
                    // the center, taking the root farther from the center. The point thus lands on
                    // the outer arc of the corner.
                    float k = Mathf.Abs(HALF_CORNER_BORDER.x * HALF_CORNER_BORDER.y * (xy + yx + SIGN.x*SIGN.y * Mathf.Sqrt(2 * xy * yx)) / (xy * xy + yx * yx));

                    pos.x *= k;
                    pos.y *= k;

                    isClipped = true;
                }
            }

            return isClipped;
        }

        private float GetAspect()
        {
            // Width over height as a float; the rectangle's horizontal half-extent grows with it.
            return Screen.width * 1.0f / Screen.height;
        }
    }
}
