// Stand-in for Unity's UI (UnityEngine.UI), as the data the game's scripts read and write, plus
// the grid layout that places a grid's children, and CrossPlatformInput's axes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class TextGenerator
    {
        internal Text owner;
        public void Invalidate() { }
        /// <summary>The size the text is drawn at, in screen pixels.</summary>
        public int fontSizeUsedForBestFit => (int)(owner.fontSize * (owner.GetComponentInParent<Canvas>()?.scaleFactor ?? 1));
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        /// <summary>
        /// Each read builds a new generator in this stub, unlike Unity, where a Text keeps one
        /// cached generator.
        /// </summary>
        public TextGenerator cachedTextGenerator => new TextGenerator { owner = this };
    }
    public class Image : Graphic { public Sprite sprite; }
    public class RawImage : Graphic { public Texture texture; }

    public class Selectable : Behaviour { public bool interactable = true; }
    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get => _isOn; set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
    }
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float _value;
        public float minValue = 0, maxValue = 1;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value { get => _value; set { float v = Mathf.Clamp(value, minValue, maxValue); if (_value == v) return; _value = v; onValueChanged.Invoke(v); } }
    }
    public class InputField : Selectable { public string text = ""; }
    public class LayoutElement : Behaviour { public float minHeight; }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    /// <summary>Places its active children in cells, as Unity's layout does each frame.</summary>
    public class GridLayoutGroup : Behaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public RectOffset padding = new RectOffset();
        public Constraint constraint;
        public int constraintCount = 2;

        internal static void LayoutAll()
        {
            foreach (GridLayoutGroup g in Object.FindObjectsOfType<GridLayoutGroup>()) if (g.enabled) g.Layout();
        }
        /// <summary>
        /// This stub always fills cells from the upper-left corner. It has no start corner, start
        /// axis or child alignment, which Unity's GridLayoutGroup offers.
        /// </summary>
        void Layout()
        {
            var r = ((RectTransform)transform).rect;
            var kids = transform.children.Where(c => c.gameObject.activeSelf).ToList();
            int per = constraint == Constraint.Flexible
                ? Math.Max(1, (int)((r.width - padding.left - padding.right + spacing.x) / (cellSize.x + spacing.x)))
                : Math.Max(1, constraintCount);
            for (int i = 0; i < kids.Count; i++)
            {
                int col = constraint == Constraint.FixedRowCount ? i / per : i % per;
                int row = constraint == Constraint.FixedRowCount ? i % per : i / per;
                var k = (RectTransform)kids[i];
                k.sizeDelta = cellSize;
                k.anchoredPosition = new Vector2(r.x + padding.left + col * (cellSize.x + spacing.x) + cellSize.x / 2,
                    r.y + r.height - padding.top - row * (cellSize.y + spacing.y) - cellSize.y / 2);
            }
        }
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>Axes a host sets (the on-screen joystick).</summary>
    public static class CrossPlatformInputManager
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
    }
}
