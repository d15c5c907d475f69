/*
 * Looks up a saved window layout by a key name and hands it to WindowDefinitions to apply to a
 * window and its DataGrids and FVListViews. In the other direction, it takes the StringCollection
 * that WindowDefinitions builds from the window and stores it back in the application settings
 * under the same key. Apply overloads read through GetStringCollection, and Update overloads write
 * through UpdateStringCollection. Overloads taking a single control wrap it in a one-element list,
 * and overloads without a control kind pass null for it. A key is read and written only if it
 * appears in the switch of both helpers.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using Microsoft.Windows.Controls;
using Dradetro.FieldValues.Gui;
using LanvoLor.GUI.Properties;

namespace LanvoLor.GUI.Forms
{
    /// <summary>
    /// Holds no state of its own: all persisted layouts live in Settings.Default, which every call
    /// reads or writes.
    /// </summary>
    public static class GLWindowDefinitions
    {
        #region --- Apply Definition ---

        /// <summary>
        /// Applies the stored layout for entityTypeName to the window and to every grid and list
        /// view in the two lists.
        /// </summary>
        public static void ApplyGLWindowDefinitions(String entityTypeName, Window window,
            System.Collections.Generic.List<DataGrid> dataGridList,
            System.Collections.Generic.List<FVListView> fvListViewList)
        {
            // GetStringCollection returns null for an unrecognised key, and that null is passed on
            // unchanged.
            WindowDefinitions.ApplyDefinition(
                GetStringCollection(entityTypeName), window, dataGridList, fvListViewList);
        }

        public static void ApplyGLWindowDefinitions(String entityTypeName, Window window,
            DataGrid datagrid, FVListView fvListView)
        {
            // Wraps each single control so that the list-based WindowDefinitions.ApplyDefinition
            // can take it.
            var list = new System.Collections.Generic.List<DataGrid>() {datagrid};
            var listView = new System.Collections.Generic.List<FVListView>() {fvListView};
            WindowDefinitions.ApplyDefinition(
                GetStringCollection(entityTypeName), window, list, listView);
        }

        public static void ApplyGLWindowDefinitions(String entityTypeName, Window window,
            System.Collections.Generic.List<DataGrid> dataGridList)
        {
            // Passes null in place of the list-view list because this overload handles only grids.
            WindowDefinitions.ApplyDefinition(
                GetStringCollection(entityTypeName), window, dataGridList, null);
        }

        public static void ApplyGLWindowDefinitions(String entityTypeName, Window window,
            DataGrid datagrid)
        {
            var list = new System.Collections.Generic.List<DataGrid>() {datagrid};
            WindowDefinitions.ApplyDefinition(
                GetStringCollection(entityTypeName), window, list, null);
        }

        public static void ApplyGLWindowDefinitions(String entityTypeName, Window window,
            System.Collections.Generic.List<FVListView> fvListViewList)
        {
            WindowDefinitions.ApplyDefinition(
                GetStringCollection(entityTypeName), window, null, fvListViewList);
        }

        /// <summary>
        /// Applies the layout to the window and one list view. A null list view is turned into an
        /// empty list rather than a list holding null.
        /// </summary>
        public static void ApplyGLWindowDefinitions(String entityTypeName, Window window,
            FVListView fVListView)
        {
            System.Collections.Generic.List<FVListView> fVListViewList;
            // For example, a null fVListView yields an empty list with zero entries, while a
            // non-null one yields a list with one entry.
            if (fVListView != null)
            {
                fVListViewList = new System.Collections.Generic.List<FVListView>() { fVListView };
            }
            else
            {
                fVListViewList = new System.Collections.Generic.List<FVListView>();
            }
            WindowDefinitions.ApplyDefinition(
                GetStringCollection(entityTypeName), window, null, fVListViewList);
        }

        /// <summary>
        /// Applies only the window-level part of the stored layout and touches no grids or list
        /// views.
        /// </summary>
        public static void ApplyGLWindowDefinition(String entityTypeName, Window window)
        {
            WindowDefinitions.ApplyWindowDefinition(GetStringCollection(entityTypeName), window);
        }

        #endregion

        #region --- Update Definition ---

        /// <summary>
        /// Captures the current layout of the window and the listed controls, then stores it under
        /// entityTypeName and saves the settings.
        /// </summary>
        public static void UpdateGLWindowDefinitions(String entityTypeName, Window window,
            System.Collections.Generic.List<DataGrid> dataGridList,
            System.Collections.Generic.List<FVListView> fvListViewList)
        {
            // UpdateDefinition runs first, and its returned collection becomes the value written
            // by UpdateStringCollection.
            UpdateStringCollection(entityTypeName, WindowDefinitions.UpdateDefinition(window,
                dataGridList, fvListViewList));
        }

        public static void UpdateGLWindowDefinitions(String entityTypeName, Window window,
            DataGrid datagrid, FVListView fvListView)
        {
            var list = new System.Collections.Generic.List<DataGrid>() { datagrid };
            var listView = new System.Collections.Generic.List<FVListView>() { fvListView };

            UpdateStringCollection(entityTypeName, WindowDefinitions.UpdateDefinition(window,
                list, listView));
        }

        public static void UpdateGLWindowDefinitions(String entityTypeName, Window window,
            System.Collections.Generic.List<DataGrid> dataGridList)
        {
            UpdateStringCollection(entityTypeName, WindowDefinitions.UpdateDefinition(window,
                dataGridList, null));
        }

        public static void UpdateGLWindowDefinitions(String entityTypeName, Window window,
            DataGrid datagrid)
        {
            var list = new System.Collections.Generic.List<DataGrid>() { datagrid };
            UpdateStringCollection(entityTypeName, WindowDefinitions.UpdateDefinition(window,
                list, null));
        }

        public static void UpdateGLWindowDefinitions(String entityTypeName, Window window,
            System.Collections.Generic.List<FVListView> fvListViewList)
        {
            // Passes null in place of the grid list because this overload handles only list views.
            UpdateStringCollection(entityTypeName, WindowDefinitions.UpdateDefinition(window,
                null, fvListViewList));
        }

        public static void UpdateGLWindowDefinitions(String entityTypeName, Window window,
            FVListView fvListView)
        {
            var list = new System.Collections.Generic.List<FVListView>() { fvListView };
            UpdateStringCollection(
                entityTypeName, WindowDefinitions.UpdateDefinition(window, null, list));
        }

        /// <summary>
        /// Stores only the window-level layout returned by
        /// WindowDefinitions.UpdateWindowDefinition.
        /// </summary>
        public static void UpdateGLWindowDefinition(String entityTypeName, Window window)
        {
            UpdateStringCollection(
                entityTypeName, WindowDefinitions.UpdateWindowDefinition(window));
        }

        #endregion

        #region --- Aux ---

        /// <summary>
        /// Maps a key to its settings property by exact, case-sensitive string comparison; for
        /// example, "trip" returns TripWindowDefinition while "Trip" falls through to null.
        /// </summary>
        private static StringCollection GetStringCollection(String entityTypeName)
        {
            switch (entityTypeName)
            {
                case "mainWindow":
                    return Settings.Default.MainWindowDefinition;
                case "crewWalkingTime":
                    return Settings.Default.CrewWalkingTimeWindowDefinition;
                case "node":
                    return Settings.Default.NodeWindowDefinition;
                case "path":
                    return Settings.Default.PathWindowDefinition;
                case "line":
                    return Settings.Default.LineWindowDefinition;
                case "trip":
                    return Settings.Default.TripWindowDefinition;
				// This key carries the full "WindowDefinition" suffix, so callers must pass that
				// exact string.
				case "editTripWindowDefinition":
					return Settings.Default.EditTripWindowDefinition;
                case "vehicleType":
                    return Settings.Default.VehicleTypeWindowDefinition;
                case "vehicleDuty":
                    return Settings.Default.VehicleDutyWindowDefinition;
                case "driverDuty":
                    return Settings.Default.DriverDutyWindowDefinition;
                case "driverDutyType":
                    return Settings.Default.DriverDutyTypeWindowDefinition;
                case "editDriverDutyType":
                    return Settings.Default.EditDriverDutyTypeWindowDefinition;
                case "globalParameters":
                    return Settings.Default.GlobalParametersWindowDefinition;
                case "dynamicParameter":
                    return Settings.Default.DynamicParameterWindowDefinition;
                case "dynamicParameterMetrics":
                    return Settings.Default.DynamicParameterMetricsWindowDefinition;
                case "map":
                    return Settings.Default.MapWindowDefinition;
                case "TripsLevelsSort":
                    return Settings.Default.TripsLevelsSortWindowDefinition;
                case "DutyValidation":
                    return Settings.Default.DutyValidationWindowDefinition;
                // Any key not listed here, including null, yields null instead of throwing.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Assigns windowDefinition to the settings property matching the key. An unrecognised key
        /// assigns nothing and does not throw.
        /// </summary>
        private static void UpdateStringCollection(string entityTypeName, StringCollection windowDefinition)
        {
            switch (entityTypeName)
            {
                case "mainWindow":
                    Settings.Default.MainWindowDefinition = windowDefinition;
                    break;
                case "node":
                    Settings.Default.NodeWindowDefinition = windowDefinition;
                    break;
                case "crewWalkingTime":
                    Settings.Default.CrewWalkingTimeWindowDefinition = windowDefinition;
                    break;
                case "path":
                    Settings.Default.PathWindowDefinition = windowDefinition;
                    break;
                case "line":
                    Settings.Default.LineWindowDefinition = windowDefinition;
                    break;
                case "trip":
                    Settings.Default.TripWindowDefinition = windowDefinition;
                    break;
                case "editTripWindowDefinition":
                    Settings.Default.EditTripWindowDefinition = windowDefinition;
                    break;
                case "vehicleType":
                    Settings.Default.VehicleTypeWindowDefinition = windowDefinition;
                    break;
                case "vehicleDuty":
                    Settings.Default.VehicleDutyWindowDefinition = windowDefinition;
                    break;
                case "driverDuty":
                    Settings.Default.DriverDutyWindowDefinition = windowDefinition;
                    break;
                case "editDriverDuty":
                    Settings.Default.EditDriverDutyWindowDefinition = windowDefinition;
                    break;
                case "driverDutyType":
                    Settings.Default.DriverDutyTypeWindowDefinition = windowDefinition;
                    break;
                case "editDriverDutyType":
                    Settings.Default.EditDriverDutyTypeWindowDefinition = windowDefinition;
                    break;
                case "dynamicParameter":
                    Settings.Default.DynamicParameterWindowDefinition = windowDefinition;
                    break;
                case "dynamicParameterMetrics":
                    Settings.Default.DynamicParameterMetricsWindowDefinition = windowDefinition;
                    break;
                case "globalParameters":
                    Settings.Default.GlobalParametersWindowDefinition = windowDefinition;
                    break;
                case "map":
                    Settings.Default.MapWindowDefinition = windowDefinition;
                    break;
                case "TripsLevelsSort":
                    Settings.Default.TripsLevelsSortWindowDefinition = windowDefinition;
                    break;
                case "DutyValidation":
                    Settings.Default.DutyValidationWindowDefinition = windowDefinition;
                    break;
            }
            // Save runs after the switch for every key, even when nothing was assigned, so any
            // other pending changes in Settings.Default are persisted too.
            Settings.Default.Save();
        }

        #endregion
    }
}
