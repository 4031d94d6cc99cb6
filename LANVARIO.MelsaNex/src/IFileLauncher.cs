/*
 * Contract FileLaunchers queries; Launch may update tableName through its ref parameter.
 */
using System.Collections.Generic;

namespace LANVARIO.MelsaNex
{
    public interface IFileLauncher
    {
        bool CanLaunch(FileLaunchInfo info);

        List<FileLaunchInfo> Launch(FileLaunchInfo info, ref string tableName);
    }
}
