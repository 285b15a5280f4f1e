using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// A timeline of a clip: markers (widgets) at times in seconds, across a viewport of a given
    /// span of seconds.
    /// </summary>
    public class hkClipTimeline : UserControl
    {
        /// <summary>
        /// How a widget is drawn: an image (or a filled bar), or a marker with its name.
        /// </summary>
        public enum WidgetDrawType
        {
            Image,
            Text
        }

        /// <summary>
        /// A marker at a time on the timeline.
        /// </summary>
        public class TimelineWidget
        {
            /// <summary>
            /// The earliest time the widget may stand at.
            /// </summary>
            public float realMin = 0.0f;

            /// <summary>
            /// The latest time the widget may stand at.
            /// </summary>
            public float realMax = float.MaxValue;

            /// <summary>
            /// The name the widget stands for.
            /// </summary>
            public string constPropName;

            /// <summary>
            /// How the widget is drawn.
            /// </summary>
            public WidgetDrawType DrawType;

            /// <summary>
            /// The widget's area, relative to its time's point on the ruler line.
            /// </summary>
            public Rectangle Rectangle;

            /// <summary>
            /// The image of an Image widget, or null for a filled bar.
            /// </summary>
            public Image Image;

            /// <summary>
            /// The widget's time in seconds.
            /// </summary>
            private float m_value;

            /// <summary>
            /// The widget's time in seconds, kept between realMin and realMax.
            /// </summary>
            public float Value
            {
                get { return m_value; }
                set { m_value = Math.Min(realMax, Math.Max(realMin, value)); }
            }
        }

        /// <summary>
        /// The widgets added with HookupImmovableWidgetMarker, drawn in this order.
        /// </summary>
        private List<TimelineWidget> m_widgets = new List<TimelineWidget>();

        /// <summary>
        /// The crop marker at the end of the clip; widget clearing leaves it in place.
        /// </summary>
        private TimelineWidget m_boundsWidget = new TimelineWidget { constPropName = "AnimationBounds" };

        /// <summary>
        /// The span of seconds shown across the control.
        /// </summary>
        private float m_viewportWidth = 1.0f;

        /// <summary>
        /// The span of seconds the viewport is given for the shown clip.
        /// </summary>
        private float m_defaultViewportWidth = 1.0f;

        /// <summary>
        /// Called with a widget that the mouse was pressed on.
        /// </summary>
        public Action<hkClipTimeline, TimelineWidget> applyingImmovableSelectionCallback;

        /// <summary>
        /// When true, the AnimationBounds crop marker is drawn.
        /// </summary>
        public bool showCropMarkers = true;

        /// <summary>
        /// When true, a widget's tooltip adds its time to its name.
        /// </summary>
        public bool useExtendedTooltips;

        /// <summary>
        /// Shown times are seconds times this: 1 for seconds, samples per second for frames.
        /// </summary>
        public float TimeMultiplier { get; set; } = 1.0f;

        /// <summary>
        /// When true, shown times are whole numbers (frames).
        /// </summary>
        public bool UseIntegralTime { get; set; }

        /// <summary>
        /// The y of the ruler line; widgets are placed relative to their time's point on it.
        /// </summary>
        private int m_rulerLine = 30;

        /// <summary>
        /// The number of intervals between the ruler's labelled ticks.
        /// </summary>
        private int m_tickCount = 5;

        /// <summary>
        /// Shows the name of the widget under the mouse.
        /// </summary>
        private ToolTip m_toolTip = new ToolTip();

        /// <summary>
        /// Redraws the whole timeline, without flicker, when it is resized.
        /// </summary>
        public hkClipTimeline()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        /// <summary>
        /// Adds a widget that the mouse can't drag, at value seconds, and returns it.
        /// </summary>
        public TimelineWidget HookupImmovableWidgetMarker(WidgetDrawType type, Image image, Rectangle rectangle, string name, float value)
        {
            TimelineWidget widget = new TimelineWidget { DrawType = type, Image = image, Rectangle = rectangle, constPropName = name, Value = value };
            m_widgets.Add(widget);
            return widget;
        }

        /// <summary>
        /// Removes the widgets drawn as type.
        /// </summary>
        public void ClearWidgets(WidgetDrawType type)
        {
            m_widgets.RemoveAll(widget => widget.DrawType == type);
        }

        /// <summary>
        /// Moves the widgets named name, the AnimationBounds crop marker among them, to value
        /// seconds, and redraws when redraw is true.
        /// </summary>
        public void UpdateTimelineWidget(string name, float value, bool redraw)
        {
            foreach (TimelineWidget widget in m_widgets.Concat(new[] { m_boundsWidget }).Where(widget => widget.constPropName == name))
            {
                widget.Value = value;
            }
            if (redraw)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Sets the span of seconds shown across the control.
        /// </summary>
        public void setViewportGraphspaceWidth(float width)
        {
            m_viewportWidth = width;
        }

        /// <summary>
        /// Sets the span of seconds the viewport is given for the shown clip.
        /// </summary>
        public void setDefaultViewportGraphspaceWidth(float width)
        {
            m_defaultViewportWidth = width;
        }

        /// <summary>
        /// Returns the x of a time in seconds: 0 at the left edge, the viewport's span across the
        /// control's width.
        /// </summary>
        public int TimeToX(float seconds)
        {
            return (int)(seconds / m_viewportWidth * ClientSize.Width);
        }

        /// <summary>
        /// Returns a time in seconds as the ruler shows it: times TimeMultiplier, and a whole
        /// number with UseIntegralTime, else with two decimals.
        /// </summary>
        private string FormatTime(float seconds)
        {
            float shown = seconds * TimeMultiplier;
            return UseIntegralTime ? Math.Round(shown).ToString() : shown.ToString("0.00");
        }

        /// <summary>
        /// Returns the widget's Rectangle placed at its time's point on the ruler line.
        /// </summary>
        private Rectangle WidgetArea(TimelineWidget widget)
        {
            Rectangle area = widget.Rectangle;
            area.Offset(TimeToX(widget.Value), m_rulerLine);
            return area;
        }

        /// <summary>
        /// Returns the topmost (last drawn) widget under the point, or null.
        /// </summary>
        private TimelineWidget WidgetAt(Point point)
        {
            return m_widgets.LastOrDefault(widget => WidgetArea(widget).Contains(point));
        }

        /// <summary>
        /// Draws the ruler with its labelled ticks, the crop marker when showCropMarkers is set,
        /// then the widgets: an Image widget as its Image or a filled bar, a Text widget as a
        /// marker with its name beside it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            using (Pen rulerPen = new Pen(ForeColor))
            {
                graphics.DrawLine(rulerPen, 0, m_rulerLine, ClientSize.Width, m_rulerLine);
                for (int i = 0; i <= m_tickCount; i++)
                {
                    float time = m_viewportWidth * i / m_tickCount;
                    int x = TimeToX(time);
                    string label = FormatTime(time);
                    graphics.DrawLine(rulerPen, x, m_rulerLine - 5, x, m_rulerLine);
                    graphics.DrawString(label, Font, Brushes.Black, Math.Min(x, ClientSize.Width - graphics.MeasureString(label, Font).Width), 0);
                }
            }
            if (showCropMarkers)
            {
                int x = TimeToX(m_boundsWidget.Value);
                graphics.DrawLine(Pens.DarkRed, x, 0, x, ClientSize.Height);
            }
            foreach (TimelineWidget widget in m_widgets)
            {
                Rectangle area = WidgetArea(widget);
                if (widget.DrawType == WidgetDrawType.Text)
                {
                    graphics.FillRectangle(Brushes.RoyalBlue, area);
                    graphics.DrawString(widget.constPropName, Font, Brushes.Black, area.Right + 1, area.Top);
                }
                else if (widget.Image != null)
                {
                    graphics.DrawImage(widget.Image, area);
                }
                else
                {
                    graphics.FillRectangle(Brushes.Red, area);
                }
            }
        }

        /// <summary>
        /// Shows the name of the widget under the mouse as a tooltip, with its time when
        /// useExtendedTooltips is set.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            TimelineWidget widget = WidgetAt(e.Location);
            string tip = widget == null ? "" : widget.constPropName + (useExtendedTooltips ? " " + FormatTime(widget.Value) : "");
            if (m_toolTip.GetToolTip(this) != tip)
            {
                m_toolTip.SetToolTip(this, tip);
            }
        }

        /// <summary>
        /// Calls applyingImmovableSelectionCallback with the topmost widget under the mouse, while
        /// the button is still held. Nothing happens off the widgets.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            TimelineWidget widget = WidgetAt(e.Location);
            if (widget != null)
            {
                applyingImmovableSelectionCallback?.Invoke(this, widget);
            }
        }
    }
}
