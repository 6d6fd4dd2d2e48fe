namespace PelviTra {
  public partial class Options {
  }
}
