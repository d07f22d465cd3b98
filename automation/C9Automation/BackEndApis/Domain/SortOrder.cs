namespace C9Automation.BackEndApis.Domain
{
  /// <summary>
  /// Descending is zero, so an unset value defaults to descending.
  /// </summary>
  public enum SortOrder
  {
    Descending,

    Ascending
  }
}
