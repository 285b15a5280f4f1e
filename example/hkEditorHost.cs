/*
 * The tool's part around the Animation Editor, in its shortest form: builds two sample clips with
 * the Havok stand-in, shows the editor beside a list of the clips, plays the shown clip on a timer,
 * moves playback where the editor asks, and switches the time units between seconds and frames.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Havok;

namespace LanroRen.Example
{
    public class hkEditorHost : Form
    {
        /// <summary>
        /// The clips to pick from; picking one shows it in the editor.
        /// </summary>
        private ListBox m_clipListBox = new ListBox();

        /// <summary>
        /// Shows times in frames when checked, in seconds otherwise.
        /// </summary>
        private CheckBox m_framesCheckBox = new CheckBox();

        /// <summary>
        /// Moves the playback time on.
        /// </summary>
        private Timer m_playbackTimer = new Timer();

        /// <summary>
        /// The playback time in seconds within the shown clip.
        /// </summary>
        private float m_playbackTime;

        [STAThread]
        public static void Main()
        {
            Application.Run(new hkEditorHost());
        }

        /// <summary>
        /// Builds the sample clips and the form, loads the settings and starts playback.
        /// </summary>
        public hkEditorHost()
        {
            Text = "Animation Editor";
            m_clipListBox.SetBounds(5, 5, 100, 290);
            m_clipListBox.Items.Add(MakeClip("clips/walk.hkx", 2.5f, new[] { "footstep", "sound", "footstep" }, new[] { 0.4f, 1.0f, 1.65f }));
            m_clipListBox.Items.Add(MakeClip("clips/jump.hkx", 1.2f, new[] { "takeoff", "land", "sound" }, new[] { 0.3f, 0.9f, 1.0f }));
            m_clipListBox.SelectedIndexChanged += ClipListBox_SelectedIndexChanged;
            m_framesCheckBox.Text = "Frames";
            m_framesCheckBox.SetBounds(5, 300, 100, 20);
            m_framesCheckBox.CheckedChanged += FramesCheckBox_CheckedChanged;
            Controls.Add(m_clipListBox);
            Controls.Add(m_framesCheckBox);
            hkAnimationEditor editor = new hkAnimationEditor { Location = new Point(110, 5) };
            Controls.Add(editor);
            ClientSize = new Size(editor.Right + 5, editor.Bottom + 5);

            hkMessagePump.AddReceiver(OnMessage);
            hkMessagePump.Send(this, "ConfigLoaded", null, null, null);

            m_playbackTimer.Interval = 40;
            m_playbackTimer.Tick += PlaybackTimer_Tick;
            m_playbackTimer.Start();
        }

        /// <summary>
        /// Registers a container whose one binding holds an animation with extracted motion at 30
        /// samples a second and the annotations, spread over two tracks, and returns its clip.
        /// </summary>
        private static hkAnimation MakeClip(string file, float duration, string[] names, float[] times)
        {
            hkaDefaultAnimatedReferenceFrame motion = new hkaDefaultAnimatedReferenceFrame();
            motion.m_referenceFrameSamples.AddRange(Enumerable.Range(0, (int)(duration * 30) + 1).Select(i => new[] { 0.0f, 0.0f, i / 30.0f, 0.0f }));
            hkaAnimation animation = new hkaAnimation { m_extractedMotion = motion };
            animation.m_annotationTracks.Add(new hkaAnnotationTrack());
            animation.m_annotationTracks.Add(new hkaAnnotationTrack());
            for (int i = 0; i < names.Length; i++)
            {
                animation.m_annotationTracks[i % 2].m_annotations.Add(new hkaAnnotationTrack.Annotation { m_text = names[i], m_time = times[i] });
            }
            hkaAnimationContainer container = new hkaAnimationContainer();
            container.m_bindings.Add(new hkaAnimationBinding { m_animation = animation });
            hkDataStore.AnimationContainers[file] = container;
            return new hkAnimation { FullFileName = file, Duration = duration, TrackCount = 2, Up = new[] { 0.0f, 1.0f, 0.0f }, Forward = new[] { 0.0f, 0.0f, 1.0f } };
        }

        /// <summary>
        /// Shows the picked clip in the editor and plays it from the start.
        /// </summary>
        private void ClipListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_playbackTime = 0.0f;
            hkMessagePump.Send(this, "SelectionChanged", m_clipListBox.SelectedItem, null, null);
        }

        /// <summary>
        /// Stores the chosen time units and tells the panes.
        /// </summary>
        private void FramesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            hkDataStore.Config.SetValue("Playback.TimeDisplayUnits", m_framesCheckBox.Checked ? "Frames" : "Seconds");
            hkMessagePump.Send(this, "ConfigEdited", null, null, null);
        }

        /// <summary>
        /// Moves playback on by the timer's interval, looping over the shown clip.
        /// </summary>
        private void PlaybackTimer_Tick(object sender, EventArgs e)
        {
            hkAnimation clip = m_clipListBox.SelectedItem as hkAnimation;
            if (clip != null)
            {
                m_playbackTime = (m_playbackTime + m_playbackTimer.Interval / 1000.0f) % clip.Duration;
                hkMessagePump.Send(this, "ScrubberLocationChanged", m_playbackTime, null, null);
            }
        }

        /// <summary>
        /// Moves playback to the time the editor asks for with "SetAnimationToTime".
        /// </summary>
        private object OnMessage(object sender, string message, object parm1, object parm2, object parm3)
        {
            if (message == "SetAnimationToTime")
            {
                m_playbackTime = (float)parm1;
            }
            return null;
        }
    }
}
