/*
 * Shows one animation's properties, annotation names and annotation markers, and keeps a playback
 * time bar on a timeline. The constructor registers OnMessage with the message pump and passes
 * Populate twice to the base Init. Populate rebuilds the property grid, the name list and the
 * timeline, and resets the time bar. Scrubber messages create or move that bar, and config
 * messages switch the timeline and the duration row between frames and seconds. The name list and
 * the show-all checkbox decide which Text markers are drawn. Clicking a marker selects its name,
 * and a right-click also sends SetAnimationToTime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using LanroRen;
using Havok;

namespace LanroRen
{
    public class hkAnimationEditor : hkScratchPadBase
    {
        private System.ComponentModel.IContainer components = null;
        private hkScratchPadBar scratchPadBar;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox4;
        private CustomControls.hkDataGridView propertiesDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox annoNameListBox;
        private System.Windows.Forms.ListBox annoTimesListBox;
        private System.Windows.Forms.CheckBox showAllAnnosCheckBox;
        private System.Windows.Forms.Panel panel2;
        private hkClipTimeline hkEventTimeline;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Vertical playback bar, an Image widget. Null means it doesn't exist yet. Populate clears
        /// the Image widgets and sets this to null, so the next ScrubberLocationChanged message
        /// builds a new bar.
        /// </summary>
        private hkClipTimeline.TimelineWidget m_VerticalTimeBar;

        /// <summary>
        /// Standard designer disposal. components stays null unless the designer creates it, so the
        /// null check is needed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls added to a container later are docked first. scratchPadBar, added last, takes
        /// the top edge, panel1 with the timeline docks under it, and panel2 fills the rest. The
        /// name list allows several names to be selected, while the times list allows none and is
        /// display only.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.scratchPadBar = new hkScratchPadBar();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.propertiesDataGridView = new CustomControls.hkDataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.annoNameListBox = new System.Windows.Forms.ListBox();
            this.annoTimesListBox = new System.Windows.Forms.ListBox();
            this.showAllAnnosCheckBox = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.hkEventTimeline = new hkClipTimeline();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.propertiesDataGridView)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // scratchPadBar
            // 
            this.scratchPadBar.BackColor = System.Drawing.Color.FromArgb(225, 225, 225);
            this.scratchPadBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.scratchPadBar.Location = new System.Drawing.Point(0, 0);
            this.scratchPadBar.Name = "scratchPadBar";
            this.scratchPadBar.Size = new System.Drawing.Size(800, 45);
            this.scratchPadBar.TabIndex = 116;
            this.scratchPadBar.TitleString = "Animation Editor";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.FromArgb(0, 70, 213);
            this.label1.Location = new System.Drawing.Point(7, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 13);
            this.label1.TabIndex = 117;
            this.label1.Text = "Properties";
            // 
            // groupBox4
            // 
            this.groupBox4.Location = new System.Drawing.Point(67, 10);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(193, 8);
            this.groupBox4.TabIndex = 118;
            this.groupBox4.TabStop = false;
            // 
            // propertiesDataGridView
            // 
            this.propertiesDataGridView.AllowUserToAddRows = false;
            this.propertiesDataGridView.AllowUserToDeleteRows = false;
            this.propertiesDataGridView.AllowUserToResizeColumns = false;
            this.propertiesDataGridView.AllowUserToResizeRows = false;
            this.propertiesDataGridView.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(245, 245, 245);
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.propertiesDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.propertiesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.propertiesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.valueColumn});
            this.propertiesDataGridView.Enabled = false;
            this.propertiesDataGridView.EnableHeadersVisualStyles = false;
            this.propertiesDataGridView.FixLastColumnOnFirstShow = true;
            this.propertiesDataGridView.Location = new System.Drawing.Point(10, 26);
            this.propertiesDataGridView.MultiSelect = false;
            this.propertiesDataGridView.Name = "propertiesDataGridView";
            this.propertiesDataGridView.ReadOnly = true;
            this.propertiesDataGridView.RowHeadersVisible = false;
            this.propertiesDataGridView.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.propertiesDataGridView.ShowEditingIcon = false;
            this.propertiesDataGridView.Size = new System.Drawing.Size(250, 152);
            this.propertiesDataGridView.TabIndex = 119;
            this.propertiesDataGridView.UseDummyScrollbar = false;
            // 
            // nameColumn
            // 
            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.nameColumn.HeaderText = "Name";
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // valueColumn
            // 
            this.valueColumn.HeaderText = "Value";
            this.valueColumn.Name = "valueColumn";
            this.valueColumn.ReadOnly = true;
            this.valueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(375, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(415, 8);
            this.groupBox1.TabIndex = 120;
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.FromArgb(0, 70, 213);
            this.label2.Location = new System.Drawing.Point(266, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(102, 13);
            this.label2.TabIndex = 119;
            this.label2.Text = "Annotations / Times";
            // 
            // annoNameListBox
            // 
            this.annoNameListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.annoNameListBox.FormattingEnabled = true;
            this.annoNameListBox.Location = new System.Drawing.Point(269, 26);
            this.annoNameListBox.Name = "annoNameListBox";
            this.annoNameListBox.ScrollAlwaysVisible = true;
            this.annoNameListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.annoNameListBox.Size = new System.Drawing.Size(211, 147);
            this.annoNameListBox.TabIndex = 121;
            this.annoNameListBox.SelectedIndexChanged += new System.EventHandler(this.annoNameListBox_SelectedIndexChanged);
            // 
            // annoTimesListBox
            // 
            this.annoTimesListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.annoTimesListBox.FormattingEnabled = true;
            this.annoTimesListBox.Location = new System.Drawing.Point(479, 26);
            this.annoTimesListBox.Name = "annoTimesListBox";
            this.annoTimesListBox.ScrollAlwaysVisible = true;
            this.annoTimesListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.annoTimesListBox.Size = new System.Drawing.Size(123, 147);
            this.annoTimesListBox.TabIndex = 122;
            // 
            // showAllAnnosCheckBox
            // 
            this.showAllAnnosCheckBox.AutoSize = true;
            this.showAllAnnosCheckBox.Location = new System.Drawing.Point(612, 27);
            this.showAllAnnosCheckBox.Name = "showAllAnnosCheckBox";
            this.showAllAnnosCheckBox.Size = new System.Drawing.Size(185, 17);
            this.showAllAnnosCheckBox.TabIndex = 124;
            this.showAllAnnosCheckBox.Text = "Show All Annotations On Timeline";
            this.showAllAnnosCheckBox.UseVisualStyleBackColor = true;
            this.showAllAnnosCheckBox.CheckedChanged += new System.EventHandler(this.showAllAnnosCheckBox_CheckedChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Controls.Add(this.annoTimesListBox);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.annoNameListBox);
            this.panel2.Controls.Add(this.groupBox4);
            this.panel2.Controls.Add(this.showAllAnnosCheckBox);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.propertiesDataGridView);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 132);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(800, 188);
            this.panel2.TabIndex = 6003;
            // 
            // hkEventTimeline
            // 
            this.hkEventTimeline.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hkEventTimeline.AutoSize = true;
            this.hkEventTimeline.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.hkEventTimeline.ForeColor = System.Drawing.SystemColors.ButtonShadow;
            this.hkEventTimeline.Location = new System.Drawing.Point(10, 3);
            this.hkEventTimeline.Name = "hkEventTimeline";
            this.hkEventTimeline.Size = new System.Drawing.Size(780, 81);
            this.hkEventTimeline.TabIndex = 6002;
            this.hkEventTimeline.TimeMultiplier = 1F;
            this.hkEventTimeline.UseIntegralTime = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.hkEventTimeline);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 45);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 87);
            this.panel1.TabIndex = 123;
            // 
            // hkAnimationEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(800, 320);
            this.BackColor = System.Drawing.Color.FromArgb(225, 225, 225);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.scratchPadBar);
            this.Name = "hkAnimationEditor";
            this.Size = new System.Drawing.Size(800, 320);
            ((System.ComponentModel.ISupportInitialize)(this.propertiesDataGridView)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        public hkAnimationEditor()
        {
            InitializeComponent();

            hkMessagePump.AddReceiver(OnMessage);
            
            Init(typeof(hkAnimation), scratchPadBar, Populate, Populate);
        }

        protected hkAnimation GetAnimation()
        {
            // Gives null when the referenced object is not an hkAnimation, because of the 'as'
            // cast.
            return m_nodeRef.QuickDeref(0) as hkAnimation;
        }

        /// <summary>
        /// Expects GetAnimation to return an animation, since anim is used without a null check.
        /// The grid rows must stay in this order: UpdateAnimationDuration rewrites row 1 by its
        /// index.
        /// </summary>
        protected void Populate()
        {
            propertiesDataGridView.ClearAll();

            annoNameListBox.Items.Clear();
            annoTimesListBox.Items.Clear();

            scratchPadBar.NameTextBox.ReadOnly = true;
            scratchPadBar.NameTextBox.Enabled = false;
            string[] row = new string[2];

            hkAnimation anim = GetAnimation();

            // type
            row[0] = "Type";
            if (anim.IsAdditive)
            {
                row[1] = "Additive";
            }
            else
            {
                row[1] = "Normal";
            }
            propertiesDataGridView.AddRow(row);

            // duration
            row[0] = "Duration";
            string currentDisplayUnits = (string)hkDataStore.Config.GetValue("Playback.TimeDisplayUnits");
            int framesPerSecond = (int)hkDataStore.Config.GetValue("Playback.SamplesPerSecond");

            // With 30 samples per second and a 2.5 second clip, Frames mode shows "75". Otherwise
            // the row shows "2.50".
            if (currentDisplayUnits == "Frames")
            {
                row[1] = (framesPerSecond * anim.Duration).ToString();
            }
            else
            {
                row[1] = string.Format("{0:0.00}", anim.Duration);
            }
            propertiesDataGridView.AddRow(row);

            // track count
            row[0] = "Track Count";
            row[1] = anim.TrackCount.ToString();
            propertiesDataGridView.AddRow(row);

            // num samples
            row[0] = "Number of Samples";
            // "Error" stays in the row when the container, a binding or the binding's animation
            // can't be found.
            row[1] = "Error";
            // A lookup result that is not an hkaAnimationContainer gives null here and leaves the
            // row at "Error".
            hkaAnimationContainer container = hkDataStore.AnimationContainers[anim.FullFileName] as hkaAnimationContainer;
            hkaAnimationBinding binding = null;
            if (container != null)
            {
                // A binding is read only when the container has one, and then at the clip's
                // AnimationBindingIdx.
                if (container.m_bindings.Count > 0)
                {
                    binding = container.m_bindings[anim.AnimationBindingIdx];
                }
            }
            if (binding != null)
            {
                if (binding.m_animation != null)
                {
                    // The sample count comes from the extracted motion. The row shows "None" when
                    // there is no extracted motion and "Unknown" when the frame is not the default
                    // animated type.
                    if (binding.m_animation.m_extractedMotion == null)
                    {
                        row[1] = "None";
                    }
                    else
                    {
                        hkaDefaultAnimatedReferenceFrame frame = binding.m_animation.m_extractedMotion as hkaDefaultAnimatedReferenceFrame;
                        if (frame != null)
                        {
                            row[1] = frame.m_referenceFrameSamples.Count.ToString();
                        }
                        else
                        {
                            row[1] = "Unknown";
                        }
                    }
                }
            }
            propertiesDataGridView.AddRow(row);

            // up
            row[0] = "Up/Down (x,y,z)";
            // Expects at least three components in the Up array, and in the Forward array below.
            float[] up = anim.Up;
            row[1] = "(" + up[0] + ", " + up[1] + ", " + up[2] + ")";
            propertiesDataGridView.AddRow(row);

            // forward
            row[0] = "Forward/Backward (x,y,z)";
            float[] fwd = anim.Forward;
            row[1] = "(" + fwd[0] + ", " + fwd[1] + ", " + fwd[2] + ")";
            propertiesDataGridView.AddRow(row);
            // Leaves the rebuilt grid with no row shown as selected.
            propertiesDataGridView.ClearSelection();
            propertiesDataGridView.HiliteCell(-1, -1);

            // populate annotation names
            Havok.hkaAnnotationTrack.Annotation[] annotations = hkaAnnotationTrackUtils.FindAllAnnotations(anim);

            List<string> anNames = new List<string>();
            string annotationText = "";
            // Removes duplicate names and keeps the order each name first appears. For example,
            // annotations "step", "hit", "step" list as "step", "hit".
            for (int i = 0; i < annotations.Length; i++)
            {
                annotationText = annotations[i].m_text;

                if (!anNames.Contains(annotationText))
                {
                    annoNameListBox.Items.Add(annotationText);
                    anNames.Add(annotationText);
                }
            }

            // reset the timeline
            hkEventTimeline.ClearWidgets(hkClipTimeline.WidgetDrawType.Image);

            hkEventTimeline.showCropMarkers = false;
            hkEventTimeline.useExtendedTooltips = true;

            // With the empty name, no markers are added unless show-all is checked, because only
            // annotations whose text is "" would match.
            UpdateAnimationAnnotations(anim, "");

            // The viewport and the AnimationBounds widget are both set to the clip's duration, so
            // the whole clip fits on the timeline.
            hkEventTimeline.setDefaultViewportGraphspaceWidth(anim.Duration);
            hkEventTimeline.setViewportGraphspaceWidth(anim.Duration);
            hkEventTimeline.UpdateTimelineWidget("AnimationBounds", anim.Duration, true);
            hkEventTimeline.applyingImmovableSelectionCallback = SelectionCallback;

            // ClearWidgets(Image) above has already removed the old bar, so this reference is
            // dropped too.
            m_VerticalTimeBar = null;
            
            UpdateTimelineProperties();

            hkEventTimeline.Invalidate();
            hkEventTimeline.Update();
        }

        /// <summary>
        /// Rewrites only the Duration cell after a units change. It returns early when there is no
        /// animation or the grid hasn't been built yet.
        /// </summary>
        private void UpdateAnimationDuration()
        {
            string currentDisplayUnits = (string)hkDataStore.Config.GetValue("Playback.TimeDisplayUnits");
            int framesPerSecond = (int)hkDataStore.Config.GetValue("Playback.SamplesPerSecond");

            hkAnimation anim = GetAnimation();

            if ( anim == null || propertiesDataGridView.Rows.Count < 2 )
            {
                return;
            }

            if (currentDisplayUnits == "Frames")
            {
                propertiesDataGridView.Rows[1].Cells[1].Value = (framesPerSecond * anim.Duration).ToString();
            }
            else
            {
                propertiesDataGridView.Rows[1].Cells[1].Value = string.Format("{0:0.00}", anim.Duration);
            }
        }

        /// <summary>
        /// Reads the live mouse button state, not the event arguments. A right-click moves playback
        /// to the marker's time. Any click then selects that name alone in the list. This fires
        /// SelectedIndexChanged, which redraws the markers for just that name unless show-all is
        /// checked.
        /// </summary>
        void SelectionCallback(hkClipTimeline timeline, hkClipTimeline.TimelineWidget widget)
        {
            if (Control.MouseButtons == MouseButtons.Right)
            {
                float animTime = widget.Value;

                hkMessagePump.Send( this, "SetAnimationToTime", animTime, null, null );
            }

            if (annoNameListBox.Items.Contains(widget.constPropName))
            {
                annoNameListBox.ClearSelected();
                annoNameListBox.SelectedItem = widget.constPropName;
            }
        }

        /// <summary>
        /// The first ScrubberLocationChanged message creates the bar at the time in its parm1. From
        /// the next message on, the bar follows the playback position. The base class gets every
        /// message, and the method always returns null.
        /// </summary>
        public override object OnMessage(object sender, string message, object parm1, object parm2, object parm3)
        {
            if (message == "ScrubberLocationChanged")
            {
                if (m_VerticalTimeBar == null)
                {
                    // The bar's range is set from 0 to 100000, so any playback time up to that
                    // bound fits.
                    m_VerticalTimeBar = hkEventTimeline.HookupImmovableWidgetMarker(hkClipTimeline.WidgetDrawType.Image,
                        null, new Rectangle(0, 0, 3, 60), "Current Time", (float)parm1);

                    m_VerticalTimeBar.realMax = 100000.0f;
                    m_VerticalTimeBar.realMin = 0.0f;
                }
                else
                {
                    // parm1 must be a boxed float, or the unboxing cast throws.
                    m_VerticalTimeBar.Value = (float)parm1;

                    hkEventTimeline.Invalidate();
                    Update();
                }
            }
            else if (message == "ConfigLoaded" || message == "ConfigEdited")
            {
                // Applies the new units to the timeline and to the Duration row, then repaints so
                // the markers are drawn on the new scale.
                UpdateTimelineProperties();
                UpdateAnimationDuration();
                hkEventTimeline.Invalidate();
            }

            base.OnMessage(sender, message, parm1, parm2, parm3);
            return null;
        }

        public void UpdateTimelineProperties()
        {
            string currentDisplayUnits = (string)hkDataStore.Config.GetValue("Playback.TimeDisplayUnits");
            int framesPerSecond = (int)hkDataStore.Config.GetValue("Playback.SamplesPerSecond");

            // In Frames mode the timeline uses whole-number times scaled by samples per second.
            // Any other setting uses seconds with a multiplier of 1.
            if (currentDisplayUnits == "Frames")
            {
                hkEventTimeline.UseIntegralTime = true;
                hkEventTimeline.TimeMultiplier = framesPerSecond;
            }

            else
            {
                hkEventTimeline.UseIntegralTime = false;
                hkEventTimeline.TimeMultiplier = 1.0f;

            }
        }
        /// <summary>
        /// Matches text exactly, so case matters. Each matching occurrence gets its own marker at
        /// its time. The markers are Text widgets, so clearing Text widgets removes them but leaves
        /// the Image time bar in place.
        /// </summary>
        private void AddAnimAnnotationsToTimeline(hkAnimation anim, string nameToMatch)
        {
            Havok.hkaAnnotationTrack.Annotation[] annotations = hkaAnnotationTrackUtils.FindAllAnnotations(anim);

            foreach (Havok.hkaAnnotationTrack.Annotation ann in annotations)
            {
                if (nameToMatch == ann.m_text)
                    hkEventTimeline.HookupImmovableWidgetMarker(hkClipTimeline.WidgetDrawType.Text,
                        null, new Rectangle(-5, -12, 10, 13), ann.m_text, ann.m_time);
            }
        }

        /// <summary>
        /// Adds a marker for every annotation, including each repeat of a name.
        /// </summary>
        private void AddAllAnimAnnotationsToTimeline(hkAnimation anim)
        {
            Havok.hkaAnnotationTrack.Annotation[] annotations = hkaAnnotationTrackUtils.FindAllAnnotations(anim);

            foreach (Havok.hkaAnnotationTrack.Annotation ann in annotations)
            {
                hkEventTimeline.HookupImmovableWidgetMarker(hkClipTimeline.WidgetDrawType.Text,
                    null, new Rectangle(-5, -12, 10, 13), ann.m_text, ann.m_time);

            }
        }

        /// <summary>
        /// Clears the old markers first so they don't build up between selections. When show-all is
        /// checked, the selection is ignored.
        /// </summary>
        private void UpdateAnimationAnnotations(hkAnimation anim, string[] selections)
        {
            hkEventTimeline.ClearWidgets(hkClipTimeline.WidgetDrawType.Text);
            if (showAllAnnosCheckBox.Checked)
            {
                AddAllAnimAnnotationsToTimeline(anim);
            }
            else 
            {
                for (int i = 0; i < selections.Length; i++)
                {
                    AddAnimAnnotationsToTimeline(anim, selections[i]);
                }
            }
            hkEventTimeline.Invalidate();
            hkEventTimeline.Update();
        }

        /// <summary>
        /// Does the same as the overload above for one name. Populate and the checkbox handler use
        /// this one.
        /// </summary>
        private void UpdateAnimationAnnotations(hkAnimation anim, string selection)
        {
            hkEventTimeline.ClearWidgets(hkClipTimeline.WidgetDrawType.Text);

            if (showAllAnnosCheckBox.Checked)
            {
                AddAllAnimAnnotationsToTimeline(anim);
            }
            else
            {
                AddAnimAnnotationsToTimeline(anim, selection);
            }

            hkEventTimeline.Invalidate();
            hkEventTimeline.Update();
        }

        private void annoNameListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the selection becomes empty, nothing is updated, so the previous times and
            // markers stay.
            if (annoNameListBox.SelectedItems != null
                && annoNameListBox.SelectedItems.Count > 0)
            {
                //handle multiple annotation names selected
                string[] names = new string[annoNameListBox.SelectedItems.Count];
                annoNameListBox.SelectedItems.CopyTo(names, 0);

                //handle single name selection
                if (names.Length == 1)
                {
                    Havok.hkaAnnotationTrack.Annotation[] annots = hkaAnnotationTrackUtils.FindAnnotationsByName(GetAnimation(), names[0]);

                    annoTimesListBox.Items.Clear();

                    // Lists the time of every occurrence of the name, rounded to two decimals. For
                    // example, 1.234 shows as "1.23".
                    for (int i = 0; i < annots.Length; i++)
                    {
                        annoTimesListBox.Items.Add(string.Format("{0:0.00}", annots[i].m_time));
                    }

                    UpdateAnimationAnnotations(GetAnimation(), names[0]);
                }
                //handle multiple annotation name selection
                else if (names.Length > 1)
                {
                    // The times list shows a placeholder, and markers are drawn for every selected
                    // name.
                    annoTimesListBox.Items.Clear();
                    annoTimesListBox.Items.Add("Multiple Selected");

                    UpdateAnimationAnnotations(GetAnimation(), names);
                }
            }
        }

        private void showAllAnnosCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            string annoName = "";

            // When several names are selected, SelectedItem returns just the first one. After the
            // checkbox is unchecked, only that name's markers come back.
            if (annoNameListBox.SelectedItem != null)
            {
                annoName = (string)annoNameListBox.SelectedItem;
            }

            UpdateAnimationAnnotations(GetAnimation(), annoName);
        }
    }
}
