/*
 * Hosts a WPF track viewer inside a WinForms window and converts between a keyframe list and up to
 * four curve tracks held in one track group. In the keyframe list, each key is a time plus four
 * values. ConfigureEditor must run before SetInitialData: it rebuilds one track per non-empty
 * label and sets the vertical range, and ConvertFloat5sToTrackGroup only fills tracks that already
 * exist. Track points hold values scaled into 0..1 of that range, and ConvertTrackGroupToFloat5s
 * scales them back. Whenever the viewer's shared data raises PropertyChanged, SendNewKeys merges
 * the tracks into time-aligned keys and sends them with the five identifying fields inherited from
 * TrackViewerFormBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using rage;
using System.Windows.Forms.Integration;
using System.Drawing;
using System.ComponentModel;

namespace ParticleEditor
{
    public class TrackViewerForm : TrackViewerFormBase
    {
        /// <summary>
        /// One key: time t plus x, y, z, w, which map to tracks 0 to 3 in both conversion
        /// directions.
        /// </summary>
        public class Float5
        {
            public Float5()
            {
                this.t = this.x = this.y = this.z = this.w = 0.0f;
            }

            public void Zero()
            {
                this.t = this.x = this.y = this.z = this.w = 0.0f;
            }

            public float t;
            public float x;
            public float y;
            public float z;
            public float w;
        }

        /// <summary>
        /// The viewer placed in the ElementHost; its shared data supplies the Y range used for
        /// scaling back and raises the change events that trigger sending.
        /// </summary>
        private LORVIVIO.TrackViewer.TrackViewer m_Tv;

        private LORVIVIO.TrackViewer.Data.TrackGroupCollection m_Tgc;

        /// <summary>
        /// The only group in m_Tgc; ConfigureEditor replaces its tracks, and track index i feeds
        /// Float5 field x, y, z or w in that order.
        /// </summary>
        private LORVIVIO.TrackViewer.Data.TrackGroup m_Tg;
        private System.ComponentModel.IContainer components;

        public TrackViewerForm()
        {
            this.InitializeComponent();

            // The host is sized 100 pixels smaller than the form in each direction at construction
            // time and placed at 45,35; nothing in this class changes either afterwards.
            ElementHost host = new ElementHost();
            host.Size = new Size(this.Width - 100, this.Height - 100);
            host.Location = new Point(45, 35);

            m_Tv = new LORVIVIO.TrackViewer.TrackViewer();
            m_Tgc = new LORVIVIO.TrackViewer.Data.TrackGroupCollection();
            m_Tg = new LORVIVIO.TrackViewer.Data.TrackGroup("Effect");
            m_Tv.TM.TrackGroupCollectionViewModel.SetTrackGroupCollection(m_Tgc);

            m_Tgc.Add(m_Tg);

            host.Child = m_Tv;
            this.Controls.Add(host);

            // Every property change on the shared data rebuilds and resends the full key list, not
            // just the point that changed.
            m_Tv.TM.CommonData.PropertyChanged += SendNewKeys;
        }

        /// <summary>
        /// Sends only when the viewer has at least one track group view model; each merged Float5
        /// becomes a Key whose four-element Data array is in x, y, z, w order, the same order
        /// SetInitialData reads.
        /// </summary>
        private void SendNewKeys(object sender, PropertyChangedEventArgs e)
        {
            if (m_Tv.TM.TrackGroupCollectionViewModel.TrackGroupViewModels.Count > 0)
            {
                List<Float5> data = ConvertTrackGroupToFloat5s(m_Tg);

                DataMod.KeyframeData keydata = new DataMod.KeyframeData();

                foreach (Float5 f in data)
                {
                    DataMod.KeyframeData.Key k = new DataMod.KeyframeData.Key();
                    k.Time = f.t;
                    k.Data = new float[4];
                    k.Data[0] = f.x;
                    k.Data[1] = f.y;
                    k.Data[2] = f.z;
                    k.Data[3] = f.w;

                    keydata.m_KeyData.Add(k);
                }

                // The target keyframe is named by the rule, property, event and evolution fields
                // that FormCreator copied onto this form.
                DataCon.m_SDataCon.SendKeyframeData(this.m_RuleName, this.m_RuleType, this.m_PropertyId, this.m_EventIdx, this.m_EvoIdx, keydata);
            }
        }

        /// <summary>
        /// Appends one point per key to each of the first four existing tracks, then prunes points
        /// that add no shape. Points are appended rather than replaced, so this expects the empty
        /// tracks ConfigureEditor has just created. Each value goes through RampValueUnclamped with
        /// the vertical display range and 0..1, the counterpart of the YMin/YMax scaling in
        /// ConvertTrackGroupToFloat5s.
        /// </summary>
        private void ConvertFloat5sToTrackGroup(List<Float5> data)
        {
            int numTracks = m_Tg.Tracks.Count;
            int curKeyIdx = 0;
            foreach(Float5 d in data)
            {
                if (numTracks > 0)
                {
                    LORVIVIO.TrackViewer.Data.Track t = m_Tg.Tracks[0];

                    double y = rage.math.RampValueUnclamped(d.x, m_Tv.TM.VertTimeline.DisplayMin, m_Tv.TM.VertTimeline.DisplayMax, 0.0f, 1.0f);
                    t.AddPoint(new LORVIVIO.TrackViewer.Data.FloatTrackPoint(d.t, y));

                    // On the first key, point 0 of the track gets IsLockedX set; point 0 is also
                    // never pruned, since the pruning loop starts at index 1.
                    if (curKeyIdx == 0)
                    {
                        t.GetPoint(curKeyIdx).IsLockedX = true;
                    }
                }

                if (numTracks > 1)
                {
                    LORVIVIO.TrackViewer.Data.Track t = m_Tg.Tracks[1];

                    double y = rage.math.RampValueUnclamped(d.y, m_Tv.TM.VertTimeline.DisplayMin, m_Tv.TM.VertTimeline.DisplayMax, 0.0f, 1.0f);
                    t.AddPoint(new LORVIVIO.TrackViewer.Data.FloatTrackPoint(d.t, y));

                    if (curKeyIdx == 0)
                    {
                        t.GetPoint(curKeyIdx).IsLockedX = true;
                    }
                }

                if (numTracks > 2)
                {
                    LORVIVIO.TrackViewer.Data.Track t = m_Tg.Tracks[2];

                    double y = rage.math.RampValueUnclamped(d.z, m_Tv.TM.VertTimeline.DisplayMin, m_Tv.TM.VertTimeline.DisplayMax, 0.0f, 1.0f);
                    t.AddPoint(new LORVIVIO.TrackViewer.Data.FloatTrackPoint(d.t, y));

                    if (curKeyIdx == 0)
                    {
                        t.GetPoint(curKeyIdx).IsLockedX = true;
                    }
                }

                if (numTracks > 3)
                {
                    LORVIVIO.TrackViewer.Data.Track t = m_Tg.Tracks[3];

                    double y = rage.math.RampValueUnclamped(d.w, m_Tv.TM.VertTimeline.DisplayMin, m_Tv.TM.VertTimeline.DisplayMax, 0.0f, 1.0f);
                    t.AddPoint(new LORVIVIO.TrackViewer.Data.FloatTrackPoint(d.t, y));
                    
                    if (curKeyIdx == 0)
                    {
                        t.GetPoint(curKeyIdx).IsLockedX = true;
                    }
                }

                curKeyIdx++;
            }

            // Pruning compares each point with the last kept point before it and the next point;
            // after a removal, i is stepped back so that the point now at index i is checked
            // against the same predecessor.
            foreach (LORVIVIO.TrackViewer.Data.Track t in m_Tg.Tracks)
            {
                for(int i = 1; i < t.NumPoints(); ++i)
                {
                    LORVIVIO.TrackViewer.Data.TrackPoint pt = t.GetPoint(i);
                    LORVIVIO.TrackViewer.Data.TrackPoint prev_pt = t.GetPoint(i-1);

                    // The last point is removed only when its Y equals the previous point's Y
                    // exactly, so a flat tail collapses to its start.
                    if(i+1 == t.NumPoints())
                    {
                        double deltaval = pt.Y - prev_pt.Y;

                        //if they are the same value in y just remove the last point
                        if(deltaval == 0.0)
                        {
                            t.RemovePointAt(i);
                            i--;
                        }
                    }
                    else
                    {
                        LORVIVIO.TrackViewer.Data.TrackPoint next_pt = t.GetPoint(i + 1);
                        float deltax = (float)(next_pt.X - prev_pt.X);
                        float deltaval = (float)(next_pt.Y - prev_pt.Y);

                        // Worked example: prev (0,0), pt (1,0.5) and next (2,1) give deltax 2,
                        // deltaval 1 and val 0.5, so pt lies within 0.001 of the line and is
                        // removed; (2,1) then sits at index 1 as the last point and stays, because
                        // its Y differs from 0.
                        float val = (float)((pt.X - prev_pt.X) / deltax) * deltaval + (float)prev_pt.Y;

                        if (Math.Abs((float)(val - pt.Y)) < 0.001f)
                        {
                            t.RemovePointAt(i);
                            i--;
                        }
                    }
                }
            }
        }
        static System.Windows.Media.Brush[] sColors = {System.Windows.Media.Brushes.Red, System.Windows.Media.Brushes.Green, System.Windows.Media.Brushes.Blue, System.Windows.Media.Brushes.Pink, System.Windows.Media.Brushes.AntiqueWhite, System.Windows.Media.Brushes.Black, System.Windows.Media.Brushes.Brown, System.Windows.Media.Brushes.Cornsilk, System.Windows.Media.Brushes.Orange, System.Windows.Media.Brushes.Olive};

        const int MAX_COLORS = 10;

        /// <summary>
        /// Merges the first four tracks into one time-ordered list of keys, each carrying a value
        /// from every track. A cursor walks each track. On every pass the loop takes the smallest
        /// time among the cursor points and snaps cursor points less than 0.01 later onto that
        /// time. It then samples every track there with GetYValAt and advances the cursors whose
        /// point sits exactly on it. Values are scaled back with val * (YMax - YMin) + YMin.
        /// </summary>
        private List<Float5> ConvertTrackGroupToFloat5s(LORVIVIO.TrackViewer.Data.TrackGroup tg)
        {
            List<Float5> ret = new List<Float5>();

            // Cursors exist only for the first four tracks; any further tracks are cloned below
            // but never read.
            int numTracks = Math.Min(4, tg.Tracks.Count);
            int[] curTrackCursors = new int[numTracks];

            for (int i = 0; i < numTracks; ++i)
            {
                curTrackCursors[i] = 0;
            }

            List<LORVIVIO.TrackViewer.Data.Track> colorTracks = new List<LORVIVIO.TrackViewer.Data.Track>();

            for (int j = 0; j < tg.Tracks.Count; ++j)
            {
                LORVIVIO.TrackViewer.Data.Track dat = new LORVIVIO.TrackViewer.Data.Track(tg.Tracks[j].Name);
                
                //clone the tracks because we're messing with x values as we go
                foreach (LORVIVIO.TrackViewer.Data.TrackPoint dpSource in tg.Tracks[j].Points)
                {
                    dat.AddPoint(new LORVIVIO.TrackViewer.Data.FloatTrackPoint(dpSource));
                }

                colorTracks.Add(dat);
            }

            // Each pass advances at least the cursor that supplied the minimum, because that point
            // is snapped to exactly thisTime. The loop therefore runs at most once per point in
            // the first four tracks, plus one final pass.
            bool doneAddingTimes = false;
            while (doneAddingTimes == false)
            {
                float thisTime = float.MaxValue;

                // find the lowest point time out of all the tracks at their current cursor point
                for (int i = 0; i < numTracks; ++i)
                {
                    var curTrack = colorTracks[i];
                    if (curTrackCursors[i] < curTrack.NumPoints())
                    {
                        var curPoint = curTrack.GetPoint(curTrackCursors[i]);

                        if (curPoint.X < thisTime)
                        {
                            thisTime = (float)curPoint.X;
                        }
                    }
                }

                //we're done!
                if (thisTime == float.MaxValue)
                {
                    doneAddingTimes = true;
                    break;
                }

                //now find other points in all of the tracks that are near this point and make them exactly this time
                float allowedVariance = 0.01f;
                // Example: track 0 has points at 0 and 1, track 1 at 0.005 and 0.5. Pass one snaps
                // 0.005 to 0 and advances both cursors. Pass two takes 0.5, samples track 0 there
                // and advances only track 1. Pass three takes 1 and advances track 0. Pass four
                // finds nothing, so the keys are at 0, 0.5 and 1.
                for (int i = 0; i < numTracks; ++i)
                {
                    var curTrack = colorTracks[i];
                    if (curTrackCursors[i] < curTrack.NumPoints())
                    {
                        var curPoint = curTrack.GetPoint(curTrackCursors[i]);
                        if (curPoint.X < (thisTime + allowedVariance))
                        {
                            curPoint.X = thisTime;
                        }
                    }
                }

                Float5 f = new Float5();
                f.t = thisTime;
                float[] val = new float[4];

                //grab values at this time in all tracks
                for (int i = 0; i < numTracks; ++i)
                {
                    if (numTracks > i)
                    {
                        LORVIVIO.TrackViewer.Data.Track t = colorTracks[i];

                        // A track with no point at this time still gets a value from GetYValAt at
                        // its current cursor, so every key carries a value for every existing
                        // track.
                        val[i] = t.GetYValAt(curTrackCursors[i], thisTime);

                        //if there is already a point here increment the cursor
                        if (curTrackCursors[i] < t.NumPoints() && thisTime == t.GetPoint(curTrackCursors[i]).X)
                        {
                            ++curTrackCursors[i];
                        }
                    }

                }

                // Values return from 0..1 to the shared data's YMin..YMax range; val stays 0 for
                // indices at or past numTracks, so a channel with no track comes out as YMin.
                f.x = val[0] * (float)(m_Tv.TM.CommonData.YMax - m_Tv.TM.CommonData.YMin) + (float)m_Tv.TM.CommonData.YMin;
                f.y = val[1] * (float)(m_Tv.TM.CommonData.YMax - m_Tv.TM.CommonData.YMin) + (float)m_Tv.TM.CommonData.YMin;
                f.z = val[2] * (float)(m_Tv.TM.CommonData.YMax - m_Tv.TM.CommonData.YMin) + (float)m_Tv.TM.CommonData.YMin;
                f.w = val[3] * (float)(m_Tv.TM.CommonData.YMax - m_Tv.TM.CommonData.YMin) + (float)m_Tv.TM.CommonData.YMin;

                ret.Add(f);
            }

            return ret;
        }

        /// <summary>
        /// Each key must have at least four Data entries. All keys are copied into Float5s and
        /// turned into track points, and the viewer is then framed on them with FramePoints(false).
        /// </summary>
        public override void SetInitialData(DataMod.KeyframeData data)
        {
            List<Float5> vals = new List<Float5>();
            foreach(DataMod.KeyframeData.Key i in data.m_KeyData)
            {
                Float5 t = new Float5();
                t.t = i.Time;
                t.x = i.Data[0];
                t.y = i.Data[1];
                t.z = i.Data[2];
                t.w = i.Data[3];
                vals.Add(t);
            }

            ConvertFloat5sToTrackGroup(vals);
            m_Tv.FramePoints(false);
        }

        /// <summary>
        /// Rebuilds the tracks, one per non-empty label, discarding all existing points. Every
        /// label reads the same YMin and YMax, so the range is that pair whenever any label is
        /// non-empty; with only empty labels no tracks are made and the range stays 10000 to
        /// -10000. The range is set on both the shared data and the vertical timeline, because
        /// loading scales by the timeline display range and sending by the shared data range.
        /// </summary>
        public override void ConfigureEditor(DataMod.KeyframeUiData uidata)
        {
            float min = 10000;
            float max = -10000;
            m_Tg.Tracks.Clear();
            foreach (string i in uidata.Labels)
            {
                if (i != "")
                {
                    LORVIVIO.TrackViewer.Data.Track t = new LORVIVIO.TrackViewer.Data.Track(i);

                    m_Tg.Add(t);

                    if (uidata.YMin < min)
                        min = uidata.YMin;

                    if (uidata.YMax > max)
                        max = uidata.YMax;
                }
            }

            m_Tv.TM.CommonData.SetYRange(min, max);
            m_Tv.TM.VertTimeline.DisplayMin = min;
            m_Tv.TM.VertTimeline.DisplayMax = max;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TrackViewerHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1226, 724);
            this.Name = "TrackViewerHost";
            this.Text = "TrackViewer";
            this.ResumeLayout(false);

        }
    }
}
