/*
 * Adds a Save method, returning a bool, to the IEditor contract.
 */
namespace SchemaProviderDefinitions
{
  public interface IHostedEditor : IEditor
  {
    bool Save();
  }
}
