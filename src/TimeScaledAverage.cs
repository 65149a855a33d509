/*
 * Extends the sliding-window average with a timestamp for each value, so averages can cover only
 * the last few seconds. Values and times live in parallel lists that AddValue and Clear keep the
 * same length. Averages walk from newest to oldest and stop at the first sample older than the
 * window.
 */
using System;
using System.Collections.Generic;

public class TimeScaledAverage<T> : Average<T> {
    public delegate float ParametricTimeCoefficient(float seconds, float totalDuration);

    protected List<DateTime> _times = new List<DateTime>();

    public TimeScaledAverage() : base()
    {
    }

    public TimeScaledAverage(int maxCount) : base(maxCount)
    {
    }
    
    public override void Clear()
    {
        base.Clear();
        _times.Clear();
    }
    
    /// <summary>
    /// This replaces the base version instead of calling it, because trimming must also remove the
    /// matching timestamp.
    /// </summary>
    public override void AddValue(T value) {
        _values.Add(value);
        _times.Add(DateTime.Now);
        while(_values.Count > _maxCount) {
            _values.RemoveAt(0);
            _times.RemoveAt(0);
        }
    }
    
    /// <summary>
    /// Takes seconds, not a count. Because this overload is declared here, GetAverage(5) on this
    /// type resolves to it and means five seconds.
    /// </summary>
    public T GetAverage(float duration) {
        return GetParametricSmoothAvg(delegate(float seconds, float totalDuration) {
            return 1f;
        }, duration);
    }
    
    public T GetLinearSmoothAvg(float duration) {
        return GetParametricSmoothAvg(delegate(float seconds, float totalDuration) {
            // A sample 0.1 s old in a 1 s window weighs 0.9 and one 0.5 s old weighs 0.5, so
            // values 20 and 10 average to (18+5)/1.4 ≈ 16.4.
            return 1f-seconds/totalDuration;
        }, duration);
    }
    
    public virtual T GetParametricSmoothAvg(ParametricTimeCoefficient getCoefficent, float duration) {
        T total;
        total = default(T);
        float totalFactor = 0f;
        for (int i=_values.Count-1; i>=0; i--) {
            float seconds = (float)(DateTime.Now-_times[i]).TotalSeconds;
            // Times rise with index, so every earlier entry is at least as old and the walk can
            // end here.
            if(seconds >= duration)
                break;

            float factor = getCoefficent(seconds, duration);
            totalFactor += factor;
            total = (T)((dynamic)total + (dynamic)(factor)*(dynamic)(_values[i]));
		}
		return (T)(total/(dynamic)(totalFactor));
	}
}
