/*
 * Places and styles a sprite arrow between two tree nodes. The point overload turns two local
 * positions and a gap into a midpoint, angle and width, and the explicit overload applies them to
 * the transform and sprites. SetState shows the locked sprite for LOCKED and AVAILABLE, and the
 * lock icon only for LOCKED.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TreeArrow : MonoBehaviour
	{
		public int AdditionalWidth;
		public UISprite Sprite;
		public UISprite LockedSprite;
		public GameObject LockIcon;
		
		public void SetPosition(Vector2 p1, Vector2 p2, int gap)
		{
			Vector3 pos = (p1 + p2) / 2;
			float angle = Vector2.Angle(Vector2.right, p2 - p1);
			// Vector2.Angle returns an unsigned 0 to 180 value, so the sign is flipped when the
			// end point is lower: from (0,0) to (100,-100) gives -45 degrees.
			if (p2.y < p1.y)
			{
				angle = -angle;
			}
			// Floored distance minus gap plus AdditionalWidth: a length of 141.4 with gap 20 and
			// AdditionalWidth 4 gives 125.
			int width = Mathf.FloorToInt(Vector2.Distance(p1, p2)) - gap + AdditionalWidth;
			SetPosition(pos, angle, width);
		}

		public void SetPosition(Vector3 pos, float angle, int width)
		{
			transform.localPosition = pos;
			transform.localRotation = Quaternion.Euler(0, 0, angle);
			int origWidth = Sprite.width;
			Sprite.width = width;
			if (LockedSprite != null)
			{
				origWidth = LockedSprite.width;
				LockedSprite.width = width - origWidth + LockedSprite.width;
			}
		}

		public void SetState(TreeNodePlateState state)
		{
			switch (state)
			{
				case TreeNodePlateState.LOCKED:
					SetLocked(true);
					SetLockIcon(true);
					break;
				case TreeNodePlateState.AVAILABLE:
					SetLocked(true);
					SetLockIcon(false);
					break;
				case TreeNodePlateState.EARNED:
					SetLocked(false);
					SetLockIcon(false);
					break;
			}
		}

		private void SetLocked(bool locked)
		{
			// Without a locked sprite, the normal sprite is left as it is in every state.
			if (LockedSprite != null)
			{
				Sprite.gameObject.SetActive(!locked);
				LockedSprite.gameObject.SetActive(locked);
			}
		}

		private void SetLockIcon(bool locked)
		{
			if (LockIcon != null)
			{
				LockIcon.SetActive(locked);
				if (locked)
				{
					// The icon is reset to identity world rotation so it stays upright while the
					// arrow is rotated.
					LockIcon.transform.rotation = Quaternion.identity;
				}
			}
		}
	}
}
