namespace UnleashListAndTree {
  /// <summary>
  /// A check state that may also be undecided.
  /// </summary>
  public enum ThreeState {
    False,
    True,
    Indeterminate
  }
}
