/*
 * Records the position and rotation of the listed transforms, and of their descendants when
 * Recursive is set, on each FixedUpdate while recording. It plays them back by setting the
 * transforms to interpolated samples for a normalized time. The sample dictionary is built on
 * first access, so its set of transforms is fixed from then on. Record clears and starts the
 * lists, Stop fixes the end time, and ShowTime maps 0 to 1 onto sample indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneRecorder : MonoBehaviour
{
    private class RecordSample
    {
        public Vector3 pos;
        public Quaternion rot;
        public float time;

        public RecordSample(Vector3 p, Quaternion r, float t)
        {
            pos = p;
            rot = r;
            time = t;
        }
    }

    public Transform[] Objects;
    public bool Recursive = true;
    
    private bool _record = false;
    private float _startTime;
    private float _endTime;
    private float _offset;

    private Dictionary<Transform, List<RecordSample>> _samples = null;
    private Dictionary<Transform, List<RecordSample>> Samples
    {
        get
        {
            if (_samples == null)
            {
                _samples = new Dictionary<Transform, List<RecordSample>>();
                foreach (Transform t in Objects)
                    Collect(t);
            }
            return _samples;
        }
    }

    public float StartTime
    {
        get { return _startTime; }
    }

    public float EndTime
    {
        get { return _endTime; }
    }

    void Collect(Transform t)
    {
        _samples[t] = new List<RecordSample>();
        if ( Recursive )
        {
            for ( int a = 0; a < t.childCount; a++ )
                Collect( t.GetChild( a ) );
        }
    }

    void FixedUpdate()
    {
        if ( _record )
        {
            // All lists gain one sample per step, so the indices line up across transforms.
            foreach ( Transform t in Samples.Keys )
            {
                List<RecordSample> l = Samples[t];
                l.Add( new RecordSample( t.position, t.rotation, Time.time ) );
            }
        }
    }

    public void Record( float offset = 0)
    {
        _record = true;
        _startTime = Time.time - 0.02f + offset;
        foreach ( Transform t in Samples.Keys )
        {
            List<RecordSample> l = Samples[t];
            l.Clear();
        }

        if ( offset != 0 )
        {
            // Takes one sample at once. Its time is shifted and padded copies are added so that
            // list length reaches round(|offset| / fixedDeltaTime); for example, an offset of -0.1
            // at a 0.02 s step gives 5 entries.
            FixedUpdate();

            int count = Mathf.RoundToInt( Mathf.Abs( offset / Time.fixedDeltaTime ) );
            foreach ( Transform t in Samples.Keys )
            {
                List<RecordSample> l = Samples[t];
                // template refers to the stored sample itself, so changing its time changes the
                // recorded entry.
                RecordSample template = l[l.Count - 1];
                template.time -= ( 0.02f - offset );
                for ( int a = l.Count; a < count; a++ )
                {
                    l.Add( new RecordSample( template.pos, template.rot, template.time ) );
                }
            }
        }

        // A sample taken immediately, dated 0.02 s earlier, so playback has a starting entry.
        FixedUpdate();
        foreach ( Transform t in Samples.Keys )
        {
            List<RecordSample> l = Samples[t];
            l[l.Count - 1].time -= 0.02f;
        }

        // FixedUpdate sampling runs only while the component is enabled; Stop disables it again.
        this.enabled = true;
    }

    public void Stop()
    {
        _record = false;
        _endTime = Time.time;
        this.enabled = false;
    }

    public void ShowTime( float time )
    {
        if ( Samples.Count == 0 )
            return;
        float looktime = _startTime + ( _endTime - _startTime ) * time;
        // Indices come from the first listed object's samples and are applied to every transform.
        List<RecordSample> recs = Samples[Objects[0]];
        if ( recs.Count == 0 )
            return;
        // Example: 100 samples at time 0.5 give indices 49 and 50. At time 1 both indices are 99,
        // and a zero time gap gives lerp 0.
        int ridx = ( int )( recs.Count * time );
        ridx--;
        if ( ridx < 0 )
            ridx = 0;

        int ridx2 = ridx;
        if ( ridx2 < recs.Count - 1 )
            ridx2 = ridx + 1;

        float ltdiff = recs[ridx2].time - recs[ridx].time;
        float lerp = 0;
        if ( ltdiff > 0 )
        {
            // Unity's Lerp and Slerp clamp this factor to the 0 to 1 range.
            lerp = ( looktime - recs[ridx].time ) / ltdiff;
        }
        
        Interpolate( ridx, ridx2, lerp );
    }

    void Interpolate( int idx1, int idx2, float t )
    {
        foreach ( Transform T in Samples.Keys )
        {
            List<RecordSample> recs = Samples[T];
            var rot = Quaternion.Slerp( recs[idx1].rot, recs[idx2].rot, t );
            var pos = Vector3.Lerp( recs[idx1].pos, recs[idx2].pos, t );
            T.rotation = rot;
            T.position = pos;
        }
    }
}
