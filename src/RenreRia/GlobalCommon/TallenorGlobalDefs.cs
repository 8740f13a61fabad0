using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// Helpers that every scene uses: adding children, finding components up the hierarchy, screen
	/// to world points, picking, angles, and the sound setting.
	/// </summary>
	public static class TallenorGlobalDefs
	{
		// The PlayerPrefs key of the sound setting, 1 (on) by default.
		public const string Settings_MusicIsOnKey = "Settings_MusicIsOn";

		public static bool Settings_MusicIsOn
		{
			get { return PlayerPrefs.GetInt(Settings_MusicIsOnKey, 1) == 1; }
			set { PlayerPrefs.SetInt(Settings_MusicIsOnKey, value ? 1 : 0); }
		}

		public static GameObject AddChild(GameObject pParent, GameObject pPrefab)
		{
			return AddChild(pParent, null, pPrefab);
		}

		/// <summary>
		/// A copy of the prefab, or an empty object, under the parent, keeping the prefab's local
		/// transform; named pName when one is given.
		/// </summary>
		public static GameObject AddChild(GameObject pParent, string pName, GameObject pPrefab)
		{
			GameObject go = NGUITools.AddChild(pParent, pPrefab);
			if (!string.IsNullOrEmpty(pName)) {
				go.name = pName;
			}
			return go;
		}

		public static T FindInParents<T>(this GameObject pObject) where T : Component
		{
			if (pObject == null) {
				return null;
			}
			for (Transform t = pObject.transform; t != null; t = t.parent) {
				T component = t.GetComponent<T>();
				if (component != null) {
					return component;
				}
			}
			return null;
		}

		/// <summary>
		/// The world point under a screen position, at the depth pZ.
		/// </summary>
		public static Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pZ)
		{
			Vector3 pos = pCamera.ScreenToWorldPoint(new Vector3(pScreenPos.x, pScreenPos.y, 0f));
			pos.z = pZ;
			return pos;
		}

		/// <summary>
		/// The nearest object whose collider lies under the screen position, on the layers of the
		/// mask.
		/// </summary>
		public static GameObject PickObject(Camera pCamera, Vector2 pScreenPos, int pLayerMask)
		{
			RaycastHit hit;
			if (Physics.Raycast(pCamera.ScreenPointToRay(pScreenPos), out hit, float.PositiveInfinity, pLayerMask)) {
				return hit.collider.gameObject;
			}
			return null;
		}

		/// <summary>
		/// An angle in -180..180.
		/// </summary>
		public static float WrapAngle(float pAngle)
		{
			pAngle = Mathf.Repeat(pAngle, 360f);
			return pAngle > 180f ? pAngle - 360f : pAngle;
		}

		/// <summary>
		/// Sets the texture's uv rect so it fills the widget without stretching: the texture is cut
		/// to the widget's aspect, about its centre. pKeepWidth keeps the full width and cuts the
		/// height instead of choosing by aspect.
		/// </summary>
		public static void NormalizeUITextureUVRect(UITexture pUITexture, bool pKeepWidth)
		{
			Texture texture = pUITexture.mainTexture;
			if (texture == null || texture.width == 0 || texture.height == 0) {
				return;
			}
			Vector3 scale = pUITexture.transform.localScale;
			float widgetAspect = Mathf.Abs(pUITexture.width * scale.x) / Mathf.Abs(pUITexture.height * scale.y);
			float textureAspect = (float)texture.width / texture.height;
			if (pKeepWidth || widgetAspect > textureAspect) {
				float h = textureAspect / widgetAspect;
				pUITexture.uvRect = new Rect(0f, (1f - h) / 2f, 1f, h);
			}
			else {
				float w = widgetAspect / textureAspect;
				pUITexture.uvRect = new Rect((1f - w) / 2f, 0f, w, 1f);
			}
		}

		public static void CleanUnusedAssets()
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}
}
