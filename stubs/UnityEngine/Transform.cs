// Stand-in for Unity's engine API (UnityEngine): Transform - the hierarchy, and positions and scales through it (rotation is stored only).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 local_position;
		Vector3 local_scale = Vector3.one;
		Vector3 euler;
		Transform parent_t;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition
		{
			get { return local_position; }
			set { local_position = value; }
		}

		public Vector3 localScale
		{
			get { return local_scale; }
			set { local_scale = value; }
		}

		// world position = parent.position + parent.lossyScale * localPosition (componentwise)
		public Vector3 position
		{
			get { return parent_t is null ? local_position : parent_t.position + Mul(parent_t.lossyScale, local_position); }
			set { local_position = parent_t is null ? value : Div(value - parent_t.position, parent_t.lossyScale); }
		}

		public Vector3 lossyScale => parent_t is null ? local_scale : Mul(parent_t.lossyScale, local_scale);

		public Vector3 eulerAngles => euler;

		// Setting it keeps the world position, as Unity does.
		public Transform parent
		{
			get { return parent_t; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parent_t))
			{
				return;
			}
			Vector3 world_position = position;
			Vector3 world_scale = lossyScale;
			Detach();
			parent_t = parent;
			if (!(parent is null))
			{
				parent.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = world_position;
				local_scale = parent is null ? world_scale : Div(world_scale, parent.lossyScale);
			}
		}

		internal void Detach()
		{
			if (!(parent_t is null))
			{
				parent_t.children.Remove(this);
				parent_t = null;
			}
		}

		internal void CopyLocal(Transform t)
		{
			local_position = t.local_position;
			local_scale = t.local_scale;
			euler = t.euler;
		}

		// A direct child, active or not.
		public Transform Find(string name)
		{
			// Compares the whole name with each child's name, so a name holding '/' finds nothing
			// here, whereas Unity reads it as a path down the hierarchy.
			foreach (Transform child in children)
			{
				if (child.name == name)
				{
					return child;
				}
			}
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			// Adds each angle to the stored Euler angle; Unity instead composes the turn with the
			// current rotation, which can give other Euler angles once more than one axis is
			// involved.
			euler = new Vector3(Wrap(euler.x + xAngle), Wrap(euler.y + yAngle), Wrap(euler.z + zAngle));
		}

		// Turns +z towards the target.
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			double yaw = Math.Atan2(d.x, d.z) * 180.0 / Math.PI;
			double pitch = -Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180.0 / Math.PI;
			euler = new Vector3(Wrap((float)pitch), Wrap((float)yaw), 0f);
		}

		static float Wrap(float angle)
		{
			angle %= 360f;
			return (angle < 0f ? angle + 360f : angle) + 0f;
		}

		static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
		}
	}
}
