/*
 * Shows, read-only, four lists handed in by the caller, each in its own tab: paths, passing times,
 * work blocks and crew walking times. On first load, an empty list disables its tab, greys it and
 * moves the selection. A non-empty list gets columns for its entity type and becomes that list
 * view's source. Double-clicking a single path or work block opens that item's edit window as a
 * read-only modal child. Closing always reports a false dialog result.
 */
#region Using Directives
using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using Dradetro.FieldValues.Changes;
using LanvoLor.GUI.Help;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Forms.Paths;
using LanvoLor.GUI.Forms.WorkBlocks;
#endregion

namespace LanvoLor.GUI.Forms.Nodes
{
    public partial class NodeUsedByWindow
    {
        #region Declaration Attributes

        /// <summary>
        /// Guards the loading logic so it runs only once, even if Loaded fires again.
        /// </summary>
        private bool _isCreated;
        private IList _paths;
        private IList _workBlocks;
        private IList _passingTimeList;
        private IList _crewWalkingTimes;
        private GlDocument _glDocument;
        private GlElements _glElements;

        #endregion

        #region Constructors

        /// <summary>
        /// The lists are kept by reference and shown as given. None of them may be null, because
        /// loading reads their Count.
        /// </summary>
        public NodeUsedByWindow(GlElements glElements, IList paths,
            IList passingTimeList, IList workBlocks, IList crewWalkingTimes)
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.UsedBy);
            _isCreated = false;

            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;

            _paths = paths;
            _passingTimeList = passingTimeList;
            _workBlocks = workBlocks;
            _crewWalkingTimes = crewWalkingTimes;
        }

        #endregion

        #region Design Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                // Each empty list disables its tab and sets the selected index, and later checks
                // override earlier ones. For example, with paths and work blocks both empty, index
                // 1 is set first, then index 0, so index 0 stays selected.
                if (_paths.Count == 0)
                {
                    tabItemPaths.IsEnabled = false;
                    tabControl.SelectedIndex = 1;
                    // Disabled tabs take their colours from application resources so they look
                    // inactive.
                    this.tabItemPaths.Background = (System.Windows.Media.Brush)Application.Current.Resources["tabControlDisableBackground"];
                    this.tabItemPaths.Foreground = (System.Windows.Media.Brush)Application.Current.Resources["tabControlDisableForeground"];
                }
                else
                {
                    fvListViewPath.CreateColumns(Path.EntityType);
                    fvListViewPath.ItemsSource = _paths;
                }

                if (_passingTimeList.Count == 0)
                {
                    tabItemPassingTime.IsEnabled = false;
                    tabControl.SelectedIndex = 2;
                    this.tabItemPassingTime.Background = (System.Windows.Media.Brush)Application.Current.Resources["tabControlDisableBackground"];
                    this.tabItemPassingTime.Foreground = (System.Windows.Media.Brush)Application.Current.Resources["tabControlDisableForeground"];
                }
                else
                {
                    // Unlike the other lists, passing times pass an extra view name to
                    // CreateColumns.
                    fvListViewPassingTime.CreateColumns(PassingTime.EntityType, "viewNameForNodesUsedBy");
                    fvListViewPassingTime.ItemsSource = _passingTimeList;
                }

                if (_workBlocks.Count == 0)
                {
                    tabItemWorkBlocks.IsEnabled = false;
                    this.tabItemWorkBlocks.Background = (System.Windows.Media.Brush)Application.Current.Resources["tabControlDisableBackground"];
                    this.tabItemWorkBlocks.Foreground = (System.Windows.Media.Brush)Application.Current.Resources["tabControlDisableForeground"];
                    tabControl.SelectedIndex = 0;
                }
                else
                {
                    fvListViewWorkBlocks.CreateColumns(Domain.Schedule.WorkBlock.EntityType);
                    fvListViewWorkBlocks.ItemsSource = _workBlocks;
                }

                if (_crewWalkingTimes.Count == 0)
                {
                    tabItemCrewWalkingTime.IsEnabled = false;
                    this.tabItemCrewWalkingTime.Background = (System.Windows.Media.Brush)Application.Current.Resources["tabControlDisableBackground"];
                    this.tabItemCrewWalkingTime.Foreground = (System.Windows.Media.Brush)Application.Current.Resources["tabControlDisableForeground"];
                    tabControl.SelectedIndex = 0;
                }
                else
                {
                    fvListViewCrewTravelTimes.CreateColumns(CrewTravelTime.EntityType);
                    fvListViewCrewTravelTimes.ItemsSource = _crewWalkingTimes;
                }

                _isCreated = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The window only displays data, so it always returns a false result.
            DialogResult = false;
            Close();
        }

        #endregion

        private void fvListViewWorkBlocks_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Ignores double clicks with nothing or several items selected, so the cast below
                // sees exactly one work block.
                if (fvListViewWorkBlocks.SelectedItem == null || fvListViewWorkBlocks.SelectedItems.Count > 1)
                {
                    return;
                }

                var workBlock = (LanvoLor.Domain.Schedule.WorkBlock) fvListViewWorkBlocks.SelectedItem;

                // The viewer is read-only, not first level, and titled with the resource caption
                // followed by the work block's name.
                var window = new WorkBlocks.EditWorkBlockWindow(_glElements, workBlock, null, null)
                                 {
                                     Title =
                                         string.Format("{0} - {1}",
                                             Application.Current.Resources["workBlock_viewWorkBlockWindowTitle"],
                                             workBlock.Name),
                                     Owner = this,
                                     IsNew = false,
                                     IsReadOnly = true,
                                     IsFirstLevelWindow = false
                                 };

                // Modal and owned by this window, so the lists can't be used until the viewer
                // closes.
                window.ShowDialog();
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }            
        }

        private void fvListViewPath_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same guard as for work blocks: exactly one path must be selected.
                if (fvListViewPath.SelectedItem == null || fvListViewPath.SelectedItems.Count > 1)
                {
                    return;
                }

                var path = (Path) fvListViewPath.SelectedItem;

                // Unlike the work-block viewer, the path viewer is marked first level. It is still
                // read-only and is titled with the path's description.
                var window = new EditPathWindow(_glElements, path)
                                 {
                                     Title =
                                         string.Format("{0} - {1}",
                                             Application.Current.Resources["path_viewPathWindowTitle"],
                                             ((Path) fvListViewPath.SelectedItem).Description),
                                     Owner = this,
                                     IsFirstLevelWindow = true,
                                     IsNew = false,
                                     IsReadOnly = true
                                 };

                window.ShowDialog();
            }
            catch (Exception exception)
            {
                // Errors from building or showing the viewer are reported, and this window stays
                // open.
                GistErrors.GenericError(this, exception);
            }
        }
    }
}
