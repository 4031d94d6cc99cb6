namespace TeltaTro.MelsaNex.Mws
{
    using System.Globalization;

  internal static class MapBasicFormatter
  {
    /// <summary>
    /// Converts a double value to its string representation using the invariant culture.
    /// </summary>
    internal static string DoubleToMBString(double value)
    {
      // Invariant culture keeps '.' as the decimal mark on every machine locale, so 1.5 is written
      // as "1.5", never "1,5".
      return value.ToString(CultureInfo.InvariantCulture);
    }
  }

  internal static class XmlFormatter
  {
    /// <summary>
    /// Converts a string value in Xml Invariant Culture to double value
    /// </summary>
    internal static double XmlStringToDouble(string value)
    {
      // Throws on null or non-numeric text.
      return double.Parse(value, CultureInfo.InvariantCulture);
    }
  }
}
