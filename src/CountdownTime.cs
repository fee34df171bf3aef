/*
 * Counts a total time down by whatever elapsed amounts the caller passes to Countdown, and treats
 * it as ended once the counter reaches zero or below. The setters return the same instance, so
 * they can be chained after construction.
 */
using UnityEngine;

/**
 * Utility class for keeping track of a certain amount of time being counted
 */
public class CountdownTime
{
  private float totalTime;
  private float counter;
  private bool autoReset;

  public CountdownTime(float totalTime)
  {
    this.totalTime                      = totalTime;
    Reset();
  }

  /// <summary>
  /// Only the next Reset uses the new total; the running counter is left as it is.
  /// </summary>
  public CountdownTime SetTotalTime(float total)
  {
    totalTime                           = total;
    return this;
  }

  /// <summary>
  /// With auto reset on, just reading IsRunning or HasEnded at or below zero refills the counter,
  /// so each read has a side effect.
  /// </summary>
  public CountdownTime AutoReset()
  {
    autoReset                           = true;
    return this;
  }

  public CountdownTime StartAtZero()
  {
    counter                             = 0;
    return this;
  }

  public CountdownTime Countdown(float time)
  {
    counter                             -= time;
    return this;
  }

  public CountdownTime AddTime(float time)
  {
    counter                             += time;
    return this;
  }

  public float TimeLeft()
  {
    return counter;
  }

  public bool IsRunning
  {
    get 
    {
      if (counter <= 0)
      {
        if (autoReset)
        {
          Reset();
        }
        return false;
      }
      else
      {
        return true;
      }
    }
  }

  public bool HasEnded
  {
    get 
    {
      // Example: with a total of 2, four Countdown(0.5) calls leave 0, so this returns true.
      if (counter <= 0)
      {
        if (autoReset)
        {
          Reset();
        }
        return true;
      }
      else
      {
        return false;
      }
    }
  }

  public void Reset()
  {
    counter                             = totalTime;
  }
}
