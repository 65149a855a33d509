/*
 * Keeps a sliding window of the latest values and averages them with a weight chosen for each
 * position. AddValue drops the oldest entries past the cap. Every average walks from the newest
 * value backwards and divides the weighted sum by the sum of the weights.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Average<T> {
	
	public delegate float ParametricCoefficient(int index, int count);
	
	protected List<T> _values = new List<T>();
	protected int _maxCount = 10000;

	public Average(){
	}

	public Average(int maxCount){
		_maxCount = maxCount;
	}

	public virtual void Clear() {
		_values.Clear();
	}

	public virtual void AddValue(T value) {
		_values.Add(value);
		while(_values.Count > _maxCount)
			_values.RemoveAt(0);
	}
	
	public virtual T GetAverage(int maxCount = -1) {
		return GetParametricSmoothAvg(delegate(int index, int count) {
			return 1;
		}, maxCount);
	}
	
	/// <summary>
	/// Weights fall linearly with age. For values 2, 4, 6, with 6 newest, they are 3, 2, 1, which
	/// gives (18+8+2)/6 ≈ 4.67.
	/// </summary>
	public virtual T GetLinearSmoothAvg(int maxCount = -1) {
		return GetParametricSmoothAvg(delegate(int index, int count) {
			return count - index;
		}, maxCount);
	}
	
	public virtual T GetParametricSmoothAvg(ParametricCoefficient getCoefficent, int maxCount = -1) {
		// A non-positive maxCount means every stored value is used; realCount is also capped by
		// the window size.
		int count = maxCount>0?Mathf.Min(maxCount, _values.Count):_values.Count;
		int maxCountCheck = _maxCount>0?Mathf.Min(_maxCount, _values.Count):_values.Count;
		int realCount = Mathf.Min(count, maxCountCheck);
		T total;	
		total = default(T);
		float totalFactor = 0f;
		for (int i=0; i<realCount; i++) { 
			float factor = getCoefficent(i, realCount);
			totalFactor += factor;
			try {
				// The arithmetic goes through dynamic, so T only needs + and * with float at
				// runtime. A value that fails is logged and skipped, yet its factor stays in
				// totalFactor.
				total = (T)(total + (dynamic)(factor)*(dynamic)(_values[_values.Count-i-1]));
			} catch (Exception e) {
				Debug.LogError(e.Message + " - Trying to acess the value at " + (_values.Count-i-1) + " from an array of length " + _values.Count + " - " + realCount);
			}
		}
        
        return (T)(total/(dynamic)(totalFactor));
    }

}
