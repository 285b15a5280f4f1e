/*
 * Exercises the animation editor as the tool would, by registering annotation containers in
 * hkDataStore, posting selection, scrubber and config messages through hkMessagePump, and then
 * reading the editor's non-public controls by reflection. Each test builds its clip with MakeClip,
 * and the later assertions depend on its fixed annotation layout: "step" at 0.5 and 1.5, "hit" at
 * 1.0. The config and the container store are shared global state, so the constructor resets the
 * time units before every test. The helpers reach fields and OnMouseDown by name, so renaming
 * those members breaks the tests at run time rather than at compile time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using CustomControls;
using Havok;
using LanroRen;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// Drives hkAnimationEditor the way the tool does: containers in hkDataStore, messages through
    /// hkMessagePump, and reads what the editor's controls then hold.
    /// </summary>
    public class hkAnimationEditorTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test method, so every test starts with its own
        /// editor. The stores it reads stay shared.
        /// </summary>
        private hkAnimationEditor m_editor = new hkAnimationEditor();

        public hkAnimationEditorTests()
        {
            // Other tests switch the units to Frames, so this reset keeps the expected formats
            // such as "2.50" and "1.00" valid whatever ran before.
            hkDataStore.Config.SetValue("Playback.TimeDisplayUnits", "Seconds");
        }

        /// <summary>
        /// Registers a container whose one binding holds annotations "step" at 0.5, "hit" at 1.0
        /// on one track and "step" at 1.5 on another, and returns its clip.
        /// </summary>
        private static hkAnimation MakeClip(string file, float duration, hkaAnimatedReferenceFrame motion)
        {
            // The motion argument decides the sample row. Null is expected to show "None", a plain
            // reference frame "Unknown", and a default frame its sample count.
            hkaAnimation animation = new hkaAnimation { m_extractedMotion = motion };
            animation.m_annotationTracks.Add(Track(new[] { "step", "hit" }, new[] { 0.5f, 1.0f }));
            animation.m_annotationTracks.Add(Track(new[] { "step" }, new[] { 1.5f }));
            hkaAnimationContainer container = new hkaAnimationContainer();
            container.m_bindings.Add(new hkaAnimationBinding { m_animation = animation });
            // Assigning by key replaces any earlier container under the same file, so tests that
            // reuse "clips/walk.hkx" get fresh annotations.
            hkDataStore.AnimationContainers[file] = container;
            // TrackCount 4 and these two vectors are what produce the expected rows "4", "(0, 1,
            // 0)" and "(0, 0, 1)".
            return new hkAnimation { FullFileName = file, Duration = duration, TrackCount = 4, Up = new[] { 0f, 1f, 0f }, Forward = new[] { 0f, 0f, 1f } };
        }

        /// <summary>
        /// Texts and times are paired by index, so times must be at least as long as texts or the
        /// loop throws.
        /// </summary>
        private static hkaAnnotationTrack Track(string[] texts, float[] times)
        {
            hkaAnnotationTrack track = new hkaAnnotationTrack();
            for (int i = 0; i < texts.Length; i++)
            {
                track.m_annotations.Add(new hkaAnnotationTrack.Annotation { m_text = texts[i], m_time = times[i] });
            }
            return track;
        }

        private static hkaDefaultAnimatedReferenceFrame Samples(int count)
        {
            hkaDefaultAnimatedReferenceFrame frame = new hkaDefaultAnimatedReferenceFrame();
            // Repeat adds the same array reference count times, and only the count is checked. For
            // example, Samples(3) is expected to show "3".
            frame.m_referenceFrameSamples.AddRange(Enumerable.Repeat(new float[4], count));
            return frame;
        }

        private static T Field<T>(object owner, string name)
        {
            // Only fields declared on the runtime type are found, not private fields of a base
            // class. A wrong name makes GetField return null, and GetValue then throws.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Send(string message, object parm1)
        {
            hkMessagePump.Send(null, message, parm1, null, null);
        }

        private string[] Rows()
        {
            // Column 1 holds the property values, so a test sees only those, in row order.
            return Field<hkDataGridView>(m_editor, "propertiesDataGridView").Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[1].Value).ToArray();
        }

        private hkClipTimeline Timeline
        {
            get { return Field<hkClipTimeline>(m_editor, "hkEventTimeline"); }
        }

        private List<hkClipTimeline.TimelineWidget> Widgets(hkClipTimeline.WidgetDrawType type)
        {
            // Text widgets are treated as annotation markers and Image widgets as the current-time
            // bar; the remaining tests rely on this split.
            return Field<List<hkClipTimeline.TimelineWidget>>(Timeline, "m_widgets").Where(widget => widget.DrawType == type).ToList();
        }

        private float[] MarkerTimes()
        {
            // Sorting makes the assertions independent of the order in which the editor adds
            // markers.
            return Widgets(hkClipTimeline.WidgetDrawType.Text).Select(widget => widget.Value).OrderBy(time => time).ToArray();
        }

        private ListBox List(string name)
        {
            return Field<ListBox>(m_editor, name);
        }

        private string[] Items(string name)
        {
            return List(name).Items.Cast<string>().ToArray();
        }

        private void MouseDown(int x, int y)
        {
            // Invoking OnMouseDown through Control dispatches to the timeline's override and
            // raises the same handling as a left click at (x, y), without a real window message.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Timeline, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void SelectingAClipShowsItsProperties()
        {
            Send("SelectionChanged", MakeClip("clips/walk.hkx", 2.5f, Samples(3)));

            hkScratchPadBar bar = Field<hkScratchPadBar>(m_editor, "scratchPadBar");
            Assert.Equal("Animation Editor", bar.TitleString);
            Assert.Equal("walk.hkx", bar.NameTextBox.Text);
            Assert.True(bar.NameTextBox.ReadOnly);
            Assert.False(bar.NameTextBox.Enabled);
            // The expected row order is blend mode, duration to two decimals, track count, sample
            // count, up and forward.
            Assert.Equal(new[] { "Normal", "2.50", "4", "3", "(0, 1, 0)", "(0, 0, 1)" }, Rows());
            Assert.Null(Field<hkDataGridView>(m_editor, "propertiesDataGridView").CurrentCell);
            // Both the viewport width and the bounds widget are expected to equal the clip's
            // duration, 2.5.
            Assert.Equal(2.5f, Field<float>(Timeline, "m_viewportWidth"));
            Assert.Equal(2.5f, Field<hkClipTimeline.TimelineWidget>(Timeline, "m_boundsWidget").Value);

            hkAnimation run = MakeClip("clips/run.hkx", 1.0f, Samples(2));
            run.IsAdditive = true;
            Send("SelectionChanged", run);
            // A selection that is not a clip is expected to leave the previous clip in place, so
            // the run clip's name and rows remain.
            Send("SelectionChanged", "not a clip");
            Assert.Equal("run.hkx", bar.NameTextBox.Text);
            Assert.Equal(new[] { "Additive", "1.00", "4", "2" }, Rows().Take(4));
            Assert.Equal(1.0f, Field<float>(Timeline, "m_viewportWidth"));
        }

        [Fact]
        public void SampleRowTellsNoneUnknownAndError()
        {
            Send("SelectionChanged", MakeClip("clips/none.hkx", 1.0f, null));
            Assert.Equal("None", Rows()[3]);
            Send("SelectionChanged", MakeClip("clips/unknown.hkx", 1.0f, new hkaAnimatedReferenceFrame()));
            Assert.Equal("Unknown", Rows()[3]);

            // Replacing the container with one that has no binding should give "Error" and an
            // empty name list.
            hkAnimation unbound = MakeClip("clips/unbound.hkx", 1.0f, null);
            hkDataStore.AnimationContainers[unbound.FullFileName] = new hkaAnimationContainer();
            Send("SelectionChanged", unbound);
            Assert.Equal("Error", Rows()[3]);
            Assert.Empty(Items("annoNameListBox"));

            // This file was never registered. Up and Forward are supplied so the vector rows still
            // have values to format.
            Send("SelectionChanged", new hkAnimation { FullFileName = "clips/missing.hkx", Up = new float[3], Forward = new float[3] });
            Assert.Equal("Error", Rows()[3]);
        }

        [Fact]
        public void AnnotationNamesAreListedOnceWithNoMarkers()
        {
            Send("SelectionChanged", MakeClip("clips/walk.hkx", 2.5f, null));

            // "step" appears on both tracks but is expected once, in the order it is first met.
            Assert.Equal(new[] { "step", "hit" }, Items("annoNameListBox"));
            Assert.Empty(Items("annoTimesListBox"));
            Assert.Empty(MarkerTimes());
        }

        [Fact]
        public void PickingOneNameShowsItsTimesAndMarkers()
        {
            Send("SelectionChanged", MakeClip("clips/walk.hkx", 2.5f, null));

            List("annoNameListBox").SelectedItem = "step";

            // Selecting a name gathers its times from every track: 0.5 from the first and 1.5 from
            // the second.
            Assert.Equal(new[] { "0.50", "1.50" }, Items("annoTimesListBox"));
            Assert.Equal(new[] { 0.5f, 1.5f }, MarkerTimes());
        }

        [Fact]
        public void PickingSeveralNamesMarksEveryOccurrence()
        {
            Send("SelectionChanged", MakeClip("clips/walk.hkx", 2.5f, null));

            List("annoNameListBox").SetSelected(0, true);
            List("annoNameListBox").SetSelected(1, true);

            // With more than one name selected, the times list holds only a placeholder, while the
            // markers still cover every occurrence of both names.
            Assert.Equal(new[] { "Multiple Selected" }, Items("annoTimesListBox"));
            Assert.Equal(new[] { 0.5f, 1.0f, 1.5f }, MarkerTimes());
        }

        [Fact]
        public void ShowAllMarksEveryAnnotationUntilUnchecked()
        {
            Send("SelectionChanged", MakeClip("clips/walk.hkx", 2.5f, null));
            List("annoNameListBox").SelectedItem = "hit";
            CheckBox showAll = Field<CheckBox>(m_editor, "showAllAnnosCheckBox");

            showAll.Checked = true;
            Assert.Equal(new[] { 0.5f, 1.0f, 1.5f }, MarkerTimes());

            List("annoNameListBox").SetSelected(0, true);
            showAll.Checked = false;
            // After unchecking, the expected markers are only step's, 0.5 and 1.5.
            Assert.Equal(new[] { 0.5f, 1.5f }, MarkerTimes());
        }

        [Fact]
        public void EditorWithNoClipTakesConfigAndShowAll()
        {
            // Without any clip, loading config and checking show-all must add no markers and no
            // rows.
            Send("ConfigLoaded", null);
            Field<CheckBox>(m_editor, "showAllAnnosCheckBox").Checked = true;

            Assert.Empty(MarkerTimes());
            Assert.Empty(Rows());
        }

        [Fact]
        public void ScrubberMessagesMoveTheTimeBar()
        {
            Send("SelectionChanged", MakeClip("clips/walk.hkx", 2.5f, null));

            Send("ScrubberLocationChanged", 1.25f);
            // The scrubber moves a single time-bar widget instead of adding one per message.
            Assert.Equal(1.25f, Widgets(hkClipTimeline.WidgetDrawType.Image).Single().Value);
            Send("ScrubberLocationChanged", 2.0f);
            Assert.Equal("Current Time", Widgets(hkClipTimeline.WidgetDrawType.Image).Single().constPropName);
            Assert.Equal(2.0f, Widgets(hkClipTimeline.WidgetDrawType.Image).Single().Value);

            Send("SelectionChanged", MakeClip("clips/run.hkx", 1.0f, null));
            // A new selection is expected to clear the time bar until the next scrubber message
            // arrives.
            Assert.Empty(Widgets(hkClipTimeline.WidgetDrawType.Image));
            Send("ScrubberLocationChanged", 0.75f);
            Assert.Equal(0.75f, Widgets(hkClipTimeline.WidgetDrawType.Image).Single().Value);
        }

        [Fact]
        public void UnitsSwitchBetweenFramesAndSeconds()
        {
            Send("SelectionChanged", MakeClip("clips/walk.hkx", 2.5f, null));

            hkDataStore.Config.SetValue("Playback.TimeDisplayUnits", "Frames");
            Send("ConfigEdited", null);
            // In frames the duration is 2.5 s × 30 = 75, and the timeline switches to whole-number
            // time with a multiplier of 30.
            Assert.Equal("75", Rows()[1]);
            Assert.True(Timeline.UseIntegralTime);
            Assert.Equal(30.0f, Timeline.TimeMultiplier);

            Send("SelectionChanged", MakeClip("clips/run.hkx", 1.0f, null));
            // Later selections keep the frame units: 1.0 s × 30 gives "30".
            Assert.Equal("30", Rows()[1]);

            hkDataStore.Config.SetValue("Playback.TimeDisplayUnits", "Seconds");
            // ConfigLoaded is expected to re-read the units just as ConfigEdited does.
            Send("ConfigLoaded", null);
            Assert.Equal("1.00", Rows()[1]);
            Assert.False(Timeline.UseIntegralTime);
            Assert.Equal(1.0f, Timeline.TimeMultiplier);
        }

        [Fact]
        public void ClickingAMarkerSelectsItsNameAlone()
        {
            Send("SelectionChanged", MakeClip("clips/walk.hkx", 2.5f, null));
            List("annoNameListBox").SelectedItem = "step";
            Field<CheckBox>(m_editor, "showAllAnnosCheckBox").Checked = true;

            // A y of 25 at time 1.0 is expected to hit the "hit" marker shown by show-all. The
            // click replaces the selection with that name alone.
            MouseDown(Timeline.TimeToX(1.0f), 25);

            Assert.Equal(new[] { "hit" }, List("annoNameListBox").SelectedItems.Cast<string>());
            Assert.Equal(new[] { "1.00" }, Items("annoTimesListBox"));
        }

        [Fact]
        public void TimesSpanTheWidthAndClicksOffMarkersDoNothing()
        {
            Send("SelectionChanged", MakeClip("clips/walk.hkx", 2.5f, null));
            List("annoNameListBox").SelectedItem = "step";

            // TimeToX maps 0 to the duration linearly across the client width, so 1.25 of 2.5
            // lands at half width.
            Assert.Equal(0, Timeline.TimeToX(0.0f));
            Assert.Equal(Timeline.ClientSize.Width / 2, Timeline.TimeToX(1.25f));
            Assert.Equal(Timeline.ClientSize.Width, Timeline.TimeToX(2.5f));

            // Only "step" is selected here, so nothing is marked at 1.0. At step's time 0.5, a y
            // of 60 is expected to miss the marker, so the selection stays unchanged.
            MouseDown(Timeline.TimeToX(1.0f), 25);
            MouseDown(Timeline.TimeToX(0.5f), 60);
            Assert.Equal(new[] { "step" }, List("annoNameListBox").SelectedItems.Cast<string>());
            Assert.Equal(new[] { "0.50", "1.50" }, Items("annoTimesListBox"));
        }
    }
}
