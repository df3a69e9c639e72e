using System;
using System.Threading;

namespace GalviRen {
  /// <summary>Třída zjednodušující testování rychlosti metod
  /// </summary>
  public static class SpeedTest {

    /// <summary>Provede test rychlosti dané metody.
    /// </summary>
    /// <param name="tsd">metoda pro testování rychlosti v int</param>
    public static double Speed(SpeedTestDelegate tsd) {
      long[] counters = new long[] { 1, 2, 5, 10, 20, 50, 100, 200, 500,
        1000, 5000, 10000, 20000,50000, 100000,
        1000000, 10000000, 100000000, 1000000000,
        10000000000, 100000000000, 1000000000000, 10000000000000  };
      int cnt = 1;
      double time = 0;
      // Stops once a run takes at least 200 ms or cnt reaches the last counter.
      while (time < 200 && cnt < counters[counters.Length - 1]) {
        time = SpeedMes(tsd, cnt);
        // Short runs grow cnt a hundredfold, going 1, 100, 10000.
        if (time < 25)
          cnt = cnt * 100;
        else if (time < 200) {
          // mame dobrou prilezitost pro to, abychom "uhádli" test pro 2 s
          double nasobek = (2000 / (time) * cnt);
          foreach (long o in counters) {
            int d = (int)o;
            if (d < nasobek)
              cnt = d;
            else
              break;
          }
        }
      }
      // Returns milliseconds per call, based on the last run only.
      return time / cnt;
    }
    /// <summary>Provede test rychlosti dané metody.
    /// </summary>
    /// <param name="tsd">metoda pro testování rychlosti v int</param>
    public static double Speed(SpeedTestDelegate tsd, int count) {
      return SpeedMes(tsd, count) / count;
    }

    private static double SpeedMes(SpeedTestDelegate tsd, int count) {
      DateTime t0 = DateTime.Now;
      for (int i = 0; i < count; i++)
        tsd();
      DateTime t1 = DateTime.Now;
      return (t1 - t0).TotalMilliseconds;
    }

    public static void Pause(int ms) {
      // Busy-waits and keeps the thread running, while Pause2 yields it through Thread.Sleep.
      DateTime t0 = DateTime.Now;
      TimeSpan tm;
      do {
        tm = DateTime.Now - t0;
      } while (tm.TotalMilliseconds < ms);
    }
    public static void Pause2(int ms) {
      Thread.Sleep(ms);
    }
  }
}
