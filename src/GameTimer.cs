/*
 * One-shot timer polled through Elapsed: a System.Timers.Timer sets the flag from a thread-pool
 * thread once the given seconds pass.
 */
using System.Timers;

public class GameTimer
{
  private bool elapsed;
  private Timer timer;

  public bool Elapsed {
    get { return elapsed; }
  }

  public GameTimer(float seconds)
  {
    Initialize(seconds);
  }

  private void Initialize(float seconds)
  {
    elapsed = false;

    timer = new Timer(System.TimeSpan.FromSeconds((double)seconds).TotalMilliseconds);
    timer.Elapsed += (source, e) => 
    {
      elapsed = true;
      timer.Stop();
    };
    timer.AutoReset = false;
    timer.Start();
  }

  /// <summary>
  /// Restarts the full interval and clears the flag; after Dispose, Reset and Stop do nothing.
  /// </summary>
  public void Reset()
  {
    if (timer != null) {
      elapsed = false;
      timer.Stop();
      timer.Start();
    }
  }

  public void Stop()
  {
    if (timer != null) {
      timer.Stop();
    }
  }

  public void Dispose()
  {
    if (timer != null) {
      timer.Dispose();
      timer = null;
    }
  }
}
