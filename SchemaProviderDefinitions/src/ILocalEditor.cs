using System;

namespace SchemaProviderDefinitions
{
  /// <summary>
  /// Supports editing an XML document that is based on an XML Schema in a process other than
  /// the CatalogBrowser. When <c>ILocalEditor</c> is implemented, the CatalogBrowser will 
  /// provide a button for the user to initiate an editing session. The CatalogBrowser will provide
  /// the record to edit through a startup Uri constructed with the editing url from the catalog server
  /// and the identifier of the record to be edited. It will also provide a <c>listenerUri</c> to send
  /// back the new edited content.
  /// </summary>
  public interface ILocalEditor : IEditor
  {
    /// <summary>
    /// Fetches the XML of the edited content. This method should be sufficient only when
    /// <c>IsValid</c> is <c>true</c>, but returning what it would if it were <c>true</c> would be
    /// acceptable as well.
    /// </summary>
    /// <returns>XML</returns>
    string GetEditedXml(); 
  }
}
