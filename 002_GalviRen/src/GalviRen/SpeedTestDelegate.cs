namespace GalviRen {
  /// <summary>Metoda, jejíž rychlost měří SpeedTest
  /// </summary>
  public delegate void SpeedTestDelegate();
}
