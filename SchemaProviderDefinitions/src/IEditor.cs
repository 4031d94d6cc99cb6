using System;

namespace SchemaProviderDefinitions
{
  /// <summary>
  /// Supports editing an XML document that is based on an XML Schema
  /// </summary>
  public interface IEditor
  {
    /// <summary>
    /// Raised when the edited record changes; IsDirty is the flag that tracks unsaved state.
    /// </summary>
    event EventHandler RecordChanged;
    
    /// <summary>
    /// Some data on the screen has changed. Set this property to true when changed,
    /// and <c>false</c> when saved.
    /// </summary>
      bool IsDirty { get; set; }

    /// <summary>
    /// Read-only data tracking if the edited content is valid according to the defined 
    /// schema and currently provided content.
    /// </summary>
    bool IsValid { get; }
  }

}
