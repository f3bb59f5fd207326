using System.IO;
using JALLEREN;
using Xunit;

namespace JALLEREN.Tests
{
    public class WorkspaceTests
    {
        [Fact]
        public void Start_CreatesWorkspaceFiles()
        {
            TestFolder.Use();
            var main = new MainWindowBLL();
            main.Ini();
            Assert.True(File.Exists(PublicResource.ParameterPath + "Project.tou"));
            Assert.Equal("项目页", main.NowPage);
        }
    }
}
