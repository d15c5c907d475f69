/*
 * Tests the add-in framework by installing zips whose add-in assembly is a renamed copy of this
 * test assembly, so the SampleAddin in it is what the framework finds. MakeAddinZip first removes
 * earlier installs, then writes the dll and a configuration file into a fresh temporary folder and
 * zips them. Each test passes the zip to AddinManager.Add, and the first test also calls
 * AddinManager.Initialize. The folders of AddinConfig.GetInstance() and AddinManager's static
 * registry persist between tests. For that reason the tests compare sample counts taken before and
 * after a call, and each one removes its install in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dradetro.AddinFramework;
using Dradetro.AddinFramework.Exception;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Add-in found by the framework in the add-in assembly (this test assembly, shipped in the zip).
    /// </summary>
    public class SampleAddin : Addin
    {
        /// <summary>
        /// CountSamples looks for the Id "PROGRAM.TESTS.SAMPLE", so changing these arguments can
        /// change what every test here counts.
        /// </summary>
        public SampleAddin()
            : base("Sample", "Sample add-in", "Program.Tests")
        {
        }
    }

    public class AddinFrameworkTests
    {
        /// <summary>
        /// The requested types passed to AddinManager.Add: a single entry, IAddin.
        /// </summary>
        private static readonly IList<Type> AddinTypes = new List<Type> { typeof(IAddin) };

        /// <summary>
        /// Removes what the tests install, so a later Initialize loads no add-in of another test.
        /// </summary>
        private static void RemoveInstalled()
        {
            // These are the three names the tests give MakeAddinZip; a test using another name
            // must be added here, or its installed folder is left behind for later tests.
            foreach (string name in new[] { "RouteTools", "ReportTools", "MapTools" })
            {
                string installed = Path.Combine(AddinConfig.GetInstance().AddinFolder, name);
                if (Directory.Exists(installed))
                    Directory.Delete(installed, true);
            }
        }

        /// <summary>
        /// Builds name.zip holding name.dll (this test assembly) and the configuration file that
        /// names it.
        /// </summary>
        private static string MakeAddinZip(string name)
        {
            RemoveInstalled();

            // A new GUID folder for each call keeps zips of different tests apart; the finally
            // blocks delete it through Path.GetDirectoryName(zip).
            string work = Path.Combine(Path.GetTempPath(), "addin-" + Guid.NewGuid().ToString("N"));
            string content = Path.Combine(work, "content");
            Directory.CreateDirectory(content);
            File.Copy(typeof(SampleAddin).Assembly.Location, Path.Combine(content, name + ".dll"));
            // The configuration file holds the AddinTag text, then the dll name, then a newline,
            // naming the copied assembly.
            File.WriteAllText(Path.Combine(content, AddinConfig.GetInstance().ConfigFileName),
                AddinConfig.GetInstance().AddinTag + name + ".dll\n");

            string zip = Path.Combine(work, name + ".zip");
            // The zip is written to work, beside content rather than inside it, so it does not
            // pick itself up; false means subfolders are not recursed.
            new FastZip().CreateZip(zip, content, false, "");
            return zip;
        }

        private static int CountSamples()
        {
            // Counts the loaded add-ins with this Id; the tests compare counts because add-ins
            // loaded by earlier tests remain in AddinManager.
            return AddinManager.GetAll<IAddin>(typeof(IAddin)).Count(a => a.Id == "PROGRAM.TESTS.SAMPLE");
        }

        [Fact]
        public void Installs_an_addin_from_a_zip_and_loads_the_installed_addins()
        {
            string zip = MakeAddinZip("RouteTools");
            try
            {
                IAddinInfo info = AddinManager.Add(AddinTypes, zip);

                Assert.Equal("Sample", info.Name);
                // The install folder is the zip's name without its extension.
                Assert.Equal("RouteTools", info.InstallFolder);
                string installed = Path.Combine(AddinConfig.GetInstance().AddinFolder, "RouteTools");
                Assert.True(File.Exists(Path.Combine(installed, "RouteTools.dll")));
                // A completed install leaves nothing for this add-in in TempFolder.
                Assert.False(Directory.Exists(Path.Combine(AddinConfig.GetInstance().TempFolder, "RouteTools")));

                int before = CountSamples();
                // Every folder under AddinFolder except TempFolder holds an installed add-in; with
                // 3 samples loaded before and 1 such folder, Initialize must leave 4.
                int installedFolders = Directory.GetDirectories(AddinConfig.GetInstance().AddinFolder)
                    .Count(d => d != AddinConfig.GetInstance().TempFolder);

                AddinManager.Initialize();

                Assert.Equal(before + installedFolders, CountSamples());
            }
            finally
            {
                // Runs even when an assertion fails, so the next test's Initialize does not load
                // this install.
                RemoveInstalled();
                Directory.Delete(Path.GetDirectoryName(zip), true);
            }
        }

        [Fact]
        public void Loads_an_addin_once_when_it_matches_several_requested_types()
        {
            string zip = MakeAddinZip("MapTools");
            try
            {
                int before = CountSamples();

                // SampleAddin matches both IAddin and Addin, yet the count may rise by only 1, not
                // 2.
                AddinManager.Add(new List<Type> { typeof(IAddin), typeof(Addin) }, zip);

                Assert.Equal(before + 1, CountSamples());
            }
            finally
            {
                RemoveInstalled();
                Directory.Delete(Path.GetDirectoryName(zip), true);
            }
        }

        [Fact]
        public void Refuses_an_addin_that_already_exists()
        {
            string zip = MakeAddinZip("ReportTools");
            try
            {
                AddinManager.Add(AddinTypes, zip);

                // A second Add of the same zip must throw, and the exception's AddinName carries
                // the zip path.
                var ex = Assert.Throws<AddinAlreadyExistException>(() => AddinManager.Add(AddinTypes, zip));

                Assert.Equal(zip, ex.AddinName);
                // The refused install must not leave its extracted files in TempFolder.
                Assert.False(Directory.Exists(Path.Combine(AddinConfig.GetInstance().TempFolder, "ReportTools")));
            }
            finally
            {
                RemoveInstalled();
                Directory.Delete(Path.GetDirectoryName(zip), true);
            }
        }
    }
}
