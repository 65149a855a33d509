/*
 * Turns a stream of recorded centre-of-gravity samples into posturography results and graph
 * images. UpdateSimpleResults must be called once per sample, in recording order, before
 * ComputeAdvancedResults: it keeps running averages, bounds, path length and duration, and the
 * sample count and duration it builds give the sample rate. ComputeAdvancedResults uses that rate
 * to run an FFT of the real CoG distance from the origin, finds the main frequency between 1 and 8
 * Hz, and fits confidence ellipses. It then draws the statokinesigram and spectrum into pixel
 * buffers. ToString reports everything with mm, s and Hz units.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using LorreNix.Math;
using LorreNix.PlatformPackage;
using Debug = UnityEngine.Debug;

namespace LorreNix.PlatformPackage
{
    public class AnalysisResult
    {
        public Vector2 averageCoG = Vector2.zero;
        public Vector2 averageRealCog = Vector2.zero;
        public Vector2 minBoundRealCoG = Vector2.zero;
        public Vector2 maxBoundRealCoG = Vector2.zero;
        public Vector2 amplitude = Vector2.zero;

        public float       length = 0.0f;
        public float     duration = 0.0f;
        public float   linearSpeed = 0.0f;
        public float  angularSpeed = 0.0f;
        public float detectedPatientHeight = 0.0f;

        /// <summary>
        /// Kept between calls to UpdateSimpleResults so each sample can be compared with the one
        /// before it.
        /// </summary>
        private Vector2 previousRealCoG = Vector2.zero;
        private DateTime previousDateTime;

        /// <summary>
        /// Band, in Hz, searched for the main frequency and shown on the spectrum graph.
        /// </summary>
        public const float minimalFrequency = 1.0f;        // Hz
        public const float maximalFrequency = 8.0f;       // Hz
        public float maximalMagnitude = 0.0f;
        public float mainFrequency = 0.0f;

        public Ellipse confidenceEllipse;
        public Ellipse confidenceEllipseReal;
        public float confidenceEllipseRealArea = 0f;

        public List<Vector2> statokinesigramGraphPoints = new List<Vector2>();
        public List<Vector2> frequencyGraphPoints = new List<Vector2>();
        public List<Vector2> confidenceEllipseGraphPoints = new List<Vector2>();

        public ThreadTexture statokinesigramGraphTexture = null;
        public ThreadTexture frequencyGraphTexture = null;
        public ThreadTexture confidenceEllipseGraphTexture = null;

        /// <summary>
        /// Pairs one FFT bin's frequency with its magnitude divided by the FFT length.
        /// </summary>
        [Serializable]
        private class FourierResult
        {
            public float frequency;
            public float magnitude;

            public FourierResult(float frequency, float magnitude)
            {
                this.frequency = frequency;
                this.magnitude = magnitude;
            }
        }

        /// <summary>
        /// Number of samples already passed to UpdateSimpleResults. It is the weight of the old
        /// value in every running average and the numerator of the sample rate.
        /// </summary>
        private int _dataCount = 0;

        public void UpdateSimpleResults(RecordedData recordedData)
        {
            // _dataCount is read before it is incremented at the end, so on the first call the
            // average becomes the sample itself.
            averageCoG     = AdaptativeAverage(averageCoG   , recordedData.staticVRCoG    , _dataCount);
            averageRealCog = AdaptativeAverage(averageRealCog  , recordedData.staticVRRealCoG, _dataCount);

            // The bounds start at the first position.
            if (_dataCount == 0) minBoundRealCoG = maxBoundRealCoG = recordedData.staticVRRealCoG;
            if (recordedData.staticVRRealCoG.x < minBoundRealCoG.x) minBoundRealCoG.x = recordedData.staticVRRealCoG.x;
            if (recordedData.staticVRRealCoG.x > maxBoundRealCoG.x) maxBoundRealCoG.x = recordedData.staticVRRealCoG.x;

            if (recordedData.staticVRRealCoG.y < minBoundRealCoG.y) minBoundRealCoG.y = recordedData.staticVRRealCoG.y;
            if (recordedData.staticVRRealCoG.y > maxBoundRealCoG.y) maxBoundRealCoG.y = recordedData.staticVRRealCoG.y;

            amplitude.x = Mathf.Abs(maxBoundRealCoG.x - minBoundRealCoG.x);
            amplitude.y = Mathf.Abs(maxBoundRealCoG.y - minBoundRealCoG.y);

            // The first sample has no predecessor, so it adds no distance and no time.
            float deltaValue = _dataCount > 0 ? Vector2.Distance(previousRealCoG, recordedData.staticVRRealCoG) : 0.0f;
            previousRealCoG = recordedData.staticVRRealCoG;

            // The absolute value makes the interval positive whichever timestamp is later.
            float deltaTime = Mathf.Abs(_dataCount > 0 ? (float)(previousDateTime - recordedData.date).TotalSeconds : 0.0f);
            previousDateTime = recordedData.date;

            length   += deltaValue  ;
            duration += deltaTime   ;

            // A zero interval gives 0 instead of dividing by zero. The first sample therefore
            // enters the linear speed average as 0.
            float linearSpeedValue = deltaTime == 0.0f ? 0.0f : deltaValue / deltaTime;
            linearSpeed = AdaptativeAverage(linearSpeed, linearSpeedValue, _dataCount);

            // Camera heights of 2.3 m or more are ignored; the detected height is the highest
            // reading below that.
            if (recordedData.cameraLocalPosition.y < 2.3f)
            {
                detectedPatientHeight = Mathf.Max(detectedPatientHeight, recordedData.cameraLocalPosition.y);
            }

            // if it didn't rotate at all
            //then angle == 90°
            //then sin(90°) = 1
            //then aSin(1) = 90°
            //So we should never get this value calculated
            //on a clear data (e.g. we never move)
            float angularSpeedValue = Mathf.Asin(deltaValue / (Mathf.Clamp(detectedPatientHeight, 1.67f, 2.5f) * 1000f * 0.5527f)) * Mathf.Rad2Deg / deltaTime;
             
            // A zero interval gives NaN (0/0) or Infinity, as on the first sample, and asin of a
            // ratio above 1 gives NaN. Such values are left out of the average.
            if (!float.IsNaN(angularSpeedValue) && !float.IsInfinity(angularSpeedValue))
                angularSpeed = AdaptativeAverage(angularSpeed, angularSpeedValue, _dataCount);

            // Add measures to the statokinesigram graph
            statokinesigramGraphPoints.Add((recordedData.staticVRCoG + Vector2.one)*0.5f);

            _dataCount++;
        }

        /// <summary>
        /// Expects UpdateSimpleResults to have seen the whole recording already, since _dataCount,
        /// duration and statokinesigramGraphPoints come from it.
        /// </summary>
        public void ComputeAdvancedResults(List<RecordedData> recordedData)
        {
            // Prevent computation if not enought data
            if (recordedData.Count < 64)
            {
                Console.LogError("[Analysis] Not enought data for computation", recordedData.Count + " data recorded but the minimum is 64.");
                return;
            }

            if (recordedData.Count > 16384)
            {
                Console.LogError("[Analysis] To many data for computation", recordedData.Count + " data recorded but the maximum is 16384.\nData array will be cropped.");
                // Keeps only the first 16384 samples, which is the FFT size used below.
                recordedData = recordedData.GetRange(0, 16384);
            }

            // Start computation counter
            Console.Log("[Analysis] Start computation", "", Analysis_Manager.Verbose);
            Stopwatch evaluateComputeTime = new Stopwatch();
            evaluateComputeTime.Start();

            // Compute the sample frequency of the measures
            float frequency = _dataCount / duration; // Recording data per seconds, over the whole recording

            // ---------- FFT TRANSFORMATION ----------

            // Create an array of complex numbers for the transformation
            Complex[] complexArray = new Complex[(int)Mathf.Pow(2f, Mathf.Max(14f, Mathf.Ceil(Mathf.Log(recordedData.Count, 2f))))];
            for (int i = 0; i < complexArray.Length; i++)
            {
                // Each input is the distance of the real CoG from the origin, so the spectrum
                // describes sway magnitude, not x or y alone.
                complexArray[i] = new Complex(i < recordedData.Count ? recordedData[i].staticVRRealCoG.magnitude : 0f, 0f);
            }

            // Make the Fast-Fourier transformation
            complexArray = FourierTransform.FFT(complexArray);

            Console.Log("[Analysis] FFT computation done", "Performed in " + evaluateComputeTime.Elapsed.TotalSeconds.ToString("F3") + "s", Analysis_Manager.Verbose);

            // ---------- FFT ANALYSIS ----------

            evaluateComputeTime.Restart();

            // Get frequency array of the FFT
            List<FourierResult> fourierResults = new List<FourierResult>();
            // Bin spacing is sample rate divided by FFT size, e.g. 50 Hz / 16384 ≈ 0.00305 Hz per
            // bin.
            float frequenciesStep = frequency / complexArray.Length;
            for (int i = 0; i < complexArray.Length; i++)
            {
                fourierResults.Add(new FourierResult(i * frequenciesStep, (float)complexArray[i].Magnitude() / complexArray.Length));
            }

            // Create results
            int iMinFrequency = fourierResults.FindLastIndex(x => x.frequency < minimalFrequency); // Clamp to min
            int iMaxFrequency = fourierResults.FindIndex(x => x.frequency > maximalFrequency);     // Clamp to max

            float maximalAttendedMagnitude = 0.0f;
            for (int i = iMinFrequency; i <= iMaxFrequency; i++)
            {
                // maximalMagnitude also takes the two boundary bins, while the test below keeps
                // mainFrequency strictly within 1–8 Hz. Using <= makes the highest-frequency bin
                // win on ties.
                if (maximalMagnitude <= fourierResults[i].magnitude)
                {
                    maximalMagnitude = fourierResults[i].magnitude;
                }

                if (fourierResults[i].frequency >= minimalFrequency && fourierResults[i].frequency <= maximalFrequency && maximalAttendedMagnitude <= fourierResults[i].magnitude)
                {
                    maximalAttendedMagnitude = fourierResults[i].magnitude;
                    mainFrequency = fourierResults[i].frequency;
                }
            }

            // Round the maximal magnitudes for better graph visualisation
            maximalMagnitude = maximalMagnitude > 5 ? Mathf.Ceil(maximalMagnitude / 7)*7 : Mathf.Ceil(maximalMagnitude);

            // Resamples the spectrum at 1024 evenly spaced frequencies from 1 to 8 Hz. For
            // example, i = 512 gives x ≈ 0.5005, about 4.503 Hz.
            for (int i = 0; i < 1024; i++)
            {
                float value = i / 1023f;
                float frequencyValue = Mathf.Lerp(minimalFrequency, maximalFrequency, value);

                // iA is the last bin below the target frequency and iB the next one, so the target
                // lies between them.
                int iA = fourierResults.FindLastIndex(x => x.frequency < frequencyValue);
                int iB = iA + 1;

                iA = Mathf.Clamp(iA, 0, fourierResults.Count - 1);
                iB = Mathf.Clamp(iB, 0, fourierResults.Count - 1);

                // When clamping puts both indices on the same bin, both magnitudes are equal and
                // the Lerp returns that bin's magnitude.
                float timeValue = Mathf.InverseLerp(fourierResults[iA].frequency, fourierResults[iB].frequency, frequencyValue);
                float magnitudeValue = Mathf.Lerp(fourierResults[iA].magnitude, fourierResults[iB].magnitude, timeValue);

                // Add attended frequency
                frequencyGraphPoints.Add(new Vector2(value, magnitudeValue / maximalMagnitude));
            }

            Console.Log("[Analysis] FFT analysis done", "Performed in " + evaluateComputeTime.Elapsed.TotalSeconds.ToString("F3") + "s", Analysis_Manager.Verbose);

            // ---------- Confidence ellipse ----------

            evaluateComputeTime.Restart();

            // The ellipse of real coordinates gives the area reported in mm²; the ellipse below,
            // in the normalised -1..1 space, is only used for drawing.
            confidenceEllipseReal =
                Ellipse.GetConfidenceEllipse(recordedData.Select(data => data.staticVRRealCoG).ToList());
            confidenceEllipseRealArea = confidenceEllipseReal.GetEllipseArea();

            confidenceEllipse =
                Ellipse.GetConfidenceEllipse(recordedData.Select(data => data.staticVRCoG).ToList());

            // Generate lines points
            confidenceEllipseGraphPoints = new List<Vector2>();
            // 361 points from 0° to 360° inclusive, so the last point meets the first and closes
            // the outline.
            for (int i = 0; i <= 360; i++)
            {
                // Uses the same (p + 1) / 2 mapping as the statokinesigram points, so the outline
                // lines up with the path.
                confidenceEllipseGraphPoints.Add((confidenceEllipse.GetCoordinatesFromAngle(i * Mathf.Deg2Rad) + Vector2.one) / 2.0f);
            }

            Console.Log("[Analysis] Confidence ellipse calculated", "Performed in " + evaluateComputeTime.Elapsed.TotalSeconds.ToString("F3") + "s", Analysis_Manager.Verbose);

            // ------------- GRAPH -------------

            evaluateComputeTime.Restart();

            // Create a thread safe texture from the statokinesigram graph data
            statokinesigramGraphTexture = new ThreadTexture(1024, 1024, Color.white);
            for (int i = 1; i < statokinesigramGraphPoints.Count; i++)
            {
                DrawLineOnTexture(statokinesigramGraphTexture, statokinesigramGraphPoints[i - 1], statokinesigramGraphPoints[i], SolviraColor.Blue, 3);
            }

            // Create a thread safe texture from the frequency graph data
            frequencyGraphTexture = new ThreadTexture(1024, 1024, Color.white);
            for (int i = 1; i < frequencyGraphPoints.Count; i++)
            {
                DrawLineOnTexture(frequencyGraphTexture, frequencyGraphPoints[i - 1], frequencyGraphPoints[i], SolviraColor.Blue, 2);
            }

            // Create a thread safe texture and draw the confidence ellipse over the statokinesigram graph
            confidenceEllipseGraphTexture = new ThreadTexture(1024, 1024, Color.clear);
            for (int i = 1; i < confidenceEllipseGraphPoints.Count; i++)
            {
                // The ellipse outline is drawn onto statokinesigramGraphTexture, on top of the
                // sway path drawn above it.
                DrawLineOnTexture(statokinesigramGraphTexture, confidenceEllipseGraphPoints[i - 1], confidenceEllipseGraphPoints[i], SolviraColor.Orange, 3);
            }

            Console.Log("[Analysis] Graphs created", "Performed in " + evaluateComputeTime.Elapsed.TotalSeconds.ToString("F3") + "s", Analysis_Manager.Verbose);
            evaluateComputeTime.Restart();
        }

        /// <summary>
        /// Converts 0..1 coordinates to pixels, e.g. 0.5 on a 1024-wide texture is 512. A
        /// coordinate of 1.0 maps to 1024, one past the last pixel, and SetPixel drops it.
        /// </summary>
        private void DrawLineOnTexture(ThreadTexture texture, Vector2 normalizedPoint1, Vector2 normalizedPoint2, Color color, int thickness)
        {
            Vector2Int point1 = new Vector2Int(Mathf.RoundToInt(normalizedPoint1.x * texture.width), Mathf.RoundToInt(normalizedPoint1.y * texture.height));
            Vector2Int point2 = new Vector2Int(Mathf.RoundToInt(normalizedPoint2.x * texture.width), Mathf.RoundToInt(normalizedPoint2.y * texture.height));

            texture.DrawLine(point1, point2, color, thickness, false);
        }

        /// <summary>
        /// Example: an average of 2 over 3 samples plus a new value of 6 gives (2 × 3 + 6) / 4 = 3.
        /// dynamic lets the same code run for float and Vector2 values.
        /// </summary>
        private T AdaptativeAverage<T>(T currentValue, T newValue, int currentCount)
        {
            // newAverage = (currentAverage * currentCount + newValue) / (currentCount+1)

            return (((dynamic)currentValue * (dynamic)currentCount) + (dynamic)newValue) / ((dynamic)currentCount + 1);
        }

        /// <summary>
        /// Stores pixels in a plain Color array, row by row, at index x + y × width. Drawing
        /// changes only this array until GeneratedTexture copies it into a Texture2D.
        /// </summary>
        [Serializable]
        public class ThreadTexture
        {
            public Color[] array;

            public int width;

            public int height;

            public ThreadTexture(int width, int height)
            {
                array = new Color[width * height];
                this.width = width;
                this.height = height;
            }

            public ThreadTexture(int width, int height, Color baseColor)
            {
                array = new Color[width * height];
                this.width = width;
                this.height = height;
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = baseColor;
                }
            }

            public void DrawLine(Vector2 point1, Vector2 point2, Color color, float thickness = 1, bool smooth = true)
            {
                // Proportionnaly with bounds
                int iMax = Mathf.CeilToInt((Mathf.Abs(point2.x - point1.x) + Mathf.Abs(point2.y - point1.y)));

                for (int i = 0; i < iMax; i++)
                {
                    var p = Vector2.Lerp(point1, point2, i / (float)iMax);

                    SetDot(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), color, thickness, smooth);
                }
            }

            private Color Opaque(Color c)
            {
                return new Color(c.r, c.g, c.b);
            }

            public void SetDot(int x, int y, Color color, float thickness = 1, bool smooth = true)
            {
                // The box covers floor(x − t/2) to ceil(x + t/2) on each axis, e.g. thickness 3 at
                // (10,10) covers 8..12, a 5×5 square.
                var p1 = new Vector2Int(Mathf.FloorToInt(x - thickness / 2.0f), Mathf.FloorToInt(y - thickness / 2.0f));
                var p2 = new Vector2Int(Mathf.CeilToInt (x + thickness / 2.0f), Mathf.CeilToInt (y + thickness / 2.0f));

                var distance = 0f;

                for (int i = p1.x; i <= p2.x; i++)
                {
                    for (int j = p1.y; j <= p2.y; j++)
                    {
                        distance = Vector2.Distance(new Vector2(i, j), new Vector2(x, y));

                        // With smooth set, alpha is scaled by distance over half the thickness and
                        // clamped. The centre pixel gets alpha 0, and pixels at half the thickness
                        // or farther get the colour's full alpha.
                        SetPixel(i, j, new Color(color.r, color.g, color.b, smooth ? Mathf.Clamp01(color.a * distance / (thickness * 0.5f)) : color.a));
                    }
                }
            }

            public void SetPixel(int x, int y, Color color)
            {
                // Pixels outside the buffer are skipped, so lines may run past the edges without
                // error.
                if (x < 0 || x >= width || y < 0 || y >= height)
                {
                    return;
                }

                // Both colours are made opaque before blending by the new alpha, so every written
                // pixel ends with alpha 1, even on a buffer cleared to transparent.
                array[x + (y * width)] = Color.Lerp(Opaque(array[x + (y * width)]), Opaque(color), color.a);
            }

            public Texture2D GeneratedTexture()
            {
                // A new Texture2D is created on every call; the caller owns it and must destroy
                // it.
                Texture2D result = new Texture2D(width, height);

                result.SetPixels(array);
                result.Apply();

                return result;
            }

            internal void ExportAsPNG(string path)
            {
                Texture2D renderedTexture = GeneratedTexture();

                if (renderedTexture)
                {
                    File.WriteAllBytes(path, renderedTexture.EncodeToPNG());
                    // The temporary texture is destroyed right after encoding, once the PNG bytes
                    // have been written.
                    UnityEngine.Object.Destroy(renderedTexture);
                }
            }
        }

        public override string ToString()
        {
            List<string> resultStrings = new List<string>();

            resultStrings.Add("Simple results:");

            resultStrings.Add(" - averageCoG: "         + averageCoG        .ToString("F2"));
            resultStrings.Add(" - averageRealCog: ["    + averageRealCog.x  .ToString("F2") + "mm, " + averageRealCog   .y.ToString("F2") + "mm]");

            resultStrings.Add(" - minBoundRealCoG: ["   + minBoundRealCoG.x .ToString("F2") + "mm, " + minBoundRealCoG  .y.ToString("F2") + "mm]");
            resultStrings.Add(" - maxBoundRealCoG: ["   + maxBoundRealCoG.x .ToString("F2") + "mm, " + maxBoundRealCoG  .y.ToString("F2") + "mm]");
            resultStrings.Add(" - amplitude: ["         + amplitude.x       .ToString("F2") + "mm, " + amplitude        .y.ToString("F2") + "mm]");
            resultStrings.Add(" - length: "             + length            .ToString("F2") + "mm");
            resultStrings.Add(" - duration: "           + duration          .ToString("F2") + "s");
            resultStrings.Add(" - linearSpeed: "        + linearSpeed       .ToString("F2") + "mm/s");
            resultStrings.Add(" - angularSpeed: "       + angularSpeed      .ToString("F2") + "°/s");
            resultStrings.Add(" - detectedPatientHeight: "       + detectedPatientHeight      .ToString("F2") + "m");

            resultStrings.Add("Advanced results:");

            resultStrings.Add(" - maximalMagnitude: "           + maximalMagnitude              .ToString("F2") + "mm");
            resultStrings.Add(" - mainFrequency: "              + mainFrequency                 .ToString("F2") + "Hz");
            resultStrings.Add(" - confidenceEllipseArea: "      + confidenceEllipseRealArea     .ToString("F2") + "mm²");

            return string.Join("\n", resultStrings);
        }
    } // class
} // namespace
