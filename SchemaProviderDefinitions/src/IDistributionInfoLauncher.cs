namespace SchemaProviderDefinitions
{
  /// <summary>
  /// Manages the invocation of distribution options.
  /// </summary>
  public interface IDistributionInfoLauncher
  {
    /// <summary>
    /// Launches the URL of an IDistributionInfo
    /// </summary>
    /// <param name="info">IDistributionInfo</param>
    /// <param name="viewer">IRecordViewer that provided the distribution info (may be null)</param>
    /// <param name="saveOnly">If <c>true</c>, show a File/Save As dialog, rather than immediately launching a link</param>
    void LaunchUrl(IDistributionInfo info, IRecordViewer viewer, bool saveOnly);

    /// <summary>
    /// Return a bitfield of which kind of actions a distribution option will support.
    /// (Return 0 for no support)
    /// </summary>
    /// <param name="info">IDistributionInfo</param>
    /// <returns>Bitfield of supported actions</returns>
    int GetActions(IDistributionInfo info);
  }
}
