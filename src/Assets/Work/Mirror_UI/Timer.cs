/*
 * Counts down from construction by Time.time; the remaining time stops at zero and never goes
 * negative.
 */
using UnityEngine;

public class Timer
{
    float endTime;
    public Timer(float seconds)
    {
        endTime = Time.time + seconds;
    }
    public float GetTimeRemaining()
    {
        return Mathf.Max(0f, endTime - Time.time);
    }
}
