// Stand-in for the engine's cameras, screen, colliders and raycasts: box colliders hit by rays in
// their own rotated, scaled space; nothing is simulated beyond that and trigger overlaps.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed here, unlike Unity, which reports the real display.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5;
		public float fieldOfView = 60;
		public float near = 0.3f;
		public float far = 1000;
		public float depth;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects)
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled && go.tag == "MainCamera" && go.activeInHierarchy) return c;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>A screen point as a direction in the camera's space, with z = 1.</summary>
		Vector3 LocalDir(Vector3 p)
		{
			float fX = p.x / Screen.width * 2 - 1, fY = p.y / Screen.height * 2 - 1;
			if (orthographic) return new Vector3(fX * orthographicSize * aspect, fY * orthographicSize, 1);
			float fTan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(fX * fTan * aspect, fY * fTan, 1);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 d = LocalDir(p);
			Quaternion q = transform.rotation;
			if (orthographic) return new Ray(transform.position + q * new Vector3(d.x, d.y, near), q * Vector3.forward);
			return new Ray(transform.position + q * (d * near), q * d);
		}

		/// <summary>p.z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 d = LocalDir(p);
			Vector3 vLocal = orthographic ? new Vector3(d.x, d.y, p.z) : d * p.z;
			return transform.position + transform.rotation * vLocal;
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			Vector3 d = orthographic ? l : new Vector3(l.x / l.z, l.y / l.z, 1);
			Vector3 u = LocalDir(new Vector3(Screen.width, Screen.height, 0));
			return new Vector3((d.x / u.x + 1) * 0.5f * Screen.width, (d.y / u.y + 1) * 0.5f * Screen.height, l.z);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal bool Hittable { get { return enabled && !m_bDestroyed && gameObject.activeInHierarchy; } }

		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			float t;
			if (!Hittable || !Intersect(ray, out t) || t > distance) return false;
			hit.collider = this;
			hit.distance = t;
			hit.point = ray.GetPoint(t);
			return true;
		}
		/// <summary>
		/// Colliders other than boxes are never hit in this stub.
		/// </summary>
		internal virtual bool Intersect(Ray ray, out float t) { t = 0; return false; }
		internal virtual bool Overlaps(Collider other) { return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>The ray in the box's own space; the slab test's parameter stays in world units.</summary>
		internal override bool Intersect(Ray ray, out float t)
		{
			t = 0;
			Vector3 s = transform.lossyScale;
			if (s.x == 0 || s.y == 0 || s.z == 0) return false;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformVector(ray.direction);
			float fMin = 0, fMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float fLo = center[i] - size[i] * 0.5f, fHi = center[i] + size[i] * 0.5f;
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < fLo || o[i] > fHi) return false;
					continue;
				}
				float t1 = (fLo - o[i]) / d[i], t2 = (fHi - o[i]) / d[i];
				fMin = Math.Max(fMin, Math.Min(t1, t2));
				fMax = Math.Min(fMax, Math.Max(t1, t2));
				if (fMin > fMax) return false;
			}
			// A ray starting inside the box hits here at distance 0, while Unity's raycasts do not
			// detect a collider the ray starts inside.
			t = fMin;
			return true;
		}

		internal void WorldBounds(out Vector3 vMin, out Vector3 vMax)
		{
			vMin = Vector3.one * float.PositiveInfinity;
			vMax = Vector3.one * float.NegativeInfinity;
			for (int i = 0; i < 8; i++)
			{
				Vector3 c = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = transform.TransformPoint(c);
				for (int k = 0; k < 3; k++) { vMin[k] = Math.Min(vMin[k], w[k]); vMax[k] = Math.Max(vMax[k], w[k]); }
			}
		}

		/// <summary>
		/// The test uses world-axis bounds around each box, so rotated boxes can count as
		/// overlapping here where Unity's exact shapes would not touch.
		/// </summary>
		internal override bool Overlaps(Collider other)
		{
			BoxCollider b = other as BoxCollider;
			if (b == null) return false;
			Vector3 aMin, aMax, bMin, bMax;
			WorldBounds(out aMin, out aMax);
			b.WorldBounds(out bMin, out bMax);
			for (int k = 0; k < 3; k++)
				if (aMax[k] < bMin[k] || bMax[k] < aMin[k]) return false;
			return true;
		}
	}

	public static class Physics
	{
		/// <summary>The nearest collider on the mask's layers that the ray hits.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool bHit = false;
			foreach (GameObject go in Engine.Objects)
			{
				if ((layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.m_vComponents)
				{
					RaycastHit h;
					if (c is Collider && ((Collider)c).Raycast(ray, out h, distance) && (!bHit || h.distance < hitInfo.distance))
					{
						hitInfo = h;
						bHit = true;
					}
				}
			}
			return bHit;
		}
	}
}
