/*
 * These tests check that the recent-files list is ordered newest first, matches paths without
 * regard to case, keeps at most ten entries, and allows removal. Because separate
 * MostRecentUsedFiles instances share the stored list, each test points XDG_DATA_HOME at its own
 * scratch folder, which .NET on Unix uses as the local application data folder, and Dispose
 * restores the old value.
 */
using System;
using System.IO;
using System.Linq;
using LanvoLor.GUI.RecentFiles;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The main window's recent files (application menu): the list kept between runs.
    /// </summary>
    public class RecentFilesTests : IDisposable
    {
        private readonly string _dataHome;
        private readonly string _oldDataHome;

        public RecentFilesTests()
        {
            // The list lives in the user's local application data folder; point it at a scratch one.
            _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // A GUID keeps each test's stored list apart from the others.
            _dataHome = Path.Combine(Path.GetTempPath(), "h9-recent-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        public void Dispose()
        {
            // If the variable was unset before, the saved value is null, and setting it to null
            // removes it again.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            Directory.Delete(_dataHome, true);
        }

        [Fact]
        public void OpenedFilesAreListedNewestFirstAndKeptForTheNextRun()
        {
            // Each insert goes through its own instance, so the later read can only see both files
            // if the list was persisted.
            new MostRecentUsedFiles().InsertFile("/plans/a.glx");
            new MostRecentUsedFiles().InsertFile("/plans/b.glx");

            var recentFiles = new MostRecentUsedFiles().GetRecentFiles();

            Assert.Equal(new[] { "/plans/b.glx", "/plans/a.glx" }, recentFiles.Select(f => f.Filepath));
            // The entry text is its 1-based position followed by the file name without its folder.
            Assert.Equal("1 b.glx", recentFiles[0].VisualFileText);
        }

        [Fact]
        public void ReopeningAFileMovesItToTheTopOnce()
        {
            var recent = new MostRecentUsedFiles();
            recent.InsertFile("/plans/a.glx");
            recent.InsertFile("/plans/b.glx");
            // The paths differ only in case, so this replaces a.glx instead of adding a third
            // entry, and the new spelling is the one kept.
            recent.InsertFile("/plans/A.GLX");

            Assert.Equal(new[] { "/plans/A.GLX", "/plans/b.glx" }, recent.RecentFilesNames);
        }

        [Fact]
        public void OnlyTheLastTenFilesAreKept()
        {
            var recent = new MostRecentUsedFiles();
            // After twelve inserts, the two oldest (1 and 2) are dropped, leaving 12 down to 3.
            for (int i = 1; i <= 12; i++)
                recent.InsertFile("/plans/" + i + ".glx");

            Assert.Equal(10, recent.RecentFilesNames.Count);
            Assert.Equal("/plans/12.glx", recent.RecentFilesNames.First());
            Assert.Equal("/plans/3.glx", recent.RecentFilesNames.Last());
        }

        [Fact]
        public void AMissingFileCanBeRemovedFromTheList()
        {
            var recent = new MostRecentUsedFiles();
            recent.InsertFile("/plans/a.glx");
            recent.InsertFile("/plans/b.glx");

            // Only the matching entry goes, and the other entries keep their order.
            recent.RemoveFile("/plans/a.glx");

            Assert.Equal(new[] { "/plans/b.glx" }, recent.RecentFilesNames);
        }
    }
}
