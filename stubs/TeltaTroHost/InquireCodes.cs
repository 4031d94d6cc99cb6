// Stands in for the host application's API: codes of its info functions and the values they
// answer. The values are this stand-in's own.
namespace TeltaTro.MelsaNex.Interop
{
    public enum WindowInquireCode
    {
        WinInfoWindowName = 1,
        WinInfoWindowType = 2
    }

    public enum WindowTypeCode
    {
        MapWindowType = 1
    }

    public enum FolderPathCode
    {
        TeltaTroUserData = 1
    }

    public enum TableQueryInformationCode
    {
        TableIsSelectableTable = 1
    }

    /// <summary>
    /// TableInfo codes (9 and up; InteropServices.TableAttributes holds 1-5) and the table types
    /// that TableType answers.
    /// </summary>
    public enum TableInquireCode
    {
        NativeTable = 1,
        RestrictedViewTable = 2,
        BaseDatabaseTable = 3,
        RasterTable = 4,
        LinkedTable = 5,
        WMSTable = 6,
        WFSTable = 7,
        FMETable = 8,
        TableInfoFile = 9,
        MappableCode = 10,
        TableType = 11,
        ExLegendTextCode = 12,
        CoordinateString = 13,
        DatumString = 14
    }
}
