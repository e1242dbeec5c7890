using UnityEngine;

public static class InterceptCalculator
{
    /// <summary>
    /// Where a shot leaving the shooter at shotSpeed meets a target keeping its velocity, at the
    /// earliest positive time; a vector of NaN when there is no such time.
    /// </summary>
    public static Vector3 FirstOrderIntercept(Vector3 shooterPosition, Vector3 shooterVelocity, float shotSpeed, Vector3 targetPosition, Vector3 targetVelocity)
    {
        Vector3 relativePosition = targetPosition - shooterPosition;
        Vector3 relativeVelocity = targetVelocity - shooterVelocity;
        float time = FirstOrderInterceptTime(shotSpeed, relativePosition, relativeVelocity);
        if (float.IsNaN(time))
            return new Vector3(float.NaN, float.NaN, float.NaN);
        return targetPosition + time * relativeVelocity;
    }

    private static float FirstOrderInterceptTime(float shotSpeed, Vector3 relativePosition, Vector3 relativeVelocity)
    {
        // Solves |relativePosition + relativeVelocity * t| = shotSpeed * t for the smallest t > 0.
        float a = relativeVelocity.sqrMagnitude - shotSpeed * shotSpeed;
        float b = 2f * Vector3.Dot(relativeVelocity, relativePosition);
        float c = relativePosition.sqrMagnitude;

        if (Mathf.Abs(a) < 0.001f)
        {
            if (Mathf.Abs(b) < 0.001f)
                return c < 0.001f ? 0f : float.NaN;
            float linearTime = -c / b;
            return linearTime > 0f ? linearTime : float.NaN;
        }

        float discriminant = b * b - 4f * a * c;
        if (discriminant < 0f)
            return float.NaN;

        float root = Mathf.Sqrt(discriminant);
        float first = (-b - root) / (2f * a);
        float second = (-b + root) / (2f * a);
        float earliest = Mathf.Min(first, second);
        float latest = Mathf.Max(first, second);
        if (earliest > 0f)
            return earliest;
        return latest > 0f ? latest : float.NaN;
    }
}
