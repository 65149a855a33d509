/*
 * Smooths a stream of scalar readings with a Kalman filter whose state X holds the value and up to
 * three time derivatives, depending on the model. Apply is the usual entry point. It advances X
 * and its covariance P to the reading's time with Predict, then blends in the reading with Correct
 * and returns the filtered value. Both steps share X, P and modelDateTime, so Predict must run
 * before each Correct for the elapsed time to count.
 */
using System;
using LorreNix.PlatformPackage;
using UnityEngine;
using Vector4 = UnityEngine.Vector4;

public class KalmanFilter
{
    public enum KalmanModel { CONSTANT_VELOCITY, CONSTANT_ACCELERATION, CONSTANT_JERK }

    /// <summary>
    /// process_noise and R are diagonal; H is the diagonal (1,1,1,0), so the first three state
    /// entries take part in each correction.
    /// </summary>
    protected Matrix4x4 process_noise, P, H, R;

    /// <summary>
    /// The column-built transition matrices make x the value, y its rate, z the second derivative
    /// and w the third.
    /// </summary>
    protected Vector4 X;

    protected KalmanModel model;

    /// <summary>
    /// Scales elapsed milliseconds into model time: at 0.02, 50 ms gives a dt of 1.
    /// </summary>
    protected float timeCoefficient = 0.02f;
    private float processNoiseCoefficient, confidenceMesureCoefficient;

    /// <summary>
    /// Last reading passed to Apply, replayed by Wait.
    /// </summary>
    private float lastMeasure;
    protected DateTime modelDateTime;

    public KalmanFilter(Vector4 initial_state, KalmanModel model = KalmanModel.CONSTANT_VELOCITY, float process_noise = 0.01f, float confidence_mesure = 0.00121f, DateTime? initTime = null, float timeCoefficient = 0.02f)
    {
        this.timeCoefficient = timeCoefficient;

        // Set first because SetProcessNoise reads the model to choose its diagonal.
        this.model = model;
        X = initial_state;
        SetProcessNoise(process_noise);
        SetConfidenceMesure(confidence_mesure);
        H = Scale(new Vector4(1, 1, 1, 0));
        modelDateTime = (initTime == null) ? DateTime.Now : initTime.Value;
    }

    public Vector4 Predict(DateTime time)
    {
        // Uses the time since the previous Predict, then moves modelDateTime forward. For example,
        // constant velocity with X (10,2,0,0) and 50 ms gives dt 1 and X (12,2,0,0).
        float dt = (float)(time - modelDateTime).TotalMilliseconds * timeCoefficient; modelDateTime = time;
        Matrix4x4 F = ComputePassageMatrix(dt);
        Matrix4x4 Q = ComputeCovarianceProcess(dt);
        X = F * X;
        P = Add(F * P * F.transpose, Q);
        return X;
    }

    /// <summary>
    /// Extrapolates from the current state without changing X, P or modelDateTime.
    /// </summary>
    public Vector4 PredictWithoutChange(DateTime time)
    {
        float dt = (float)(time - modelDateTime).TotalMilliseconds * timeCoefficient;
        Matrix4x4 F = ComputePassageMatrix(dt);
        return F * X;
    }

    public Vector4 Correct(float measurement)
    {
        // The innovation compares x with the reading; because H also keeps y and z, the next two
        // entries become -y and -z.
        Vector4 Y = new Vector4(measurement, 0, 0, 0) - H * X;
        // R's nonzero diagonal keeps S invertible even though H leaves the fourth row and column
        // of HPH^T at zero, as long as the confidence value is nonzero.
        Matrix4x4 S = Add(H * P * H.transpose, R);
        Matrix4x4 K = P * H.transpose * S.inverse;
        X = X + K * Y;
        // The covariance shrinks by the gain's share: P becomes P minus KHP.
        P = Remove(P, K * H * P);
        return X;
    }

    public float Apply(float measurement, DateTime time)
    {
        lastMeasure = measurement;

        Predict(time);

        return Correct(measurement).x;
    }

    /// <summary>
    /// Feeds the last reading again at the current clock time so the estimate keeps advancing
    /// between readings.
    /// </summary>
    public void Wait() => Apply(lastMeasure, DateTime.Now);

    public void SetProcessNoise(float process_noise)
    {
        // Builds a diagonal noise matrix; models without a second or third derivative keep 1 in
        // those unused slots.
        this.process_noise = Scale(new Vector4(process_noise, process_noise, model == KalmanModel.CONSTANT_ACCELERATION || model == KalmanModel.CONSTANT_JERK ? process_noise : 1f, model == KalmanModel.CONSTANT_JERK ? process_noise : 1));
        processNoiseCoefficient = process_noise;
    }

    public void SetConfidenceMesure(float confidence_mesure)
    {
        // Also resets P, so calling this after filtering has started discards the accumulated
        // covariance.
        P = Scale(new Vector4(confidence_mesure, confidence_mesure, confidence_mesure, confidence_mesure));
        R = Scale(new Vector4(confidence_mesure, confidence_mesure, confidence_mesure, confidence_mesure));
        confidenceMesureCoefficient = confidence_mesure;
    }

    /// <summary>
    /// The first row advances x by dt times y, dt²/2 times z and dt³/6 times w where the model has
    /// them. Constant velocity zeroes z and w, and constant acceleration zeroes w.
    /// </summary>
    protected Matrix4x4 ComputePassageMatrix(float dt) =>
        model == KalmanModel.CONSTANT_VELOCITY ? new Matrix4x4(new Vector4(1, 0, 0, 0),
                                             new Vector4(dt, 1, 0, 0),
                                             new Vector4(0, 0, 0, 0),
                                             new Vector4(0, 0, 0, 0)) :
        (model == KalmanModel.CONSTANT_ACCELERATION) ? new Matrix4x4(new Vector4(1, 0, 0, 0),
                                             new Vector4(dt, 1, 0, 0),
                                             new Vector4(0.5f * dt * dt, dt, 1, 0),
                                             new Vector4(0, 0, 0, 0)) :
                                             new Matrix4x4(new Vector4(1, 0, 0, 0),
                                             new Vector4(dt, 1, 0, 0),
                                             new Vector4(0.5f * dt * dt, dt, 1, 0),
                                             new Vector4(Mathf.Pow(dt, 3) / 6, 0.5f * dt * dt, dt, 1));

    /// <summary>
    /// The process-noise templates grow with powers of dt and are multiplied on the left by the
    /// diagonal process_noise, so longer gaps between readings let the estimate move further.
    /// </summary>
    protected Matrix4x4 ComputeCovarianceProcess(float dt) =>
        model == KalmanModel.CONSTANT_VELOCITY ? process_noise *
        new Matrix4x4(new Vector4(Mathf.Pow(dt, 3f) / 3, 0.5f * dt * dt, 0, 0),
                                                                        new Vector4(0.5f * dt * dt, dt, 0, 0),
                                                                        new Vector4(0, 0, 1, 0),
                                                                        new Vector4(0, 0, 0, 1)) :
        model == KalmanModel.CONSTANT_ACCELERATION ? process_noise * new Matrix4x4(new Vector4(0.05f * Mathf.Pow(dt, 5), 0.125f * Mathf.Pow(dt, 4), Mathf.Pow(dt, 3) / 6, 0),
                                                            new Vector4(0.125f * Mathf.Pow(dt, 4), Mathf.Pow(dt, 3) / 6, 0.5f * dt * dt, 0),
                                                            new Vector4(Mathf.Pow(dt, 3) / 6, 0.5f * dt * dt, dt, 0),
                                                            new Vector4(0, 0, 0, 1)) :
        process_noise * new Matrix4x4(new Vector4((Mathf.Pow(dt, 7)) / 42, (Mathf.Pow(dt, 6)) / 30, 0.05f * (Mathf.Pow(dt, 5)), 0.125f * (Mathf.Pow(dt, 4))),
                                                            new Vector4((Mathf.Pow(dt, 6)) / 30, 0.05f * (Mathf.Pow(dt, 5)), 0.125f * (Mathf.Pow(dt, 4)), (Mathf.Pow(dt, 3)) / 6),
                                                            new Vector4(0.05f * (Mathf.Pow(dt, 5)), 0.125f * (Mathf.Pow(dt, 4)), (Mathf.Pow(dt, 3)) / 6, (Mathf.Pow(dt, 3)) * 0.5f),
                                                            new Vector4(0.125f * (Mathf.Pow(dt, 4)), (Mathf.Pow(dt, 3)) / 6, (Mathf.Pow(dt, 3)) * 0.5f, dt));

    /// <summary>
    /// Element-wise sum and difference, built column by column.
    /// </summary>
    static Matrix4x4 Add(Matrix4x4 A, Matrix4x4 B) { return new Matrix4x4(A.GetColumn(0) + B.GetColumn(0), A.GetColumn(1) + B.GetColumn(1), A.GetColumn(2) + B.GetColumn(2), A.GetColumn(3) + B.GetColumn(3)); }
    static Matrix4x4 Remove(Matrix4x4 A, Matrix4x4 B) { return new Matrix4x4(A.GetColumn(0) - B.GetColumn(0), A.GetColumn(1) - B.GetColumn(1), A.GetColumn(2) - B.GetColumn(2), A.GetColumn(3) - B.GetColumn(3)); }
    /// <summary>
    /// Builds a diagonal matrix from the four components.
    /// </summary>
    static Matrix4x4 Scale(Vector4 scaleValues) { return new Matrix4x4(new Vector4(scaleValues.x, 0, 0, 0), new Vector4(0, scaleValues.y, 0, 0), new Vector4(0, 0, scaleValues.z, 0), new Vector4(0, 0, 0, scaleValues.w)); }

    /// <summary>
    /// Returns the raw coefficient last passed to its setter, not the matrix.
    /// </summary>
    internal float GetProcessNoise()
    {
        return processNoiseCoefficient;
    }
    internal float GetConfidenceMesure()
    {
        return confidenceMesureCoefficient;
    }
}
