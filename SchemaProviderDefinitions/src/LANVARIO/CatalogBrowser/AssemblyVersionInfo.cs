namespace LANVARIO.CatalogBrowser
{
  /// <summary>
  /// Represents the platform-independent three-part high-level version (Major.Minor.BuildNumber)
  /// </summary>
  internal class AssemblyVersionInfo
  {
    /// <summary>
    /// The four parts are kept as strings so they can be joined into a version text, for example
    /// "2.0.2.1262".
    /// </summary>
    public const string MajorVersion = "2";
    public const string MinorVersion = "0";
    public const string BuildNumber = "2";
    public const string Revision = "1262";
  }
}
