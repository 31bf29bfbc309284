// Stand-in for Unity's UI: canvases, rect transforms, graphics, text, images and buttons keep their
// state (text, colour, sprite, fill, interactable, click listeners) and draw nothing; a graphic still
// builds its mesh when it changes, as the canvas would before drawing.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public float scaleFactor = 1f;

		public bool isRootCanvas
		{
			get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
		}

		/// <summary>An overlay root canvas lies over the screen, one world unit a pixel at scale 1.</summary>
		internal void Fit()
		{
			if (renderMode != RenderMode.ScreenSpaceOverlay || !isRootCanvas)
				return;
			Vector2 pivot = ((RectTransform)transform).pivot;
			transform.position = new Vector3(Screen.width * pivot.x, Screen.height * pivot.y, 0f);
			transform.rotation = Quaternion.identity;
			transform.localScale = Vector3.one * scaleFactor;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		/// <summary>A screen-space root canvas covers the screen; other rects stretch between their
		/// anchors in the parent's rect, plus sizeDelta.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta;
				Canvas canvas = GetComponent<Canvas>();
				var p = parent as RectTransform;
				if (canvas != null && canvas.renderMode != RenderMode.WorldSpace && canvas.isRootCanvas)
					size = new Vector2(Screen.width, Screen.height) / canvas.scaleFactor;
				else if (p != null)
					size += Vector2.Scale(anchorMax - anchorMin, p.rect.size);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		/// <summary>Bottom-left, top-left, top-right and bottom-right corners of the rect in world space.</summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Canvas[] canvases = GetComponentsInParent<Canvas>(true);
			if (canvases.Length > 0)
				canvases[canvases.Length - 1].Fit();
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<Vector3> positions = new List<Vector3>();
		readonly List<Color32> colors = new List<Color32>();
		readonly List<Vector2> uv0 = new List<Vector2>();
		readonly List<Vector2> uv1 = new List<Vector2>();
		readonly List<int> indices = new List<int>();

		public void Clear()
		{
			positions.Clear();
			colors.Clear();
			uv0.Clear();
			uv1.Clear();
			indices.Clear();
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			AddVert(position, color, uv0, Vector2.zero, Vector3.back, new Vector4(1f, 0f, 0f, -1f));
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
		{
			positions.Add(position);
			colors.Add(color);
			this.uv0.Add(uv0);
			this.uv1.Add(uv1);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			indices.Add(idx0);
			indices.Add(idx1);
			indices.Add(idx2);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		Color graphicColor = Color.white;
		bool dirty = true;
		readonly VertexHelper mesh = new VertexHelper();

		public virtual Color color
		{
			get { return graphicColor; }
			set { graphicColor = value; SetVerticesDirty(); }
		}

		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetVerticesDirty()
		{
			dirty = true;
		}

		public Rect GetPixelAdjustedRect()
		{
			return rectTransform != null ? rectTransform.rect : new Rect();
		}

		/// <summary>A quad over the rect in the graphic's colour.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		/// <summary>Rebuilds the mesh of a changed graphic under a canvas, once per frame.</summary>
		void LateUpdate()
		{
			if (dirty && canvas != null)
			{
				dirty = false;
				OnPopulateMesh(mesh);
			}
		}
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		string value = "";

		public virtual string text
		{
			get { return value; }
			set { this.value = value ?? ""; SetVerticesDirty(); }
		}

		/// <summary>No font is loaded, so no glyphs are laid out.</summary>
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}

	public class Image : MaskableGraphic
	{
		Sprite imageSprite;
		float fill = 1f;
		bool keepAspect;

		public Sprite sprite
		{
			get { return imageSprite; }
			set { imageSprite = value; SetVerticesDirty(); }
		}

		public Sprite overrideSprite
		{
			get { return imageSprite; }
		}

		public float fillAmount
		{
			get { return fill; }
			set { fill = Mathf.Clamp01(value); SetVerticesDirty(); }
		}

		public bool preserveAspect
		{
			get { return keepAspect; }
			set { keepAspect = value; SetVerticesDirty(); }
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;

		public virtual bool IsInteractable()
		{
			return interactable;
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

		/// <summary>A click reaches the listeners only on an active, enabled and interactable button.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable())
				onClick.Invoke();
		}
	}
}
