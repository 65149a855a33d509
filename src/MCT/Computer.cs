/*
 * Derives timing and speed measures from a time-stamped 2D position trace: a reaction time, the
 * end time of the movement phase, mean speeds above and below a reference level, and a mean
 * lean-angle speed. Traces are first resampled onto a 0.05 s grid, smoothed twice with a
 * five-point kernel and turned into speeds by finite differences. Local minima and maxima of these
 * series then mark the phase boundaries. ComputeEndPhaseTime takes a reaction time, and the last
 * two measures use both times as window bounds. Many steps signal "not found" by letting LINQ
 * First or Average throw, and callers catch that to try a simpler strategy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MCT
{
    public static class Computer
    {
        /// <summary>
        /// Grid spacing in seconds for Resample, and the width of the refinement window in
        /// ComputeReactionTime_VelocityVariations.
        /// </summary>
        const float sampleTimeDelta = 0.05f;

        /// <summary>
        /// Tries the variations-based method first and falls back to the plain speed threshold. Any
        /// exception from a strategy, such as First finding no match, moves on to the next one, and
        /// null means both failed. The log line runs only after a strategy returns, so it names the
        /// one whose result is used. The reversed flag reaches only the first strategy.
        /// </summary>
        public static float? ComputeReactionTime(IEnumerable<Record<Vector2>> records, bool reversed)
        {

            foreach ((var clause, string name) in new List<(Func<float>, string)> {
                (() => ComputeReactionTime_VelocityVariations(records, reversed), $"velocity variations."),
                (() => ComputeReactionTime_Velocity(records), $"velocity only."),
            })
            {
                try
                {
                    var result = clause();
                    Debug.Log($"Computing reaction time with {name}");
                    return result;
                } catch (Exception) { }
            }

            return null;
        }

        /// <summary>
        /// Returns the first moment the 2D speed exceeds the mean speed of the rest window
        /// [restStart, restStart + restDuration]. Times are compared with those in records, so with
        /// the defaults the window covers the first 0.15 s only if the trace starts at time 0.
        /// </summary>
        public static float ComputeReactionTime_Velocity(IEnumerable<Record<Vector2>> records, float restStart = 0f, float restDuration = 0.15f)
        {
            var velocities = ComputeVelocities(records);

            var restVelocities = velocities.Where(velocityRecord => restStart <= velocityRecord.Time && velocityRecord.Time <= restStart + restDuration);

            // If the window holds no velocities, 0/0 gives NaN. No comparison with NaN is true, so
            // the First below throws InvalidOperationException.
            float restVelocity = restVelocities.Aggregate(0f, (sum, nextEl) => sum + nextEl.Value, finalSum => finalSum / restVelocities.Count());

            // Only velocities after the rest window count, so rest samples can't mark the onset.
            // Example: a rest mean of 0.2 and later speeds 0.1, 0.15 and 0.3 at 0.20, 0.25 and
            // 0.30 s give 0.30.
            return velocities.SkipWhile(record => record.Time <= restStart + restDuration).First(record => record.Value > restVelocity).Time;
        }

        /// <summary>
        /// Coarse-to-fine search: finds the onset on the resampled, smoothed y speed, then refines
        /// it against raw 2D speeds near that time.
        /// </summary>
        public static float ComputeReactionTime_VelocityVariations(IEnumerable<Record<Vector2>> records, bool reversed = false)
        {
            var multiplier = reversed ? -1f : 1f;
            var resampledRecordsY = Resample(records);

            // Positions are resampled, y is optionally negated, and both axes are smoothed twice
            // and re-paired with the resampled times, which works because GetSmooth keeps the
            // length. Only y then goes into the absolute central-difference speed, so the series
            // loses one sample at each end.
            var velocitiesResampled = ComputeVelocities(AssembleDataToRecord(resampledRecordsY.Select(resampledRecord => resampledRecord.Time),
                                                                             GetSmooth(GetSmooth(resampledRecordsY.Select(record => new Vector2(record.Value.x, record.Value.y * multiplier)))))
                                             .Select(record => new Record<float> { Time = record.Time, Value = record.Value.y }));
            // Scaling to [0,1] makes the 0.5 threshold below relative to this trace's own speed
            // range. A flat series maps to all zeros (InverseLerp returns 0 when min equals max),
            // so no peak qualifies and First throws.
            var normalizedVelocitiesResampled = AssembleDataToRecord(velocitiesResampled.Select(record => record.Time), Normalize(velocitiesResampled.Select(record => record.Value)));
            (var velocityMinimumIndicesResampled, var velocityMaximumIndicesResampled) = GetExtrema(normalizedVelocitiesResampled.Select(velocity => velocity.Value));

            // The movement peak is the first local speed maximum above half the range, and the
            // onset is the last local minimum before it. Example: maxima 0.3 at index 4 and 0.9 at
            // index 9, with minima at 2 and 6, give peak 9 and onset index 6. Either First throws
            // when nothing matches.
            var peakMaximumIndex = velocityMaximumIndicesResampled.First(maximumIndex => normalizedVelocitiesResampled[maximumIndex].Value > 0.5f);
            var precedingMinimumIndex = velocityMinimumIndicesResampled.AsEnumerable().Reverse().First(index => index < peakMaximumIndex);
            var reactionTimeResampled = normalizedVelocitiesResampled[precedingMinimumIndex].Time;

            var velocities = ComputeVelocities(records);
            // The grid can miss the true onset by up to half a sample, so raw speeds within ±0.025
            // s of the coarse onset are searched for the slowest one. Strict less-than keeps the
            // earliest of equal minima.
            var velocitiesAround = velocities.Where(record => reactionTimeResampled - (sampleTimeDelta / 2f) <= record.Time && record.Time <= reactionTimeResampled + (sampleTimeDelta / 2f));

            // Raw samples sparser than the grid can leave this window empty, and then the coarse
            // time is returned.
            if (velocitiesAround.Count() == 0)
                return reactionTimeResampled;

            var lowestVelocityTime = 0f;
            var lowestVelocity = float.PositiveInfinity;
            foreach (var record in velocitiesAround)
            {
                if (record.Value < lowestVelocity)
                {
                    lowestVelocity = record.Value;
                    lowestVelocityTime = record.Time;
                }
            }

            return lowestVelocityTime;
        }

        /// <summary>
        /// Finds the end of the movement phase from the resampled, doubly smoothed y, which is
        /// negated when reversed and so has its minima and maxima swapped.
        /// </summary>
        public static float ComputeEndPhaseTime(IEnumerable<Record<Vector2>> records, float reactionTime, bool reversed = false)
        {
            var multiplier = reversed ? -1f : 1f;
            var resampledRecordsY = Resample(records.Select(record => new Record<float> { Time = record.Time, Value = record.Value.y * multiplier }));

            var smoothedYs1 = GetSmooth(resampledRecordsY.Select(record => record.Value));
            var smoothedYs = AssembleDataToRecord(resampledRecordsY.Select(recordY => recordY.Time), GetSmooth(smoothedYs1));
            (var yMinimumIndices, var yMaximumIndices) = GetExtrema(smoothedYs.Select(record => record.Value));

            var smallestTimeDifference = float.MaxValue;
            var maximumIndex = 0;
            // Picks the y maximum nearest after the reaction time. Maxima come in ascending index
            // and time, so the first candidate already has the smallest difference. If none lies
            // at or after reactionTime, maximumIndex stays 0.
            foreach (var candidateIndex in yMaximumIndices.Select(maximum => (maximum, time: smoothedYs[maximum].Time)).Where(maximumTimePair => maximumTimePair.time >= reactionTime).Select(maximumTimePair => maximumTimePair.maximum))
            {
                var diff = Mathf.Abs(smoothedYs[candidateIndex].Time - reactionTime);

                if (diff < smallestTimeDifference)
                {
                    smallestTimeDifference = diff;
                    maximumIndex = candidateIndex;
                }
            }

            // Central-difference speeds of the smoothed y. Entry i belongs to position i + 1,
            // which is why the indices are shifted below.
            var velocities = ComputeVelocities(smoothedYs);
            int minimumIndex;
            int minimumRawIndex;


            // First strategy: pass one further maximum after the chosen one, then take the next
            // minimum as the phase end. Example: maxima at 10 and 20 with minima at 15 and 25 give
            // end index 25. Any missing extremum makes First throw InvalidOperationException.
            try
            {
                var secondMaximumIndex = yMaximumIndices.First(maxIndex => maxIndex > maximumIndex);
                minimumRawIndex = yMinimumIndices.First(minIndex => minIndex > secondMaximumIndex);
                Debug.Log("Computing end-phase time using phase analysis");
            } catch (InvalidOperationException)
            {
                // Second strategy: take the first y minimum after the maximum, shift it into
                // velocity indexing, find the next speed maximum and shift back. Example: a
                // minimum at position 15 becomes velocity index 14, and a speed maximum at
                // velocity 18 gives position 19.
                try
                {
                    minimumIndex = yMinimumIndices.First(minIndex => minIndex > maximumIndex) - 1;
                    // Velocity i stands for position i + 1.
                    minimumRawIndex = GetExtrema(velocities.Select(record => record.Value)).Item2.First(velMaximumIndex => velMaximumIndex > minimumIndex) + 1;
                    Debug.Log("Computing end-phase time using velocities");
                } catch (InvalidOperationException)
                {
                    // Last resort: the phase lasts three times the span from the reaction time to
                    // the chosen maximum. Example: reaction at 1.0 s and maximum at 1.2 s give 1.6
                    // s. With no maximum after the reaction time, index 0 is used and the span can
                    // be negative.
                    var fromPhaseBeginToReactionTime = smoothedYs[maximumIndex].Time - reactionTime;
                    Debug.Log("Computing end-phase time using 3 times the phase beginning.");
                    return reactionTime + (fromPhaseBeginToReactionTime * 3f);
                }
            }

            return smoothedYs[minimumRawIndex].Time;
        }

        /// <summary>
        /// Returns the mean y speed during the phase while y is above and while it is below a
        /// reference level. Each fallback picks the reference differently, because Average on an
        /// empty sequence, here or inside AverageAboveBelowAvg, throws InvalidOperationException.
        /// Unlike the other phase methods, y is never negated here.
        /// </summary>
        public static (float MeanTopVelocity, float MeanBottomVelocity) ComputeVelocitiesTopBottom(IEnumerable<Record<Vector2>> records, float reactionTime, float endPhaseTime)
        {
            var yValues = Resample(records.Select(record => new Record<float> { Time = record.Time, Value = record.Value.y }));
            // This query is lazy and is filtered again on each enumeration. Samples exactly at
            // reactionTime or endPhaseTime count both in the phase and in the outside means below.
            var yPhaseRecords = yValues.Where(record => reactionTime <= record.Time && record.Time <= endPhaseTime);

            Debug.Log($"Computing velocities top & bottom...\n");

            // First try with the average from before the phase begin and after the phase end
            Debug.Log($"\tTrying with combined average from before phase and after phase...\n");
            try
            {
                // The reference is the mean of the samples outside the phase on both sides. This
                // can also fail when outside samples exist but the phase never stays two
                // consecutive samples on one side of the mean, which is why the one-sided means
                // are still tried.
                var meanYRecord = yValues.Where(record => record.Time <= reactionTime || endPhaseTime <= record.Time).Average(record => record.Value);

                return AverageAboveBelowAvg(yPhaseRecords, meanYRecord);
            }
            catch (InvalidOperationException) { }

            // Try with the average after the phase only
            Debug.Log($"\tTrying with combined average from after phase...\n");
            try
            {
                var meanYRecord = yValues.Where(record => record.Time >= endPhaseTime).Average(record => record.Value);

                return AverageAboveBelowAvg(yPhaseRecords, meanYRecord);
            }
            catch (InvalidOperationException) { }

            // Try with the average before the phase only
            Debug.Log($"\tTrying with combined average from before phase...\n");
            try
            {
                var meanYRecord = yValues.Where(record => record.Time <= reactionTime).Average(record => record.Value);

                return AverageAboveBelowAvg(yPhaseRecords, meanYRecord);
            }
            catch (InvalidOperationException) { }

            // Try with both values on either side of the mid point
            Debug.Log($"\tTrying with splitting in the middle...\n");
            // Final fallback with no reference level: phase speeds are split at half the phase
            // record count, with the first part reported as top and the rest as bottom. Example:
            // 10 phase records give 8 speeds, and the first 5 are averaged as top and the last 3
            // as bottom. Fewer than 6 records give (0, 0).
            var yPhaseRecordsCount = yPhaseRecords.Count();
            if (yPhaseRecordsCount < 6)
                return (0, 0);

            if (yPhaseRecords.Count() < 3)
                return (0, 0);

            var yVelocities = ComputeVelocities(yPhaseRecords);
            return (yVelocities.Select(record => record.Value).Take(yPhaseRecordsCount / 2).Average(),
                    yVelocities.Select(record => record.Value).Skip(yPhaseRecordsCount / 2).Average());
        }

        /// <summary>
        /// Splits the phase into runs at or above, and at or below, the reference, so values equal
        /// to it fall in both. Runs shorter than 2 are dropped, and speeds are taken within each
        /// run so no difference spans a gap. Example: values 1,3,4,2,0,5 with reference 2 give
        /// above-runs [3,4,2] and [5] (dropped), and below-runs [1] (dropped) and [2,0]. Throws
        /// when either side has no speeds.
        /// </summary>
        private static (float, float) AverageAboveBelowAvg(IEnumerable<Record<float>> records, float average)
        {
            var yVelocitiesAboveAvgCOP = records.SplitIntoSequences(record => record.Value >= average).Where(sequence => sequence.Count >= 2).Select(sequence => ComputeVelocities2(sequence)).MergeSequences().Select(velocityRecord => velocityRecord.Value);
            var yVelocitiesBelowAvgCOP = records.SplitIntoSequences(record => record.Value <= average).Where(sequence => sequence.Count >= 2).Select(sequence => ComputeVelocities2(sequence)).MergeSequences().Select(velocityRecord => velocityRecord.Value);
            return (yVelocitiesAboveAvgCOP.Average(), yVelocitiesBelowAvgCOP.Average());
        }

        /// <summary>
        /// Puts each maximal run of consecutive elements that satisfy the predicate into its own
        /// list, in input order. Failing elements only end the current run and are dropped.
        /// Example: x &gt; 0 on 1,2,0,3 gives [[1,2],[3]], and empty input gives an empty list.
        /// </summary>
        public static List<List<T>> SplitIntoSequences<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            var sequences = new List<List<T>>();
            var currentSequence = new List<T>();

            foreach (var el in collection)
            {
                if (predicate(el))
                {
                    currentSequence.Add(el);

                } else
                {
                    if (currentSequence.Count > 0)
                    {
                        sequences.Add(currentSequence);
                        currentSequence = new List<T>();
                    }
                }
            }

            // Keeps a run that lasts to the end of the input.
            if (currentSequence.Count > 0)
            {
                sequences.Add(currentSequence);
            }

            return sequences;
        }

        /// <summary>
        /// Merges all the collections into a single List.
        /// </summary>
        public static List<T> MergeSequences<T>(this IEnumerable<IEnumerable<T>> collection)
        {
            var merged = new List<T>();

            collection.ForEach(sequence => sequence.ForEach(element => merged.Add(element)));

            return merged;
        }

        /// <summary>
        /// Central-difference speed: for each interior record, the distance between its neighbours
        /// divided by their time gap, stamped with the record's own time. The output has two fewer
        /// entries than the input, so index i matches input i + 1. Fewer than two records make
        /// ElementAt throw, and exactly two give an empty list. Example: (0,0) at 0 s and (0,0.3)
        /// at 0.1 s around a record at 0.05 s give 3 at 0.05 s.
        /// </summary>
        public static List<Record<float>> ComputeVelocities(IEnumerable<Record<Vector2>> records)
        {
            var result = new List<Record<float>>();

            Record<Vector2> previousRecord = default(Record<Vector2>);
            Record<Vector2> record = records.First();
            Record<Vector2> nextRecord = records.ElementAt(1);

            for (int i = 1; i < records.Count() - 1; i++)
            {
                previousRecord = record;
                record = nextRecord;
                nextRecord = records.ElementAt(i + 1);

                result.Add(new Record<float> {
                    Time = record.Time,
                    Value = ((nextRecord.Value - previousRecord.Value).magnitude) / (nextRecord.Time - previousRecord.Time)
                });
            }

            return result;
        }

        /// <summary>
        /// Backward-difference absolute speed: each record after the first gets |Δvalue/Δtime|
        /// against the record before it. The output has one fewer entry, so a single record gives
        /// an empty list. Example: 1 at 0 s then 1.5 at 0.05 s give 10 at 0.05 s.
        /// </summary>
        public static List<Record<float>> ComputeVelocities2(IEnumerable<Record<float>> records)
        {
            var result = new List<Record<float>>();

            Record<float> previousRecord = default(Record<float>);
            Record<float> record = records.First();

            for (int i = 1; i < records.Count(); i++)
            {
                previousRecord = record;
                record = records.ElementAt(i);

                result.Add(new Record<float>
                {
                    Time = record.Time,
                    Value = Mathf.Abs((record.Value - previousRecord.Value) / (record.Time - previousRecord.Time))
                });
            }

            return result;
        }

        /// <summary>
        /// Scalar form of the central-difference speed, using the absolute value of the change. It
        /// has the same length, indexing and minimum-input rules as the Vector2 overload.
        /// </summary>
        public static List<Record<float>> ComputeVelocities(IEnumerable<Record<float>> records)
        {
            var result = new List<Record<float>>();

            Record<float> previousRecord = default(Record<float>);
            Record<float> record = records.First();
            Record<float> nextRecord = records.ElementAt(1);

            for (int i = 1; i < records.Count() - 1; i++)
            {
                previousRecord = record;
                record = nextRecord;
                nextRecord = records.ElementAt(i + 1);

                result.Add(new Record<float>
                {
                    Time = record.Time,
                    Value = Mathf.Abs((nextRecord.Value - previousRecord.Value) / (nextRecord.Time - previousRecord.Time))
                });
            }

            return result;
        }

        /// <summary>
        /// Mean lean-angle speed over the phase: raw y inside [reactionTime, endPhaseTime] is
        /// resampled, converted to angles and differenced centrally. An empty window makes Resample
        /// throw, and fewer than three resampled points make ComputeVelocities or Average throw.
        /// </summary>
        public static float ComputeLeanAngleYVelocity(IEnumerable<Record<Vector2>> records, float reactionTime, float endPhaseTime)
        {
            var velocities = ComputeVelocities(ConvertToLeanAnglesY(Resample(records.Where(record => reactionTime <= record.Time &&
                                                                                                      record.Time <= endPhaseTime)
                                                                    .Select(record => new Record<float> { Time = record.Time, Value = record.Value.y }))));

            return velocities.Select(record => record.Value).Average();
        }

        /// <summary>
        /// Lazy per-sample conversion. It feeds the y value as both components of the vector, keeps
        /// only the y displacement and turns it into an angle using
        /// Variables.Instance.PatientHeight.
        /// </summary>
        private static IEnumerable<Record<float>> ConvertToLeanAnglesY(IEnumerable<Record<float>> cogYs)
        {
            return cogYs.Select(cogYRecord => new Record<float> {
                Time = cogYRecord.Time,
                Value = PlatformInputHandler.GetLeanAngleY(
                    PlatformInputHandler.GetDisplacementFromCOP(Vector2.one * cogYRecord.Value).y,
                    Variables.Instance.PatientHeight
                )
            });
        }

        /// <summary>
        /// Returns turning-point indices as (minima, maxima). Index 0 is always an extremum: a
        /// maximum if it is greater than the next value, otherwise a minimum. Each later turn is
        /// recorded at the last index before the direction changes. Equal neighbours are skipped,
        /// so a plateau is reported at its last index, and the final index is never recorded.
        /// Example: 1,3,2,4 gives minima [0,2] and maxima [1].
        /// </summary>
        public static (List<int>, List<int>) GetExtrema(IEnumerable<float> values)
        {
            var minimumIndices = new List<int>();
            var maximumIndices = new List<int>();

            if (values.Count() == 0)
                return (minimumIndices, maximumIndices);
            else if (values.Count() == 1)
            {
                minimumIndices.Add(0);
                maximumIndices.Add(0);
                return (minimumIndices, maximumIndices);
            }

            bool minimum; // remembers the type of the last extrema found
            if (values.First() > values.ElementAt(1)) // determines the type of the first extrema
            {
                maximumIndices.Add(0);
                minimum = false;
            } else
            {
                minimumIndices.Add(0);
                minimum = true;
            }

            int index = 1;
            float previous = values.First();
            // check each extrema after this one, ignoring the last one
            foreach (float value in values.Skip(1))
            {
                if (previous != value) // if the value has changed
                {
                    var currentIsMinimum = previous < value;
                    // The flag minimum means the series is rising. When the new step goes the
                    // other way, the previous point is recorded as the opposite turn.
                    if (minimum != currentIsMinimum) // if the extrema type has changed
                    {
                        if (minimum)
                        {
                            maximumIndices.Add(index - 1);
                        } else
                        {
                            minimumIndices.Add(index - 1);
                        }
                        minimum = currentIsMinimum;
                    }
                }
                previous = value;
                ++index;
            }

            return (minimumIndices, maximumIndices);
        }

        /// <summary>
        /// Maps values linearly so that the minimum becomes 0 and the maximum 1. Empty input makes
        /// Min throw.
        /// </summary>
        public static IEnumerable<float> Normalize(IEnumerable<float> values)
        {
            return Normalize(values, values.Min(), values.Max());
        }

        public static IEnumerable<float> Normalize(IEnumerable<float> values, float min, float max)
        {
            return values.Select(value => Mathf.InverseLerp(min, max, value));
        }

        /// <summary>
        /// Smooths each axis on its own. Both lists keep the input's length, so they pair up by
        /// index.
        /// </summary>
        public static List<Vector2> GetSmooth(IEnumerable<Vector2> values)
        {
            var smoothX = GetSmooth(values.Select(value => value.x));
            var smoothY = GetSmooth(values.Select(value => value.y));

            var result = new List<Vector2>();

            for (int i = 0; i < smoothX.Count; i++)
            {
                result.Add(new Vector2(smoothX[i], smoothY[i]));
            }

            return result;
        }

        /// <summary>
        /// Symmetric five-point weighted average with weights -3, 12, 17, 12, -3 over 35, and
        /// output as long as the input. Example: a constant input stays unchanged, while a lone 10
        /// among zeros becomes about 4.86 at its own position, 3.43 beside it and -0.86 two away.
        /// Empty input throws.
        /// </summary>
        public static List<float> GetSmooth(IEnumerable<float> values)
        {
            var coefficients = new float[] {
                17f,
                12f,
                -3f
            };
            // 17 + 2 × (12 − 3) = 35, because the two outer coefficients apply on both sides.
            var weightSum = coefficients.First() + (coefficients.Skip(1).Sum() * 2);
            var shiftStackAmount = coefficients.Count() - 1;
            // Repeating each end value twice lets the window reach two positions past either end,
            // so edge outputs lean toward the end value.
            var beginStackValue = Enumerable.Repeat(values.First(), shiftStackAmount);
            var endStackValue = Enumerable.Repeat(values.Last(), shiftStackAmount);
            var paddedValues = beginStackValue.Concat(values).Concat(endStackValue);

            var smoothed = new List<float>();

            // foreach value
            for (int i = 0; i < values.Count(); i++)
            {
                float smoothedValue = 0f;

                // foreach left coefficients
                for (int j = shiftStackAmount; j > 0; j--)
                {
                    // The left side reads padded positions i and i+1 with coefficients 2 and 1.
                    // The right side reads i+2 (the value itself) through i+4 with coefficients 0,
                    // 1 and 2.
                    smoothedValue += paddedValues.ElementAt(i + shiftStackAmount - j) * coefficients[j];
                }

                // foreach right coefficients
                for (int j = 0; j <= shiftStackAmount; j++)
                {
                    smoothedValue += paddedValues.ElementAt(i + shiftStackAmount + j) * coefficients[j];
                }

                smoothed.Add(smoothedValue / weightSum);
            }
            
            return smoothed;
        }

        /// <summary>
        /// Linear interpolation onto a uniform grid. The first record is kept as is, then there is
        /// one sample every 0.05 s, each interpolated between the first record at or past that time
        /// and the record before it. Output stops at the first grid time beyond the last record.
        /// Records must be in time order. Example: times 0, 0.03 and 0.08 with values 0, 3 and 8
        /// give (0,0) and (0.05,5).
        /// </summary>
        public static List<Record<float>> Resample(IEnumerable<Record<float>> records)
        {
            var currentTimeBin = records.First().Time + sampleTimeDelta;
            var result = new List<Record<float>>();
            result.Add(records.First());
            var recordsCount = records.Count();

            int position = 0;
            while (true)
            {
                bool weAreDone = false;
                // Position only moves forward, and record 0 always lies before the first grid
                // time. So once the loop stops, position is at least 1 and position − 1 is valid.
                while (records.ElementAt(position).Time < currentTimeBin)
                {
                    ++position;
                    if (position == recordsCount)
                    {
                        weAreDone = true;
                        break;
                    }
                }

                if (weAreDone)
                    return result;

                var nextRecord = records.ElementAt(position);
                var previousRecord = records.ElementAt(position - 1);

                var positionLerp = Mathf.InverseLerp(previousRecord.Time, nextRecord.Time, currentTimeBin);
                var newValue = Mathf.Lerp(previousRecord.Value, nextRecord.Value, positionLerp);

                result.Add(new Record<float> { Time = currentTimeBin, Value = newValue });

                currentTimeBin += sampleTimeDelta;
            }
        }

        /// <summary>
        /// Uses the same grid and stopping rule as the scalar overload, interpolating both
        /// coordinates.
        /// </summary>
        public static List<Record<Vector2>> Resample(IEnumerable<Record<Vector2>> records)
        {
            var currentTimeBin = records.First().Time + sampleTimeDelta;
            var result = new List<Record<Vector2>>();
            result.Add(records.First());
            var recordsCount = records.Count();

            int position = 0;
            while (true)
            {
                bool weAreDone = false;
                while (records.ElementAt(position).Time < currentTimeBin)
                {
                    ++position;
                    if (position == recordsCount)
                    {
                        weAreDone = true;
                        break;
                    }
                }

                if (weAreDone)
                    return result;

                var nextRecord = records.ElementAt(position);
                var previousRecord = records.ElementAt(position - 1);

                var positionLerp = Mathf.InverseLerp(previousRecord.Time, nextRecord.Time, currentTimeBin);
                var newValue = Vector2.Lerp(previousRecord.Value, nextRecord.Value, positionLerp);

                result.Add(new Record<Vector2> { Time = currentTimeBin, Value = newValue });

                currentTimeBin += sampleTimeDelta;
            }
        }

        /// <summary>
        /// Pairs the i-th time with the i-th value. The output length follows time, and a shorter
        /// value sequence makes ElementAt throw.
        /// </summary>
        public static List<Record<T>> AssembleDataToRecord<T>(IEnumerable<float> time, IEnumerable<T> value)
        {
            var result = new List<Record<T>>();
            for (int i = 0; i < time.Count(); i++)
            {
                result.Add(new Record<T> { Time = time.ElementAt(i), Value = value.ElementAt(i) });
            }
            return result;
        }
    }
}
