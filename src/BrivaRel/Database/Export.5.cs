namespace BrivaRel.Database {
  /// <summary>
  /// Class responsible for writing/updating data back to the database server
  /// </summary>
  public partial class Export {
    private enum UpdatePivotRowIterationType {
      UpdatePivotColumns,
      UpdateNonPivotColumns
    }
  }
}
