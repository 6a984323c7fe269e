// Stand-in for the engine's Transform: a parent/child hierarchy with local position, rotation and
// scale, and the world values composed from them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal List<Transform> m_vChildren = new List<Transform>();
		[NonSerialized] Vector3 m_vPosition, m_vScale = Vector3.one;
		[NonSerialized] Quaternion m_qRotation = Quaternion.identity;

		public Vector3 localPosition { get { return m_vPosition; } set { m_vPosition = value; } }
		public Quaternion localRotation { get { return m_qRotation; } set { m_qRotation = value; } }
		public Vector3 localScale { get { return m_vScale; } set { m_vScale = value; } }
		public Vector3 localEulerAngles
		{
			get { return m_qRotation.eulerAngles; }
			set { m_qRotation = Quaternion.Euler(value); }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				// Keeps the world position and rotation, as the engine does.
				Vector3 vPos = position;
				Quaternion qRot = rotation;
				// Only position and rotation are restored: the local scale stays as it was,
				// whereas Unity also adjusts it to keep the world scale.
				SetParentKeepLocal(value);
				position = vPos;
				rotation = qRot;
			}
		}
		internal void SetParentKeepLocal(Transform p)
		{
			if (m_Parent != null) m_Parent.m_vChildren.Remove(this);
			m_Parent = p;
			if (p != null) p.m_vChildren.Add(this);
			if (p != null) Engine.Wake(gameObject);
		}

		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
		public int childCount { get { return m_vChildren.Count; } }
		public Transform GetChild(int i) { return m_vChildren[i]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(m_vChildren).GetEnumerator(); }

		/// <summary>A child by name, or by a path of names; inactive children are found too.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string s in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.m_vChildren)
					if (c.name == s && !c.m_bDestroyed) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 position
		{
			get { return m_Parent == null ? m_vPosition : m_Parent.TransformPoint(m_vPosition); }
			set { m_vPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_qRotation : m_Parent.rotation * m_qRotation; }
			set { m_qRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_vScale : Vector3.Scale(m_Parent.lossyScale, m_vScale); }
		}
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_vPosition + m_qRotation * Vector3.Scale(m_vScale, p);
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			return Unscale(Quaternion.Inverse(m_qRotation) * (p - m_vPosition));
		}
		/// <summary>A world vector in local units, scale included.</summary>
		internal Vector3 InverseTransformVector(Vector3 v)
		{
			if (m_Parent != null) v = m_Parent.InverseTransformVector(v);
			return Unscale(Quaternion.Inverse(m_qRotation) * v);
		}
		Vector3 Unscale(Vector3 v)
		{
			return new Vector3(v.x / m_vScale.x, v.y / m_vScale.y, v.z / m_vScale.z);
		}
	}
}
