// A plain stand-in for Unity's Collider: Raycast tests an axis-aligned box, the bounds of the Renderer beside it (else the transform's position and scale).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		/// <summary>
		/// Here bounds comes from a Renderer on the same object, or else the transform; in Unity it
		/// is the collider's own world-space box.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Renderer renderer = GetComponent<Renderer>();
				if (renderer != null)
					return renderer.bounds;
				return new Bounds(transform.position, transform.lossyScale);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Bounds b = bounds;
			Vector3 lo = b.min, hi = b.max;
			Vector3 o = ray.origin, d = ray.direction;
			float tMin = 0f, tMax = maxDistance;
			if (!Slab(o.x, d.x, lo.x, hi.x, ref tMin, ref tMax)
				|| !Slab(o.y, d.y, lo.y, hi.y, ref tMin, ref tMax)
				|| !Slab(o.z, d.z, lo.z, hi.z, ref tMin, ref tMax))
				return false;
			hitInfo = new RaycastHit(ray.GetPoint(tMin), tMin, this);
			return true;
		}

		private static bool Slab(float o, float d, float lo, float hi, ref float tMin, ref float tMax)
		{
			if (Math.Abs(d) < 1E-12f)
				return o >= lo && o <= hi;
			float t1 = (lo - o) / d;
			float t2 = (hi - o) / d;
			if (t1 > t2)
			{
				float t = t1;
				t1 = t2;
				t2 = t;
			}
			if (t1 > tMin)
				tMin = t1;
			if (t2 < tMax)
				tMax = t2;
			return tMin <= tMax;
		}
	}
}
