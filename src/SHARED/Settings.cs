/*
 * Process-wide static values any caller may read or set; each starts at zero or false.
 */
namespace TelneBex.SHARED {
  public static class Settings {
    public static double BlockWidth { get; set; }
    public static double Height { get; set; }
    public static bool AddFLSpace { get; set; }

    public static double LSLabel { get; set; }
    public static double RSLabel { get; set; }
  }
}
