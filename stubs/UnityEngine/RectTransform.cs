// Stand-in for the Unity engine (headless): RectTransform (anchors, pivot, sizeDelta, anchoredPosition, rect).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

		internal Vector2 ap, aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), pv = new Vector2(0.5f, 0.5f), sd = new Vector2(100f, 100f);
		internal RectTransform() { }

		Vector2 ParentSize => _parent is RectTransform p ? p.rect.size : Vector2.zero;
		Vector2 AnchorRef
		{
			get
			{
				if (_parent is not RectTransform p) return Vector2.zero;
				Rect r = p.rect;
				var a = aMin + Vector2.Scale(aMax - aMin, pv);
				return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
			}
		}
		internal override Vector3 LP
		{
			get { var a = AnchorRef + ap; return new Vector3(a.x, a.y, lp.z); }
			set { ap = new Vector2(value.x, value.y) - AnchorRef; lp = value; }
		}

		public Vector2 anchoredPosition { get => ap; set => ap = value; }
		public Vector3 anchoredPosition3D { get => new Vector3(ap.x, ap.y, lp.z); set { ap = new Vector2(value.x, value.y); lp.z = value.z; } }
		public Vector2 sizeDelta { get => sd; set => sd = value; }
		public Vector2 anchorMin { get => aMin; set => aMin = value; }
		public Vector2 anchorMax { get => aMax; set => aMax = value; }
		public Vector2 pivot { get => pv; set => pv = value; }
		public Rect rect
		{
			get
			{
				var s = sd + Vector2.Scale(ParentSize, aMax - aMin);
				return new Rect(-pv.x * s.x, -pv.y * s.y, s.x, s.y);
			}
		}
		public Vector2 offsetMin
		{
			get => ap - Vector2.Scale(sd, pv);
			set { var o = value - offsetMin; sd -= o; ap += Vector2.Scale(o, Vector2.one - pv); }
		}
		public Vector2 offsetMax
		{
			get => ap + Vector2.Scale(sd, Vector2.one - pv);
			set { var o = value - offsetMax; sd += o; ap += Vector2.Scale(o, pv); }
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			sd[i] = size - ParentSize[i] * (aMax[i] - aMin[i]);
		}
		/// <summary>
		/// A null array, or one shorter than four, throws here. Unity logs an error and returns
		/// instead.
		/// </summary>
		public void GetLocalCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin, 0f); corners[1] = new Vector3(r.xMin, r.yMax, 0f);
			corners[2] = new Vector3(r.xMax, r.yMax, 0f); corners[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			GetLocalCorners(corners);
			for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
		}
	}
}
