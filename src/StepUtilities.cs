/*
 * Picks rounded step sizes and tick values for an axis. GetPrecision finds the power of ten at or
 * just below a value's magnitude. GetSimpleStepInfo rounds the raw step up to 1, 2, 5 or 10 times
 * that power, and GetGraduations walks from min or max in steps of that size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class StepUtilities
{
    public struct StepInfo
    {
        public float simpleStep;
        public float stepNumber;
        public float maxStep;
    }
    /// <summary>
    /// For values of 1 or more: 350 grows precision through 1, 10, 100 and 1000, stops there, and
    /// returns 100.
    /// </summary>
    private static float GetPrecisionHigher(float number)
    {
        var precision = 1f;
        while (precision <= number)
        {
            precision *= 10;
        }
        return precision / 10;
    }

    /// <summary>
    /// For values between 0 and 1: 0.04 shrinks precision through 1, 0.1 and 0.01 and returns 0.01.
    /// </summary>
    private static float GetPrecisionLower(float number)
    {
        var precision = 1f;
        while (precision > number)
        {
            precision /= 10;
        }
        return precision;
    }
    public static float GetPrecision(float number)
    {
        var absValue = Mathf.Abs(number);
        // Zero returns 1, so callers never divide by a zero precision.
        if (absValue == 0f) return 1f;
        return absValue < 1 ? GetPrecisionLower(absValue) : GetPrecisionHigher(absValue);
    }

    public static float FloorToPrecision(float number, float precision)
    {
        return Mathf.Floor(number / precision) * precision;
    }

    public static float CeilToPrecision(float number, float precision)
    {
        return Mathf.Ceil(number / precision) * precision;
    }

    public static float RoundToPrecision(float number, float precision)
    {
        return Mathf.Round(number / precision) * precision;
    }
    
    public static StepInfo GetSimpleStepInfo(float min,
        float max,
        float maxStepNb) 
    {

        if (maxStepNb <= 0)
        {
            throw new ArgumentOutOfRangeException("Utilities::GetSimpleStepInfo::maxStepNb should be greater than 0.");
        }

        var valueDelta = max - min;
        var maxStep = valueDelta / maxStepNb;
        var precision = GetPrecision(maxStep);
        var simpleStep = CeilToPrecision(maxStep, precision);
        // For example, min 0, max 37 and 4 steps give a raw step of 9.25 and precision 1, which
        // ceils to 10. Only the multiplier 10 matches, so the step is 10, with 4 steps and a new
        // max of 40. A raw step of 0.23 instead ceils to 0.3 and takes multiplier 5, giving 0.5.
        var multiplier = new float?[] { 1, 2, 5, 10 }
                         .FirstOrDefault(mult => simpleStep < (mult * precision) 
                          || Mathf.Approximately(simpleStep, mult.Value * precision)) 
                         ?? 10f;
        simpleStep = multiplier * precision;
        var stepNumber = Mathf.Ceil(valueDelta / simpleStep);
        var newMax = min + stepNumber * simpleStep;

        return new StepInfo()
        {
            simpleStep = simpleStep,
            stepNumber = stepNumber,
            maxStep = newMax
        };
    }

    public static List<float> GetGraduations(float min, float max, float maxGraduationNb, bool startPointIsMax = false)
    {

        if (maxGraduationNb <= 1)
        {
            throw new ArgumentOutOfRangeException("Utilities::GetGraduations::maxGraduationNb should be greater than 1.");
        }

        // Asking for n graduations means n-1 intervals between them.
        var stepInfo = GetSimpleStepInfo(min, max, maxGraduationNb - 1);

        var graduations = new List<float>();
        var startValue = startPointIsMax ? max : min;
        var currentValue = startValue;
        var delta = startPointIsMax ? -stepInfo.simpleStep : stepInfo.simpleStep;
        // The loop stops after stepNumber+1 values or once a value leaves [min, max], so no tick
        // passes max even when the rounded step would overshoot it.
        for (var i = 0; i < stepInfo.stepNumber + 1 && (min <= currentValue && currentValue <= max); i++)
        {
            graduations.Add(currentValue);
            // Computed from the start, so that rounding errors do not add up past the end.
            currentValue = startValue + (i + 1) * delta;
        }
        return graduations;
    }
    
}
