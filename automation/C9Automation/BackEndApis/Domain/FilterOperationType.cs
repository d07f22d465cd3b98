namespace C9Automation.BackEndApis.Domain
{
  /// <summary>
  /// Comparison operators a back-end filter can use, from text matching to range checks with
  /// Between.
  /// </summary>
  public enum FilterOperationType
  {
    Contains,

    NotContains,

    StartsWith,

    EndsWith,

    Equal,

    NotEqual,

    GreaterThan,

    GreaterThanOrEqual,

    LessThan,

    LessThanOrEqual,
    
    Between
  }
}
