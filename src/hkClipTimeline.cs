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
    }
}
