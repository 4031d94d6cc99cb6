/*
 * Declares the error event signature: a source object plus ErrorRaisedEventArgs.
 */
using System;
using SchemaProviderDefinitions;

namespace CatalogServicesUI
{
  public delegate void ErrorRaisedEventHandler(Object source, ErrorRaisedEventArgs eventArgs);
}
