using System;
using System.Collections.Generic;

namespace Obnenex
{
  // Timer class
  public class Timer
  {
    private bool _running;
    private DateTime _startTime;
    private DateTime _timeoutTime;
    private DateTime _stopTime;

    // Constructor
    public Timer()
    {
      _running = true;
      // A new timer is already running, so elapsed time counts from construction even before Start
      // is called.
      _startTime = DateTime.Now;

      // Timeout never occurs unless start() is called with a timeout
      _timeoutTime = DateTime.MaxValue;
    }

    // Start (restart) the timer
    public void Start(int timeoutMilliseconds = -1)
    {
      _running = true;
      _startTime = DateTime.Now;
      // Any negative value, not only the default, means no timeout.
      if(timeoutMilliseconds == -1 || timeoutMilliseconds < 0)
      {
        _timeoutTime = DateTime.MaxValue;
      }
      else
      {
        // For example, a timeout of 500 starting at 10:00:00.000 expires after 10:00:00.500.
        _timeoutTime = _startTime + TimeSpan.FromMilliseconds(timeoutMilliseconds);
      }
    }

    // Stop the timer
    public void Stop()
    {
      _running = false;
      _stopTime = DateTime.Now;
    }

    // Check if running
    public bool IsRunning()
    {
      return _running;
    }

    // Reset the timer
    public void Reset()
    {
      // After Reset the elapsed time is zero until Start is called again.
      _running = false;
      _startTime = DateTime.Now;
      _stopTime = _startTime;
    }

    // Get elapsed time
    public TimeSpan GetElapsedTime()
    {
      if(_running)
      {
        return DateTime.Now - _startTime;
      }
      else
      {
        return _stopTime - _startTime;
      }
    }

    // Property to get elapsed time
    public TimeSpan ElapsedTime
    {
      get
      {
        return GetElapsedTime();
      }
    }

    // Check if the timer has timed out
    public bool IsTimeout()
    {
      // A stopped timer never reports a timeout, even past its deadline.
      return _running && DateTime.Now > _timeoutTime;
    }
  }

  // Class to hold multiple timers indexed by ID
  public class Timers
  {
    // Timer collection
    private static Dictionary<int, Timer> _timers = new Dictionary<int, Timer>();

    // Start a timer
    public static void StartTimer(int id)
    {
      // Start is called with no timeout here, so timers in this set never time out.
      GetTimer(id).Start();
    }

    // Stop a timer
    public static void StopTimer(int id)
    {
      GetTimer(id).Stop();
    }

    // Reset a timer
    public static void ResetTimer(int id)
    {
      GetTimer(id).Reset();
    }

    // Get elapsed time fot a timer
    public static TimeSpan GetElapsedTime(int id)
    {
      return GetTimer(id).GetElapsedTime();
    }

    // Get reference to a timer. Allocate if needed
    private static Timer GetTimer(int id)
    {
      Timer timer;
      // An unknown id silently creates a running timer, so stopping or reading an unused id never
      // fails.
      if(!_timers.TryGetValue(id, out timer))
      {
        timer = new Timer();
        _timers.Add(id, timer);
      }
      return timer;
    }
  }
}
