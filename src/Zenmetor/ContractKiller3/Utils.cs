/*
 * Static helpers for transform search and naming, resource loading, parenting with NGUI layer and
 * depth, screen-to-UI unit conversion, projection between cameras, and raycast and overlap
 * queries. Load picks asset bundles or Resources from the path and Env.props, and
 * LoadAndInstantiate chains it with the null-tolerant Instantiate. The UI size helpers all derive
 * from GetHeight, which reads the first UIRoot.
 */
using System;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Destructible;
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
	public static class Utils
    {
        /// <summary>
        /// Direct children are checked by name first, then each child's whole subtree is searched
        /// in order. A deep match under child 0 therefore wins over a shallower one under child 1.
        /// The result is null when nothing in the subtree matches.
        /// </summary>
        public static Transform FindChildTransform(this Transform trans, string name)
        {
            var t = trans.FindChild(name);
            if (t != null)
                return t;

            for (int i=0; i< trans.childCount; ++i)
            {
                t = FindChildTransform(trans.GetChild(i), name);
                if (t != null)
                    return t;
            }

            return null;
        }

        public static void SetObjectLayer(this GameObject gameObject, int layer)
        {
            // The true argument includes inactive children. Only GameObjects that carry a Renderer
            // get the new layer.
            var renderers = gameObject.GetComponentsInChildren<Renderer>(true);
            foreach (var renderer in renderers)
            {
                renderer.gameObject.layer = layer;
            }
        }

		public static T ChangeType<T>(object val)
		{
			return (T)Convert.ChangeType(val, typeof(T));
		}

        public static T FindObjectOfType<T>() where T : UnityEngine.Object
        {
            return (T)GameObject.FindObjectOfType(typeof(T));
        }

        public static string GetTransformPath(Transform t)
        {
            // Walks up to the root and joins the names with backslashes, e.g. Root\Body\Hand.
            string path = t.name;
            
            while (t.parent != null) 
            {
                t = t.parent;
                path = t.name + "\\" + path;
            }

            return path;
        }

        public static GameObject LoadAndInstantiate(this string resourcePath)
        {
            var prefab = Load(resourcePath);
            return Instantiate(prefab);
        }

        public static UnityEngine.Object Load(string resourcePath)
        { 
            UnityEngine.Object prefab = null;

            // Paths starting with "Assets" are loaded only through asset bundles. Any other
            // string, including null or empty, goes to Resources.Load.
            if (!string.IsNullOrEmpty(resourcePath) && resourcePath.StartsWith("Assets"))
            {
                if (Env.props.UseAssetBundles)
                {
                    prefab = Zenmetor.AssetBundles.AssetBundles.Load(resourcePath);
                }
                else
                {
                    Assertion.Fail("\"{0}\" cannot be loaded. Ignoring asset bundles only works under Unity Editor", resourcePath);
                }
            }
            else
            {
                prefab = Resources.Load(resourcePath);
            }

            if (prefab == null)
            {
                LoggerSingleton<AppLogger>.Error("Cannot load resource \"{0}\"", resourcePath);
            }

            return prefab;
        }

        public static GameObject Instantiate(UnityEngine.Object prefab)
        {
            if (prefab != null)
            {
                // The as cast yields null for an asset that is not a GameObject, so callers get
                // null both for a missing asset and for a non-GameObject one.
                return UnityEngine.Object.Instantiate(prefab) as GameObject;
            }

            return null;
        }

        public static void PlaceUnder(this GameObject go, Transform parent)
        {
            if (go == null)
                return;

            var tr = go.transform;
            // Setting Transform.parent keeps the world pose, which changes the local values.
            // Saving them first keeps the old local offset and rotation under the new parent,
            // while scale is forced to 1.
            var localPos = tr.localPosition;
            var localRot = tr.localRotation;

            tr.parent = parent;
            tr.localPosition = localPos;
            tr.localRotation = localRot;
            tr.localScale = Vector3.one;
        }

        public static T CheckAndAdd<T>(GameObject go) where T : Component
        {
            var c = go.GetComponent<T>();
            return c != null ? c : go.AddComponent<T>();
        }

        public static void Shift(GameObject go, int shift)
        {
            // Lowers local Z by shift and passes the same shift to NGUITools.AdjustDepth.
            var pos = go.transform.localPosition;
            pos.z -= shift;
            go.transform.localPosition = pos;

            NGUITools.AdjustDepth(go, shift);
        }

        public static void PlaceUnderAndApplyLayer(this GameObject go, Transform parent)
        {
            PlaceUnder(go, parent);

            NGUITools.SetLayer(go, parent.gameObject.layer);
        }
        public static int GetHeight()
        {
            // Returns 0 when no UIRoot exists, which makes GetWidth and the conversions below
            // yield zero as well.
            return UIRoot.list.Count > 0 ? UIRoot.list[0].activeHeight : 0;
        }
        public static int GetWidth()
        {
            // Rounds aspect times height up, e.g. a 1920x1080 screen with height 720 gives 1280.
            return Mathf.CeilToInt(GetScreenAspect() * GetHeight());
        }

        public static float GetScreenAspect()
        {
            return (float)Screen.width/(float)Screen.height;
        }

        public static float PixelsToLocal()
        {
            return GetHeight()/(float)Screen.height;
        }

        public static Vector2 ScreenPointToLocalPoint(Vector2 screenPos)
        {
            // Moves the origin to the screen center: with a 1920x1080 screen and a 1280x720 UI,
            // pixel (1920, 1080) maps to (640, 360).
            var result = new Vector2(GetWidth() * (screenPos.x / Screen.width - 0.5f), GetHeight() * (screenPos.y / Screen.height - 0.5f));
            return result;
        }

		public static Rect GetWidgetRect(UIWidget widget)
		{
			// All this code based on NGUIMath.CalculateWidgetScreenBounds(UIWidget)
			// NGUIMath.CalculateWidgetScreenBounds() calculates widget rect in screen coordinates
			// Here the rect is recalculated in local coordinates

			// GetHeight() gives value of rootSize & rootPixels & root.pixelSizeAdjustment
			float heightDividedBy2 = 0.5f * GetHeight();

			// Position is scaled by half the UI height, the pivot offset is subtracted in those
			// units, then everything is divided back, so minX = pos.x - pivotOffset.x * width /
			// (height/2).
			float minX = widget.transform.position.x * heightDividedBy2;
			float minY = widget.transform.position.y * heightDividedBy2;

			Vector2 pivotOffset = widget.pivotOffset;
			minX += -pivotOffset.x * widget.width;
			minY += -pivotOffset.y * widget.height;

			// divide minX & minY back to local coordinates by height
			minX /= heightDividedBy2;
			minY /= heightDividedBy2;

			float localW = widget.width / heightDividedBy2;
			float localH = widget.height / heightDividedBy2;

			Rect widgetRect = new Rect(minX, minY, localW, localH);
			return widgetRect;
		}


        public static Vector3
            TransformCoordFromMainCameraSpace(
                this Camera dest,
                Vector3 point, 
                out float distance, 
                out bool visible)
        {
            return TransformCoordToOtherCameraSpace(
                GetPlayerCamera(),
                dest,
                point,
                out distance,
                out visible
                );
        }

        public static Vector3
            TransformCoordToOtherCameraSpace(
                Camera source,
                Camera dest,
                Vector3 point, 
                out float distance, 
                out bool visible)
        {
            // Viewport x and y run 0..1 across the source view, and z is the distance in front of
            // the camera; negative z means the point is behind it.
            point = source.WorldToViewportPoint(point);

            distance = point.z;
            visible = (point.x >= 0.0f && point.x <= 1.0f &&
                    point.y >= 0.0f && point.y <= 1.0f &&
                    point.z >= 0.0f);

            // Depth becomes the middle of the destination camera's clip range, so the world point
            // lies inside that camera's near-to-far span.
            point.z = (dest.nearClipPlane + dest.farClipPlane) / 2.0f;
            point = dest.ViewportToWorldPoint(point);

            if (distance < 0.0f)
            {
                point.x *= -1.0f;
                point.y *= -1.0f;
            }

            return point;
        }

        public static bool IsActorBehindNearObstacle(DestructibleActor actor, float radius)
        {
            var mainCamTransform = UnityEngine.Camera.main.transform;
            var mainCameraPos = mainCamTransform.position;
            RaycastHit hitInfo;
            // The ray starts at the main camera and has no length limit. Only the first collider
            // hit counts.
            if (Physics.Raycast(mainCameraPos, actor.aimPoint - mainCameraPos, out hitInfo))
            {
                var hitable = hitInfo.collider.gameObject.GetComponent<Hitable>();
                if (hitable && hitable.destructible == actor.destructible) 
                {
                    return false;
                }
                
                // Any other first hit blocks the actor only when it lies within radius of the
                // camera. A miss or a farther obstacle returns false.
                if (hitInfo.distance <= radius)
                {
                    return true;
                }
            }

            return false;
        }

        public static Camera GetPlayerCamera()
        {
            return GameplayController.PlayerController.PlayerCameraController.Camera;
        }

        public static Camera FindHUDCamera()
        {
            var cameras = Enumerable.ToList(Enumerable.Cast<Camera>(UnityEngine.Object.FindObjectsOfType(typeof(Camera))));
            // List.Find returns null when no camera is on the HUD layer; if execution continues
            // past the assertion, that null is returned.
            var hud = cameras.Find(c => c.gameObject.layer == LayerMask.NameToLayer("HUD"));
            Assertion.Check(hud != null, "Cannot find HUD camera");

            return hud;
        }

		public static float GetShotInterval(float roundsPerMinute)
		{
			Assertion.Check(roundsPerMinute > 0f);
			// Seconds between shots, e.g. 600 rounds per minute gives 0.1.
			return 60f / roundsPerMinute;
		}

		public static GameObject[] GetObjectsInRadius(float radius, Vector3 pos)
		{
			var cols = Physics.OverlapSphere(pos, radius);
			// One entry per collider, so an object with several colliders in range appears more
			// than once.
			return cols.Select((collider) => collider.gameObject).ToArray();
		}


        public static string GetLimitedName(string name)
        {
            // Names longer than 16 characters become the first 15 plus "...", 18 in all; shorter
            // names come back unchanged.
            if (name.Length > 16)
            {
                name = name.Remove(15) + "...";
            }

            return name;
        }

        public static bool TryUpdatePlayerPrefs(string key, string value)
        {
            // Writes only when the stored string differs, and returns whether it wrote.
            if (PlayerPrefs.GetString(key) != value)
            {
                PlayerPrefs.SetString(key, value);
                return true;
            }

            return false;
        }
    }
}
