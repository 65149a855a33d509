/*
 * Defines the value types that carry balance-test measurements and the store that keeps them
 * across scenes. OneFootResult holds one foot's timings and floor velocities, and Result pairs two
 * of them with a weight symmetry. Both types support +, * and / so that trials can be summed and
 * averaged field by field. Variables keeps one Result slot per condition and trial, fills them
 * through SetResult, and averages or maximises them on request. Its static tables give norm values
 * per age range for each of the six conditions.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LorreNix;

namespace MCT
{
    /// <summary>
    /// Holds results of a condition-trial pair
    /// </summary>
    public struct OneFootResult
    {
        public float ReactionTime;
        public float EndPhaseTime;
        public float VelocityTop;
        public float VelocityBottom;

        /// <summary>
        /// EndPhaseTime is not set here, but a struct field defaults to 0, so every field of Zero
        /// is 0. Zero is the seed when results are summed.
        /// </summary>
        public static OneFootResult Zero { get { return new OneFootResult() { ReactionTime = 0, VelocityTop = 0, VelocityBottom = 0 }; } }

        /// <summary>
        /// Leaves out EndPhaseTime, which only ToJson and the arithmetic operators carry. Numbers
        /// here follow the current culture, unlike ToJson.
        /// </summary>
        public override string ToString()
        {
            return $"Result => " +
                $"ReactionTime: {ReactionTime}s" +
                $", VelocityTop: {VelocityTop}°/s" +
                $", VelocityBottom: {VelocityBottom}°/s";
        }

        /// <summary>
        /// Adds field by field so trials can be accumulated before dividing; e.g. reaction times
        /// 0.2 and 0.3 add up to 0.5.
        /// </summary>
        public static OneFootResult operator +(OneFootResult a, OneFootResult b)
        {
            return new OneFootResult()
            {
                ReactionTime = a.ReactionTime + b.ReactionTime,
                EndPhaseTime = a.EndPhaseTime + b.EndPhaseTime,
                VelocityTop = a.VelocityTop + b.VelocityTop,
                VelocityBottom = a.VelocityBottom + b.VelocityBottom
            };
        }

        public static OneFootResult operator *(OneFootResult a, float multiplier)
        {
            return new OneFootResult()
            {
                ReactionTime = a.ReactionTime * multiplier,
                EndPhaseTime = a.EndPhaseTime * multiplier,
                VelocityTop = a.VelocityTop * multiplier,
                VelocityBottom = a.VelocityBottom * multiplier
            };
        }

        /// <summary>
        /// Implemented as multiplication by the reciprocal, so 0.5 / 2 gives 0.25. A divider of 0
        /// does not throw: it gives infinities, or NaN for fields that are 0.
        /// </summary>
        public static OneFootResult operator /(OneFootResult a, float divider)
        {
            return a * (1f / divider);
        }

        /// <summary>
        /// Export one result for a foot into a json string
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            // Each number goes through FormattableString.Invariant so the decimal mark is always a
            // point; e.g. 0.25 is written as 0.25 even under a culture that would print 0,25. The
            // doubled braces produce the literal { and } of the JSON object.
            return $"{{ " +
                System.FormattableString.Invariant($"\"reaction_time\": {ReactionTime}, ") +
                System.FormattableString.Invariant($"\"end_phase_time\": {EndPhaseTime}, ") +
                System.FormattableString.Invariant($"\"velocity_top\": {VelocityTop}, ") +
                System.FormattableString.Invariant($"\"velocity_bottom\": {VelocityBottom} }}");
        }
    }

    /// <summary>
    /// Holds results of a condition-trial pair combining results of both feet
    /// </summary>
    public class Result
    {
        /// <summary>
        /// In a new Result() this starts as a default SideValues with both feet zeroed; the
        /// operators' nested initializers then set Left and Right in place.
        /// </summary>
        public SideValues<OneFootResult> FootResults; // ReactionTime/EndPhaseTime
        /// <summary>
        /// GetWeightSymmetry in StatokinesigramManager produces values on this scale: -1 when all
        /// weight is on the left foot and 1 when all weight is on the right.
        /// </summary>
        public float WeightSymmetry; // Weight symmetry, from -1.0f to 1.0f
        public float VelocityTop; // Velocity of the top floor
        public float VelocityBottom; // Velocity of the bottom floor

        /// <summary>
        /// Return the default result. Every value will be defaulted aswell.
        /// </summary>
        public static Result Zero { get { return new Result() { FootResults = (OneFootResult.Zero, OneFootResult.Zero), WeightSymmetry = 0}; } }

        /// <summary>
        /// Overwrites the floor velocities with the sum of both feet's values and returns this same
        /// instance so the call can be chained; e.g. left top 5 and right top 7 give VelocityTop
        /// 12.
        /// </summary>
        public Result EstimateVelocitiesFromFootResults()
        {
            VelocityTop = FootResults.Left.VelocityTop + FootResults.Right.VelocityTop;
            VelocityBottom = FootResults.Left.VelocityBottom + FootResults.Right.VelocityBottom;
            return this;
        }


        public override string ToString()
        {
            // Velocities are printed with two decimals (F2), while WeightSymmetry uses default
            // formatting.
            return $"WeightSymmetry: {WeightSymmetry}, VelocityTop: {VelocityTop:F2}°/s, VelocityBottom: {VelocityBottom:F2}°/s, Left: { FootResults.Left}, Right: {FootResults.Right}";
        }

        /// <summary>
        /// The FootResults = { ... } initializer assigns Left and Right on the new instance's own
        /// struct field instead of building a new SideValues. All four per-foot fields,
        /// EndPhaseTime included, are added through OneFootResult's operator.
        /// </summary>
        public static Result operator +(Result a, Result b)
        {
            return new Result()
            {
                FootResults = { Left = a.FootResults.Left + b.FootResults.Left, Right = a.FootResults.Right + b.FootResults.Right },
                WeightSymmetry = a.WeightSymmetry + b.WeightSymmetry,
                VelocityTop = a.VelocityTop + b.VelocityTop,
                VelocityBottom = a.VelocityBottom + b.VelocityBottom
            };
        }

        /// <summary>
        /// Scales every field by the same factor, both feet included.
        /// </summary>
        public static Result operator *(Result a, float multiplier)
        {
            return new Result()
            {
                FootResults = { Left = a.FootResults.Left * multiplier, Right = a.FootResults.Right * multiplier },
                WeightSymmetry = a.WeightSymmetry * multiplier,
                VelocityTop = a.VelocityTop * multiplier,
                VelocityBottom = a.VelocityBottom * multiplier
            };
        }

        /// <summary>
        /// Uses the same reciprocal approach as OneFootResult, so averaging three trials multiplies
        /// every field by 1/3.
        /// </summary>
        public static Result operator /(Result a, float divider)
        {
            return a * (1f / divider);
        }

        /// <summary>
        /// Export this result into a json string
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            // Exports only the two feet and WeightSymmetry. Floor velocities appear inside each
            // foot's object; the Result-level VelocityTop and VelocityBottom are not written.
            return $"{{ " +
                $"\"left\": {FootResults.Left.ToJson()}, " +
                $"\"right\": {FootResults.Right.ToJson()}, " +
                System.FormattableString.Invariant($"\"weight_symmetry\": {WeightSymmetry} }}");
        }
    }

    /// <summary>
    /// Holds left and right values in this order.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public struct SideValues<T>
    {
        public T Left;
        public T Right;
        /// <summary>
        /// Apply func to both left and right values and return the Mapped instance.
        /// </summary>
        /// <param name="func">A function that takes T as parameter and return T</param>
        /// <returns></returns>
        public SideValues<T> Map(System.Func<T, T> func)
        {
            // The tuple is turned into SideValues by the implicit operator below, so Map returns a
            // new value and leaves this one untouched.
            return ( func(Left), func(Right) );
        }
        /// <summary>
        /// Cast (Left, Right) tuple into SideValues.
        /// </summary>
        /// <param name="tuple"></param>
        public static implicit operator SideValues<T>((T Left, T Right) tuple) => new SideValues<T>() { Left = tuple.Left, Right = tuple.Right };

        public override string ToString()
        {
            return $"[SideValues] Left = {Left} | Right = {Right}";
        }
    }

    /// <summary>
    /// Variables is a singleton that contains all variables that need to transit between Scenes.
    /// Do not put any logic in it please.
    /// </summary>
    public class Variables : PersistentSingleton<Variables>
    {
        public const float MaxSymmetryDifference = 0.1f;
        public const float MaxTheoryReachable = 8;
        /// <summary>
        /// Sizes the Results table built in the constructor and fixes the length of every norm
        /// array. Each new float[ConditionNumber] initializer must list exactly this many values,
        /// or compilation fails.
        /// </summary>
        public const int ConditionNumber = 6;
        /// <summary>
        /// Number of trial slots created per condition, so trial indices 0 to 2 are valid for
        /// SetResult and GetResult.
        /// </summary>
        public const int TrialNumber = 3;

        public float PatientHeight = 170; // cm
        public bool Autovalidation = false; // Debug, set to "true" to auto-validate every action required from the patient (not necessarily the right data)

        public AgeRange AgeRange = AgeRange.From70To79; // Default

        /// <summary>
        /// Written each frame by StatokinesigramManager.HandleSymmetryIndicator while the platform
        /// reports consistent weight; it is left unchanged otherwise.
        /// </summary>
        public float Symmetry = 0; // Global symmetry, has to be ajusted to initial weight dispatch

        static Variables()
        {
            // Norm tables exist only for From70To79, From60To69 and From20To59. Looking up an age
            // range without an entry throws KeyNotFoundException from the dictionary indexer. Each
            // inner table holds ReactionTime_Left, MeanVelocity_Top, MeanVelocity_Bottom and
            // WeightSymmetry_Left, with one value per condition in condition order.
            _norms = new Dictionary<AgeRange, Dictionary<ResultSection, float[]>>()
            {
                {
                    AgeRange.From70To79
                    , new Dictionary<ResultSection, float[]>()
                    {
                        {
                            ResultSection.ReactionTime_Left
                            , new float[ConditionNumber]
                            {
                                0.2f,
                                0.15f,
                                0.14f,
                                0.2f,
                                0.16f,
                                0.16f
                            }
                        }, {
                            ResultSection.MeanVelocity_Top
                            , new float[ConditionNumber]
                            {
                                6f,
                                13f,
                                16f,
                                8f,
                                15f,
                                16f
                            }
                        }, {
                            ResultSection.MeanVelocity_Bottom
                            , new float[ConditionNumber]
                            {
                                0f,
                                1f,
                                1f,
                                0f,
                                2f,
                                4f
                            }
                        }, {
                            ResultSection.WeightSymmetry_Left
                            , new float[ConditionNumber]{0.175f, 0.175f, 0.185f, 0.195f, 0.2f, 0.19f}
                        }
                    }
                }
                , {
                    AgeRange.From60To69
                    , new Dictionary<ResultSection, float[]>()
                    {
                        {
                            ResultSection.ReactionTime_Left
                            , new float[ConditionNumber]
                            {
                                0.2f,
                                0.15f,
                                0.15f,
                                0.2f,
                                0.16f,
                                0.15f
                            }
                        },
                        {
                            ResultSection.MeanVelocity_Top
                            , new float[ConditionNumber]
                            {
                                12f,
                                14f,
                                14f,
                                9f,
                                13f,
                                16f
                            }
                        }, {
                            ResultSection.MeanVelocity_Bottom
                            , new float[ConditionNumber]
                            {
                                0f,
                                1f,
                                3f,
                                0f,
                                3f,
                                3f
                            }
                        }, {
                            ResultSection.WeightSymmetry_Left
                            , new float[ConditionNumber]{0.155f, 0.16f, 0.17f, 0.19f, 0.195f, 0.19f}
                        }
                    }
                }
                , {
                    AgeRange.From20To59
                    , new Dictionary<ResultSection, float[]>()
                    {
                        {
                            ResultSection.ReactionTime_Left
                            , new float[ConditionNumber]
                            {
                                0.2f,
                                0.16f,
                                0.16f,
                                0.2f,
                                0.16f,
                                0.15f
                            }
                        }, {
                            ResultSection.MeanVelocity_Top
                            , new float[ConditionNumber]
                            {
                                9f,
                                16f,
                                18f,
                                11f,
                                16f,
                                17f
                            }
                        }, {
                            ResultSection.MeanVelocity_Bottom
                            , new float[ConditionNumber]
                            {
                                0f,
                                0f,
                                2f,
                                0f,
                                3f,
                                4f
                            }
                        }, {
                            ResultSection.WeightSymmetry_Left
                            , new float[ConditionNumber]{0.21f, 0.205f, 0.205f, 0.255f, 0.205f, 0.235f}
                        }
                    }
                }
            };
        }

        /// <summary>
        /// All results.
        /// Indexed by Condition, then Trial
        /// </summary>
        private Dictionary<int, Dictionary<int, Result>> Results = new Dictionary<int, Dictionary<int, Result>>();

        /// <summary>
        /// Construct an instance of Variables.
        /// This only initializes result values, so that indexers aren't made when the data is requested.
        /// </summary>
        private Variables()
        {
            // Pre-creates every condition and trial key with a null Result. GetResult on an
            // unfilled slot therefore returns null instead of throwing, and the averaging methods
            // can skip the nulls. Indices outside 0..ConditionNumber-1 or 0..TrialNumber-1 still
            // throw KeyNotFoundException.
            Results = new Dictionary<int, Dictionary<int, Result>>();
            for (int condition = 0; condition < ConditionNumber; condition++)
            {
                Dictionary<int, Result> condResults = new Dictionary<int, Result>();
                for (int trial = 0; trial < TrialNumber; trial++)
                {
                    condResults.Add(trial, null);
                }
                Results.Add(condition, condResults);
            }
        }
        #region Norms
        /// <summary>
        /// Built once by the static constructor and shared by every caller. The arrays handed out
        /// by GetNorms are these same objects.
        /// </summary>
        private static Dictionary<AgeRange, Dictionary<ResultSection, float[]>> _norms;

        /// <summary>
        /// Retrieve norms arrays values given an age range and an Result section
        /// </summary>
        /// <returns>The Values as a reference, so modifications will be applied in-place</returns>
        /// <param name="ageRange">The given age range</param>
        /// <param name="resultSection">The result section name</param>
        public static float[] GetNorms(AgeRange ageRange, ResultSection resultSection)
        {
            // Maps each section onto a stored key. ReactionTime_Right has no table of its own and
            // returns the left reaction-time array, so both feet share one norm. Any other
            // section, the weight-symmetry ones included, falls to the default and throws; weight
            // symmetry is read through GetWeightSymmetryNormRanges.
            switch (resultSection)
            {
                case ResultSection.ReactionTime_Left:
                    return _norms[ageRange][ResultSection.ReactionTime_Left];
                case ResultSection.ReactionTime_Right:
                    return _norms[ageRange][ResultSection.ReactionTime_Left];
                case ResultSection.MeanVelocity_Top:
                    return _norms[ageRange][ResultSection.MeanVelocity_Top];
                case ResultSection.MeanVelocity_Bottom:
                    return _norms[ageRange][ResultSection.MeanVelocity_Bottom];
                default:
                    throw new KeyNotFoundException("Key is not handled, please use Variables.GetWeightSymmetryNormRanges instead.");
            }
        }

        public static float[] GetWeightSymmetryNormRanges(AgeRange ageRange)
        {
            // Returns the stored array itself, one value per condition.
            return _norms[ageRange][ResultSection.WeightSymmetry_Left];
        }

        public static float GetWeightSymmetryNormRange(AgeRange ageRange, int conditionIndex)
        {
            // conditionIndex must be 0 to ConditionNumber-1, or the array index throws
            // IndexOutOfRangeException.
            return GetWeightSymmetryNormRanges(ageRange)[conditionIndex];
        }

        /// <summary>
        /// Retrieve norms values given an age range, an Result section and a condition index
        /// </summary>
        /// <returns>The Values</returns>
        /// <param name="ageRange">The given age range</param>
        /// <param name="resultSection">The result section name</param>
        /// <param name="conditionIndex">The condition index</param>
        public static float GetNorm(AgeRange ageRange, ResultSection resultSection, int conditionIndex)
        {
            // Indexes the shared array; e.g. GetNorm(From70To79, MeanVelocity_Top, 1) reads 13.
            return GetNorms(ageRange, resultSection)[conditionIndex];
        }
        #endregion

        public void SetResult(int conditionIndex, int trialIndex, Result result)
        {
            // Replaces the slot outright. Passing null empties it, and the averaging methods then
            // ignore that trial.
            Results[conditionIndex][trialIndex] = result;
        }

        public Result GetResult(int conditionIndex, int trialIndex)
        {
            // Returns null for a trial that has not been set.
            return Results[conditionIndex][trialIndex];
        }

        /// <summary>
        /// Get highest results for every result values
        /// </summary>
        /// <returns></returns>
        public Result GetMaxima()
        {
            // Averages each condition over its non-null trials. A condition with no stored trial
            // averages to null and is dropped, so only tested conditions compete for the maxima.
            IEnumerable<Result> conditionResults = Results.Select(conditionToTrials => ComputeConditionAveragedResult(conditionToTrials.Value.Values)).Where(res => res != null);
            // With no result at all there is nothing to compare, so null is returned.
            if (conditionResults.Count() == 0) return null;

            // Each field takes its own maximum independently, so the values can come from
            // different conditions. Only ReactionTime is filled per foot; the other foot fields
            // stay 0. WeightSymmetry takes the signed maximum, so -0.3 loses to 0.1 even though it
            // is further from 0.
            return new Result()
            {
                FootResults = { Left = new OneFootResult() { ReactionTime = conditionResults.Select(res => res.FootResults.Left.ReactionTime).Max() }
                              , Right = new OneFootResult() { ReactionTime = conditionResults.Select(res => res.FootResults.Right.ReactionTime).Max() } },
                WeightSymmetry = conditionResults.Select(res => res.WeightSymmetry).Max(),
                VelocityTop = conditionResults.Select(res => res.VelocityTop).Max(),
                VelocityBottom = conditionResults.Select(res => res.VelocityBottom).Max(),
            };
        }

        public Result GetConditionAveragedResult(int conditionIndex)
        {
            // Nulls are filtered here and again inside ComputeConditionAveragedResult. Returns
            // null when the condition has no stored trial.
            return ComputeConditionAveragedResult(Results[conditionIndex].Values.Where(potentialResult => potentialResult != null));
        }

        public static Result ComputeConditionAveragedResult(IEnumerable<Result> results)
        {
            // Null entries are unset trials and do not count toward the divisor.
            IEnumerable<Result> availableResults = results.Where(res => res != null);
            if (availableResults.Count() == 0) return null;

            // Sums from Result.Zero and divides by the number of non-null results; e.g. two trials
            // with VelocityTop 10 and 14 give 24 / 2 = 12. The query is lazy, so each Count() call
            // enumerates the input again.
            return availableResults.Aggregate(Result.Zero, (sum, newOne) => sum + newOne, (res) => res / availableResults.Count());
        }
    }
}
