/*
 * Points the program's static folder paths at a new, empty folder under the temp directory and
 * resets the settings, colour map and world model, so each test that calls Use starts clean. Test
 * parallelization is switched off for the whole assembly because this state is shared.
 */
using System;
using System.IO;
using JALLEREN;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALLEREN.Tests
{
    /// <summary>
    /// Points the program's folders (PublicResource) at a fresh temporary program folder, so that
    /// every test starts with an empty workspace.
    /// </summary>
    public static class TestFolder
    {
        public static string Use()
        {
            // A GUID per call means no two calls share a folder.
            string root = Path.Combine(Path.GetTempPath(), "jalleren-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "TOUSystem", "Parameter"));
            Directory.CreateDirectory(Path.Combine(root, "TOUSystem", "Data"));
            Directory.CreateDirectory(Path.Combine(root, "TOUSystem", "Data_cache"));
            string sep = Path.DirectorySeparatorChar.ToString();
            // Each folder path ends with the separator because callers add file names by plain
            // concatenation, as with Setting.json below.
            PublicResource.AppPath = root;
            PublicResource.ParameterPath = Path.Combine(root, "TOUSystem", "Parameter") + sep;
            PublicResource.DataPath = Path.Combine(root, "TOUSystem", "Data") + sep;
            PublicResource.Data_cachePath = Path.Combine(root, "TOUSystem", "Data_cache") + sep;
            PublicResource.SettingPath = PublicResource.ParameterPath + "Setting.json";
            PublicResource.LCP.Clear();
            PublicResource.Setting = new TOUModel.Setting_Parameter();
            PublicResource.WorldClass = new TOUModel.WorldClass();
            return root;
        }
    }
}
