/*
 * Checks that refreshing the machine list from the template folder picks up only .mj and .tmj
 * files, .mj ones in name order first and .tmj ones last as true-shape machines. It also checks
 * that pointing at a missing folder leaves the list unchanged. The shared TemplateFolder setting
 * is restored in finally so later tests see the old value.
 */
using System.IO;
using System.Linq;
using Sydevan.CAM.Common.Entities.Custom;
using UI;
using Xunit;

namespace Sydevan.Tests._013
{
    public class TemplateFolderTests
    {
        [Fact]
        public void Scan_ListsMachinesThenTrueShapeMachines_AndAMissingFolderKeepsTheList()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            foreach (var name in new[] { "b.mj", "c.tmj", "a.mj", "notes.txt" })
                File.WriteAllText(Path.Combine(dir, name), "{}");
            var old = CustomSettings.Settings.TemplateFolder;
            try
            {
                CustomSettings.Settings.TemplateFolder = dir;
                InfoMachine.Refresh();
                // notes.txt is left out, and c.tmj comes after both .mj files.
                Assert.Equal(new[] { "a.mj", "b.mj", "c.tmj" }, InfoMachine.AllMachines.Select(x => Path.GetFileName(x.Path)));
                Assert.IsType<InfoMachineTrueShape>(InfoMachine.AllMachines.Last());

                CustomSettings.Settings.TemplateFolder = Path.Combine(dir, "missing");
                InfoMachine.Refresh();
                // The count stays 3, so Refresh keeps the previous list instead of clearing it
                // when the folder is gone.
                Assert.Equal(3, InfoMachine.AllMachines.Count);
            }
            finally
            {
                CustomSettings.Settings.TemplateFolder = old;
            }
        }
    }
}
