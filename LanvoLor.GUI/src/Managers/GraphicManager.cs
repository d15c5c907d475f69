/*
 * Shows progress for long operations in the main window's status grid, binds keyboard shortcuts to
 * the window's command handlers, and restores a loaded document's saved view settings into the
 * schedule views. The progress methods share state held on MainWindow (the bar, its step counter)
 * plus a delegate kept here. CreateProgressBar has to run before UpdateProgressBar, or nothing is
 * drawn. LoadWorld refreshes the lists, restores line and vehicle-duty filters and per-level
 * heights, and advances the bar one step after each of its three stages. SetCommandBindings is
 * static, wiring RoutedCommands and their gestures straight onto the window's CommandBindings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows.Controls.Ribbon;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic;
using LanvoLor.Domain;
using LanvoLor.Domain.Graphic;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Threading;

namespace LanvoLor.GUI.Managers
{
    /// <summary>
    /// Holds no schedule data of its own; every instance method reads or writes fields and controls
    /// on the window passed to the constructor.
    /// </summary>
    public class GraphicManager
    {
        /// <summary>
        /// The window whose _progressBar, _progressBarCurrentStep and gridDetailsStatusBar the
        /// progress methods change; set once and never replaced.
        /// </summary>
        private readonly MainWindow _mainWindow;
        /// <summary>
        /// Bound to SetValue of the bar made by the latest CreateProgressBar call, so it keeps
        /// pointing at that bar even after DisableProgressBar clears the window's reference.
        /// </summary>
        private UpdateProgressBarDelegate _updatePbDelegate;

        public GraphicManager(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
        }
        /// <summary>
        /// Builds a fixed 300 by 15 horizontal bar whose Maximum is the number of steps the caller
        /// plans to report, and installs it as the window's current bar.
        /// </summary>
        public void CreateProgressBar(int maximum)
        {
            // Clears the status grid first, so repeated calls do not stack several bars side by
            // side.
            _mainWindow.ClearGridDetailsStatus();

            // Resets the shared step counter; the first UpdateProgressBar call with isNextStep
            // true moves it to 1.
            _mainWindow._progressBarCurrentStep = 0;
            ProgressBar progressBar = new ProgressBar()
            {
                Maximum = maximum,
                IsIndeterminate = false,
                Orientation = Orientation.Horizontal,
                Width = 300,
                Height = 15,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Value = 0
            };
            // Stored on the window so UpdateProgressBar and DisableProgressBar can tell whether a
            // bar is active by checking it for null.
            _mainWindow._progressBar = progressBar;
            _mainWindow.gridDetailsStatusBar.Children.Add(progressBar);
            // The delegate wraps SetValue of this bar instance, which lets UpdateProgressBar pass
            // it to Dispatcher.Invoke together with an argument array.
            _updatePbDelegate = new UpdateProgressBarDelegate(_mainWindow._progressBar.SetValue);
        }
        /// <summary>
        /// Advances the shared step counter when isNextStep is true, then, if a bar exists,
        /// computes a value from the counter, the sub-step figures and the bar's Maximum and sets
        /// it. LoadWorld always calls it with (true, 1, 1).
        /// </summary>
        public void UpdateProgressBar(bool isNextStep, int totalSubSteps, int currentSubStep)
        {
            // The counter moves even when no bar exists, so a bar created later starts from
            // whatever count CreateProgressBar resets it to, not from this value.
            if (isNextStep)
            {
                _mainWindow._progressBarCurrentStep++;
            }
            try
            {
                // A null bar means CreateProgressBar was never called or DisableProgressBar
                // already ran; the update is then skipped without error.
                if (_mainWindow._progressBar != null)
                {
                    // The sub-step part uses integer division, so a totalSubSteps of 0 throws
                    // DivideByZeroException, which the catch below turns into disabling the bar.
                    double value = (_mainWindow._progressBarCurrentStep - 1.0 / (double)_mainWindow._progressBar.Maximum) + ((currentSubStep - 1) / totalSubSteps / _mainWindow._progressBar.Maximum);
                    // Invoking synchronously at Background priority on the current thread's
                    // dispatcher lets queued work of higher priority, such as rendering, run
                    // first, so the bar can repaint during a long operation on the UI thread.
                    Dispatcher.CurrentDispatcher.Invoke(_updatePbDelegate, System.Windows.Threading.DispatcherPriority.Background, new object[] { ProgressBar.ValueProperty, value });
                }
            }
            catch
            {
                // Any failure while computing or setting the value removes the bar instead of
                // propagating; later updates then do nothing until CreateProgressBar runs again.
                DisableProgressBar();
            }
        }

        /// <summary>
        /// Removes the bar by clearing the window's reference and the status grid; the step counter
        /// is left as it is.
        /// </summary>
        public void DisableProgressBar()
        {
            // Nulled before the grid is cleared so UpdateProgressBar stops touching the bar at
            // once.
            _mainWindow._progressBar = null;
            _mainWindow.ClearGridDetailsStatus();
        }

        /// <summary>
        /// Creates one RoutedCommand per shortcut, attaches its key gestures and adds a
        /// CommandBinding to the window, so each key press inside the window runs the named
        /// handler. It also appends shortcut text to some ribbon tooltips, so it is meant to run
        /// once per window: a second call would add the bindings again and append the text twice.
        /// </summary>
        internal static void SetCommandBindings(MainWindow mainWindow)
        {
            //NEW
            RoutedCommand newCommand = new RoutedCommand();
            // Each command is a fresh RoutedCommand used only for its gestures; nothing else in
            // the window refers to it, so the binding is the only link between the key and the
            // handler.
            KeyGesture New = new KeyGesture(Key.N, ModifierKeys.Control);
            newCommand.InputGestures.Add(New);
            mainWindow.CommandBindings.Add(new CommandBinding(newCommand, mainWindow.BtnNewFile_Click));

            //CLOSE
            RoutedCommand closeCommand = new RoutedCommand();
            KeyGesture close = new KeyGesture(Key.F4, ModifierKeys.Control);
            closeCommand.InputGestures.Add(close);
            mainWindow.CommandBindings.Add(new CommandBinding(closeCommand, mainWindow.btnCloseFile_Click));

            //OPEN
            RoutedCommand openCommand = new RoutedCommand();
            KeyGesture Open = new KeyGesture(Key.O, ModifierKeys.Control);
            openCommand.InputGestures.Add(Open);
            mainWindow.CommandBindings.Add(new CommandBinding(openCommand, mainWindow.btnOpenFile_Click));

            //SAVE
            RoutedCommand saveCommand = new RoutedCommand();
            KeyGesture save = new KeyGesture(Key.S, ModifierKeys.Control);
            saveCommand.InputGestures.Add(save);
            mainWindow.CommandBindings.Add(new CommandBinding(saveCommand, mainWindow.btnSaveClick));

            //UNDO CHANGE
            RoutedCommand undoCommand = new RoutedCommand();
            KeyGesture undo = new KeyGesture(Key.Z, ModifierKeys.Control);
            undoCommand.InputGestures.Add(undo);
            mainWindow.CommandBindings.Add(new CommandBinding(undoCommand, mainWindow.BtnUndoClick));

            //REDO CHANGE
            RoutedCommand redoCommand = new RoutedCommand();
            KeyGesture redo = new KeyGesture(Key.Y, ModifierKeys.Control);
            // Redo answers to both Ctrl+Y and Ctrl+Shift+Z; undo uses Ctrl+Z without Shift, and a
            // gesture matches only when its exact modifier set is held, so the two do not collide.
            KeyGesture redo2 = new KeyGesture(Key.Z, ModifierKeys.Control | ModifierKeys.Shift);
            redoCommand.InputGestures.Add(redo);
            redoCommand.InputGestures.Add(redo2);
            mainWindow.CommandBindings.Add(new CommandBinding(redoCommand, mainWindow.BtnRedoClick));

            //JOIN WORK BLOCKS
            RoutedCommand joinWorkBlocksCommand = new RoutedCommand();
            KeyGesture joinWorkBlocks = new KeyGesture(Key.J, ModifierKeys.Control);
            joinWorkBlocksCommand.InputGestures.Add(joinWorkBlocks);
            mainWindow.CommandBindings.Add(new CommandBinding(joinWorkBlocksCommand, mainWindow.DutiesJoinWorkBlocks));

            //BREAK WORK BLOCK
            RoutedCommand breakWorkBlockCommand = new RoutedCommand();
            KeyGesture breakWorkBlock = new KeyGesture(Key.Q, ModifierKeys.Control);
            breakWorkBlockCommand.InputGestures.Add(breakWorkBlock);
            mainWindow.CommandBindings.Add(new CommandBinding(breakWorkBlockCommand, mainWindow.DutiesBreakWorkBlock));

            //DELETE METHOD
            RoutedCommand deleteCommand = new RoutedCommand();
            // Delete and Escape are bound with no modifier, so they run the window handlers
            // whenever the key press reaches the window's command routing.
            KeyGesture DELETE = new KeyGesture(Key.Delete);
            deleteCommand.InputGestures.Add(DELETE);
            mainWindow.CommandBindings.Add(new CommandBinding(deleteCommand, mainWindow.DeleteCommandExecuted));

            //CUT METHOD
            RoutedCommand cutCommand = new RoutedCommand();
            KeyGesture CUT = new KeyGesture(Key.X, ModifierKeys.Control);
            cutCommand.InputGestures.Add(CUT);
            mainWindow.CommandBindings.Add(new CommandBinding(cutCommand, mainWindow.CutCommandExecuted));

            //COPY METHOD
            RoutedCommand copyCommand = new RoutedCommand();
            KeyGesture COPY = new KeyGesture(Key.C, ModifierKeys.Control);
            copyCommand.InputGestures.Add(COPY);
            mainWindow.CommandBindings.Add(new CommandBinding(copyCommand, mainWindow.CopyCommandExecuted));

            //PASTE METHOD
            RoutedCommand pasteCommand = new RoutedCommand();
            KeyGesture paste = new KeyGesture(Key.V, ModifierKeys.Control);
            pasteCommand.InputGestures.Add(paste);
            mainWindow.CommandBindings.Add(new CommandBinding(pasteCommand, mainWindow.PasteCommandExecuted));

            //ESCAPE METHOD
            RoutedCommand EscapeCommand = new RoutedCommand();
            KeyGesture esc = new KeyGesture(Key.Escape);
            EscapeCommand.InputGestures.Add(esc);
            mainWindow.CommandBindings.Add(new CommandBinding(EscapeCommand, mainWindow.EscapeCommandExecuted));

            //MAP METHOD
            RoutedCommand MapCommand = new RoutedCommand();
            KeyGesture map = new KeyGesture(Key.M, ModifierKeys.Control);
            MapCommand.InputGestures.Add(map);
            mainWindow.CommandBindings.Add(new CommandBinding(MapCommand, mainWindow.MapCommandExecuted));

            //SHOW VALIDATION COMMAND
            RoutedCommand ShowValidationCommand = new RoutedCommand();
            KeyGesture showValidation = new KeyGesture(Key.R, ModifierKeys.Control);
            ShowValidationCommand.InputGestures.Add(showValidation);
            mainWindow.CommandBindings.Add(new CommandBinding(ShowValidationCommand, mainWindow.ToggleValidationWindowKeyboardCommandExecuted));

            // ZOOM PLUS IN HOURS METHOD
            RoutedCommand ZoomInHoursCommand = new RoutedCommand();
            // The numeric keypad plus key and the main-row plus key both zoom hours in, with no
            // modifier.
            KeyGesture zoomInHours = new KeyGesture(Key.Add);
            KeyGesture zoomInHours2 = new KeyGesture(Key.OemPlus);
            ZoomInHoursCommand.InputGestures.Add(zoomInHours);
            ZoomInHoursCommand.InputGestures.Add(zoomInHours2);
            // The zoom bindings are also kept in window properties, so the window holds references
            // to these exact binding objects beyond the CommandBindings collection.
            mainWindow.ZoomInHoursCommandBinding = new CommandBinding(ZoomInHoursCommand, mainWindow.ViewHoursZoomIn_Executed);
            mainWindow.CommandBindings.Add(mainWindow.ZoomInHoursCommandBinding);

            // ZOOM MINUS IN HOURS METHOD
            RoutedCommand ZoomOutHoursCommand = new RoutedCommand();
            KeyGesture zoomOutHours = new KeyGesture(Key.Subtract);
            KeyGesture zoomOutHours2 = new KeyGesture(Key.OemMinus);
            ZoomOutHoursCommand.InputGestures.Add(zoomOutHours);
            ZoomOutHoursCommand.InputGestures.Add(zoomOutHours2);
            mainWindow.ZoomOutHoursCommandBinding = new CommandBinding(ZoomOutHoursCommand, mainWindow.ViewHoursZoomOut_Executed);
            mainWindow.CommandBindings.Add(mainWindow.ZoomOutHoursCommandBinding);

            // ZOOM PLUS IN LEVELS METHOD
            RoutedCommand ZoomInLevelsCommand = new RoutedCommand();
            // Level zoom uses Ctrl with the keypad key, Ctrl with the main-row key, or Ctrl+Shift
            // with the main-row key; the Ctrl-held forms keep it apart from the plain hours zoom
            // bound above.
            KeyGesture zoomInLevels = new KeyGesture(Key.Add, ModifierKeys.Control);
            KeyGesture zoomInLevels2 = new KeyGesture(Key.OemPlus, ModifierKeys.Control);
            KeyGesture zoomInLevels3 = new KeyGesture(Key.OemPlus, ModifierKeys.Control | ModifierKeys.Shift);

            ZoomInLevelsCommand.InputGestures.Add(zoomInLevels);
            ZoomInLevelsCommand.InputGestures.Add(zoomInLevels2);
            ZoomInLevelsCommand.InputGestures.Add(zoomInLevels3);
            mainWindow.ZoomInLevelsCommandBinding = new CommandBinding(ZoomInLevelsCommand, mainWindow.ViewLevelsZoomIn_Executed);
            mainWindow.CommandBindings.Add(mainWindow.ZoomInLevelsCommandBinding);

            // ZOOM MINUS IN LEVELS METHOD
            ZoomInLevelsCommand = new RoutedCommand();
            // The variable is reused, but it now holds a new command; the zoom-in command already
            // created keeps its own gestures and binding, and these three Ctrl minus gestures go
            // only to the zoom-out handler.
            KeyGesture zoomOutLevels = new KeyGesture(Key.Subtract, ModifierKeys.Control);
            KeyGesture zoomOutLevels2 = new KeyGesture(Key.OemMinus, ModifierKeys.Control);
            KeyGesture zoomOutLevels3 = new KeyGesture(Key.OemMinus, ModifierKeys.Control | ModifierKeys.Shift);

            ZoomInLevelsCommand.InputGestures.Add(zoomOutLevels);
            ZoomInLevelsCommand.InputGestures.Add(zoomOutLevels2);
            ZoomInLevelsCommand.InputGestures.Add(zoomOutLevels3);
            mainWindow.ZoomOutLevelsCommandBinding = new CommandBinding(ZoomInLevelsCommand, mainWindow.ViewLevelsZoomOut_Executed);
            mainWindow.CommandBindings.Add(mainWindow.ZoomOutLevelsCommandBinding);

            // ZOOM IN METHOD
            RoutedCommand ZoomInCommand = new RoutedCommand();
            KeyGesture zoomIn = new KeyGesture(Key.E, ModifierKeys.Control);
            ZoomInCommand.InputGestures.Add(zoomIn);
            mainWindow.ZoomInCommandBinding = new CommandBinding(ZoomInCommand, mainWindow.ViewZoomIn_Executed);
            mainWindow.CommandBindings.Add(mainWindow.ZoomInCommandBinding);

            // ZOOM OUT METHOD
            RoutedCommand ZoomOutCommand = new RoutedCommand();
            KeyGesture zoomOut = new KeyGesture(Key.W, ModifierKeys.Control);
            ZoomOutCommand.InputGestures.Add(zoomOut);
            mainWindow.ZoomOutCommandBinding = new CommandBinding(ZoomOutCommand, mainWindow.ViewZoomOut_Executed);
            mainWindow.CommandBindings.Add(mainWindow.ZoomOutCommandBinding);

            // ADJUST WIDTH METHOD
            RoutedCommand AdjustWidthCommand = new RoutedCommand();
            // After each fit command is bound, the matching ribbon button's ToolTipDescription
            // gets the shortcut text appended, so button hints match the gesture.
            KeyGesture adjWidth = new KeyGesture(Key.H, ModifierKeys.Control);
            AdjustWidthCommand.InputGestures.Add(adjWidth);
            mainWindow.ZoomAdjustWidthCommandBinding = new CommandBinding(AdjustWidthCommand, mainWindow.ViewFitWidthCommand_Executed);
            mainWindow.CommandBindings.Add(mainWindow.ZoomAdjustWidthCommandBinding);

            //add shortcuts to tooltips
            mainWindow.btnFitWidth.ToolTipDescription += " (Ctrl + H)";

            // ADJUST BEST METHOD
            RoutedCommand AdjustBestCommand = new RoutedCommand();
            KeyGesture adjBest = new KeyGesture(Key.K, ModifierKeys.Control);
            AdjustBestCommand.InputGestures.Add(adjBest);
            mainWindow.ZoomAdjustBestCommandBinding = new CommandBinding(AdjustBestCommand, mainWindow.ViewFitBestCommand_Executed);
            mainWindow.CommandBindings.Add(mainWindow.ZoomAdjustBestCommandBinding);

            //add shortcuts to tooltips
            mainWindow.btnFitBest.ToolTipDescription += " (Ctrl + K)";

            // ADJUST LAYER METHOD
            RoutedCommand AdjustLayerCommand = new RoutedCommand();
            KeyGesture adjLayer = new KeyGesture(Key.L, ModifierKeys.Control);
            AdjustLayerCommand.InputGestures.Add(adjLayer);
            mainWindow.ZoomAdjustLastVerticallyCommandBinding = new CommandBinding(AdjustLayerCommand, mainWindow.ViewFitLastVerticallyCommand_Executed);
            mainWindow.CommandBindings.Add(mainWindow.ZoomAdjustLastVerticallyCommandBinding);

            //add shortcuts to tooltips
            mainWindow.btnTripsFitHeight.ToolTipDescription += " (Ctrl + L)";
            // One Ctrl+L command serves all three fit-height buttons, so all three tooltips
            // receive the same shortcut text.
            mainWindow.btnVehicleDutiesFitHeight.ToolTipDescription += " (Ctrl + L)";
            mainWindow.btnDriverDutiesFitHeight.ToolTipDescription += " (Ctrl + L)";

            // TRIPS VIEW
            RoutedCommand btnTripsViewCommand = new RoutedCommand();
            // Ctrl plus the main-row digits 1 to 7 switch between views; the same handlers are
            // bound again further down for the keypad digits.
            KeyGesture btnTripsView = new KeyGesture(Key.D3, ModifierKeys.Control);
            btnTripsViewCommand.InputGestures.Add(btnTripsView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnTripsViewCommand, mainWindow.btnTripsView_Click));

            // DRIVER DUTY VIEW
            RoutedCommand btnDriverViewCommand = new RoutedCommand();
            KeyGesture btnDriverView = new KeyGesture(Key.D1, ModifierKeys.Control);
            btnDriverViewCommand.InputGestures.Add(btnDriverView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnDriverViewCommand, mainWindow.btnDriverDutiesView_Click));

            // VEHICLE DUTY VIEW
            RoutedCommand btnVehicleViewCommand = new RoutedCommand();
            KeyGesture btnVehicleView = new KeyGesture(Key.D2, ModifierKeys.Control);
            btnVehicleViewCommand.InputGestures.Add(btnVehicleView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnVehicleViewCommand, mainWindow.btnVehicleDutiesView_Click));

            // DUTIES VIEW
            RoutedCommand btnDutiesViewCommand = new RoutedCommand();
            // Ctrl+4 runs btnDutiesAndTripsView_Click and Ctrl+5 runs btnDutiesView_Click,
            // whatever the section comments above them say.
            KeyGesture btnDutiesView = new KeyGesture(Key.D4, ModifierKeys.Control);
            btnDutiesViewCommand.InputGestures.Add(btnDutiesView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnDutiesViewCommand, mainWindow.btnDutiesAndTripsView_Click));

            // DUTIES AND TRIPS VIEW
            RoutedCommand btnDutiesAndTripsViewCommand = new RoutedCommand();
            KeyGesture btnDutiesAndTripsView = new KeyGesture(Key.D5, ModifierKeys.Control);
            btnDutiesAndTripsViewCommand.InputGestures.Add(btnDutiesAndTripsView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnDutiesAndTripsViewCommand, mainWindow.btnDutiesView_Click));

            // DRIVER AND TRIPS VIEW
            RoutedCommand btnDriverAndTripsViewCommand = new RoutedCommand();
            KeyGesture btnDriverAndTripsView = new KeyGesture(Key.D6, ModifierKeys.Control);
            btnDriverAndTripsViewCommand.InputGestures.Add(btnDriverAndTripsView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnDriverAndTripsViewCommand, mainWindow.btnDriverDutiesAndTripsView_Click));

            // VEHICLE AND TRIPS VIEW
            RoutedCommand btnVehicleAndTripsViewCommand = new RoutedCommand();
            KeyGesture btnVehicleAndTripsView = new KeyGesture(Key.D7, ModifierKeys.Control);
            btnVehicleAndTripsViewCommand.InputGestures.Add(btnVehicleAndTripsView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnVehicleAndTripsViewCommand, mainWindow.btnVehicleDutiesAndTripsView_Click));

            // TRIPS VIEW
            btnTripsViewCommand = new RoutedCommand();
            // The keypad block repeats the digit block with new command objects, because a Key.D3
            // gesture does not match Key.NumPad3, so both keys need their own gesture.
            btnTripsView = new KeyGesture(Key.NumPad3, ModifierKeys.Control);
            btnTripsViewCommand.InputGestures.Add(btnTripsView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnTripsViewCommand, mainWindow.btnTripsView_Click));

            // DRIVER DUTY VIEW
            btnDriverViewCommand = new RoutedCommand();
            btnDriverView = new KeyGesture(Key.NumPad1, ModifierKeys.Control);
            btnDriverViewCommand.InputGestures.Add(btnDriverView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnDriverViewCommand, mainWindow.btnDriverDutiesView_Click));

            // VEHICLE DUTY VIEW
            btnVehicleViewCommand = new RoutedCommand();
            btnVehicleView = new KeyGesture(Key.NumPad2, ModifierKeys.Control);
            btnVehicleViewCommand.InputGestures.Add(btnVehicleView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnVehicleViewCommand, mainWindow.btnVehicleDutiesView_Click));

            // DUTIES VIEW
            btnDutiesViewCommand = new RoutedCommand();
            btnDutiesView = new KeyGesture(Key.NumPad4, ModifierKeys.Control);
            btnDutiesViewCommand.InputGestures.Add(btnDutiesView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnDutiesViewCommand, mainWindow.btnDutiesAndTripsView_Click));

            // DUTIES AND TRIPS VIEW
            btnDutiesAndTripsViewCommand = new RoutedCommand();
            btnDutiesAndTripsView = new KeyGesture(Key.NumPad5, ModifierKeys.Control);
            btnDutiesAndTripsViewCommand.InputGestures.Add(btnDutiesAndTripsView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnDutiesAndTripsViewCommand, mainWindow.btnDutiesView_Click));

            // DRIVER AND TRIPS VIEW
            btnDriverAndTripsViewCommand = new RoutedCommand();
            btnDriverAndTripsView = new KeyGesture(Key.NumPad6, ModifierKeys.Control);
            btnDriverAndTripsViewCommand.InputGestures.Add(btnDriverAndTripsView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnDriverAndTripsViewCommand, mainWindow.btnDriverDutiesAndTripsView_Click));

            // VEHICLE AND TRIPS VIEW
            btnVehicleAndTripsViewCommand = new RoutedCommand();
            btnVehicleAndTripsView = new KeyGesture(Key.NumPad7, ModifierKeys.Control);
            btnVehicleAndTripsViewCommand.InputGestures.Add(btnVehicleAndTripsView);
            mainWindow.CommandBindings.Add(new CommandBinding(btnVehicleAndTripsViewCommand, mainWindow.btnVehicleDutiesAndTripsView_Click));

            // FUNCTION KEY COMMANDS
            RoutedCommand Tab_Trips_StraightLineStyleFunctionKeyCommand = new RoutedCommand();
            // Function keys F3 to F7 and F9 to F12 are bound without modifiers to view-style
            // toggles and auto-adjust handlers; F8 gets no binding here.
            KeyGesture F3 = new KeyGesture(Key.F3);
            Tab_Trips_StraightLineStyleFunctionKeyCommand.InputGestures.Add(F3);
            mainWindow.CommandBindings.Add(new CommandBinding(Tab_Trips_StraightLineStyleFunctionKeyCommand, mainWindow.ViewTab_Trips_StraightLineStyleFunctionKeyCommand_Executed));

            RoutedCommand Tab_Trips_SegmentedLineStyleFunctionKeyCommand = new RoutedCommand();
            KeyGesture F4 = new KeyGesture(Key.F4);
            Tab_Trips_SegmentedLineStyleFunctionKeyCommand.InputGestures.Add(F4);
            mainWindow.CommandBindings.Add(new CommandBinding(Tab_Trips_SegmentedLineStyleFunctionKeyCommand, mainWindow.ViewTab_Trips_SegmentedLineStyleFunctionKeyCommand_Executed));

            RoutedCommand Tab_Trips_LineColorDriverDutyFunctionKeyCommand = new RoutedCommand();
            KeyGesture F5 = new KeyGesture(Key.F5);
            Tab_Trips_LineColorDriverDutyFunctionKeyCommand.InputGestures.Add(F5);
            mainWindow.CommandBindings.Add(new CommandBinding(Tab_Trips_LineColorDriverDutyFunctionKeyCommand, mainWindow.ViewTab_Trips_LineColorDriverDutyFunctionKeyCommand_Executed));

            RoutedCommand Tab_Trips_LineColorVehicleDutyFunctionKeyCommand = new RoutedCommand();
            KeyGesture F6 = new KeyGesture(Key.F6);
            Tab_Trips_LineColorVehicleDutyFunctionKeyCommand.InputGestures.Add(F6);
            mainWindow.CommandBindings.Add(new CommandBinding(Tab_Trips_LineColorVehicleDutyFunctionKeyCommand, mainWindow.ViewTab_Trips_LineColorVehicleDutyFunctionKeyCommand_Executed));

            RoutedCommand Tab_Trips_LineColorLineFunctionKeyCommand = new RoutedCommand();
            KeyGesture F7 = new KeyGesture(Key.F7);
            Tab_Trips_LineColorLineFunctionKeyCommand.InputGestures.Add(F7);
            mainWindow.CommandBindings.Add(new CommandBinding(Tab_Trips_LineColorLineFunctionKeyCommand, mainWindow.ViewTab_Trips_LineColorLineFunctionKeyCommand_Executed));

            RoutedCommand Tab_VehicleDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand = new RoutedCommand();
            KeyGesture F9 = new KeyGesture(Key.F9);
            Tab_VehicleDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand.InputGestures.Add(F9);
            mainWindow.CommandBindings.Add(new CommandBinding(Tab_VehicleDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand, mainWindow.ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand_Executed));

            RoutedCommand Tab_DriverDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand = new RoutedCommand();
            KeyGesture F10 = new KeyGesture(Key.F10);
            Tab_DriverDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand.InputGestures.Add(F10);
            mainWindow.CommandBindings.Add(new CommandBinding(Tab_DriverDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand, mainWindow.ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand_Executed));

            // F11 and F12 go to the auto-adjust handlers for vehicle duties and driver duties.
            RoutedCommand AutoAdjustVehicleDutiesCommnad = new RoutedCommand();
            KeyGesture F11 = new KeyGesture(Key.F11);
            AutoAdjustVehicleDutiesCommnad.InputGestures.Add(F11);
            mainWindow.CommandBindings.Add(new CommandBinding(AutoAdjustVehicleDutiesCommnad, mainWindow.AutoAdjustVehicleDutiesCommand_Executed));

            RoutedCommand AutoAdjustDriverDutiesCommnad = new RoutedCommand();
            KeyGesture F12 = new KeyGesture(Key.F12);
            AutoAdjustDriverDutiesCommnad.InputGestures.Add(F12);
            mainWindow.CommandBindings.Add(new CommandBinding(AutoAdjustDriverDutiesCommnad, mainWindow.AutoAdjustDriverDutiesCommand_Executed));
        }

        /// <summary>
        /// Its signature matches DependencyObject.SetValue(DependencyProperty, object), which is
        /// what lets CreateProgressBar wrap a bar's SetValue in it.
        /// </summary>
        private delegate void UpdateProgressBarDelegate(DependencyProperty dp, object value);

        /// <summary>
        /// Short form for callers with no document info; the hours width, line colours and line
        /// style stay as they are.
        /// </summary>
        internal static void LoadWorld(MainWindow mainWindow, GraphicManager gm, GlWorld glWorld)
        {
            LoadWorld(mainWindow, gm, glWorld, null);
        }

        /// <summary>
        /// Pushes the loaded document into the graphic layer and restores the saved view state in a
        /// fixed order: lists, trips filters and node heights, vehicle-duty and driver-duty level
        /// heights, then a full refresh. It calls gm.UpdateProgressBar three times, so a bar
        /// created for this load needs at least three steps to cover it.
        /// </summary>
        internal static void LoadWorld(MainWindow mainWindow, GraphicManager gm, GlWorld glWorld, GlDocumentInfo glDocumentInfo)
        {
            // Loads the domain into the graphic elements before anything else, since every later
            // step works on what this produces.
            mainWindow._glElements.LoadDomainIntoGraphic();

            mainWindow.UpdateLineList();

            mainWindow.UpdateVehicleDutyList();

            // First progress step, after the lists are refreshed and before the filter menus are
            // read.
            gm.UpdateProgressBar(true, 1, 1);

            #region graphic

            // RETRIEVE GRAPHIC CONFIGURATIONS
            OrderedDictionary tempOrderedDic = new OrderedDictionary();
            // Saved settings come from the document's Graphic object: filtered lines and vehicle
            // duties plus the level heights for each view.
            Graphic graphic = glWorld.GlDocument.Graphic;

            // RESTORE LEVEL FILTERING
            mainWindow.TripsNodesHeights = new OrderedDictionary();
            // With no saved line filter, the stored node heights go straight to the trips schedule
            // and every node is made visible with them. With a filter, the heights go to the
            // window's own TripsNodesHeights instead and the filter is applied further down.
            if (graphic.FilteredLines.Count() == 0)
            {
                foreach (LevelHeight newHeight in graphic.TripsNodeHeights)
                {
                    tempOrderedDic.Add(newHeight.LevelId, newHeight.Value);
                }

                mainWindow.scheduleContainer.TripsNodesHeights = tempOrderedDic;
                mainWindow.MakeAllNodesVisible(tempOrderedDic);
            }
            else
            {
                // Builds the window's copy of the heights; OrderedDictionary.Add throws
                // ArgumentException if two saved entries share a LevelId.
                mainWindow.IsFilteringLines = true;
                foreach (LevelHeight newHeight in graphic.TripsNodeHeights)
                {
                    mainWindow.TripsNodesHeights.Add(newHeight.LevelId, newHeight.Value);
                }

                // In this branch tempOrderedDic is still empty, so nodes are made visible with an
                // empty height map, and the empty map is also what SetTripsLevelsHeight receives
                // later.
                mainWindow.MakeAllNodesVisible(tempOrderedDic);

                // Ticks every line menu item whose Line Id appears in the saved filter, by a
                // nested scan of menu items against filtered lines. Items are only ever checked
                // here; none is unchecked.
                if (mainWindow.sbFilterTripsByLine.Items.Count > 0)
                {
                    IEnumerable<Line> filteredLines = graphic.FilteredLines;
                    foreach (RibbonMenuItem lineMenu in mainWindow.sbFilterTripsByLine.Items)
                    {
                        // Entries with no CommandParameter are skipped; each other entry is cast
                        // to Line, which throws InvalidCastException if it holds something else.
                        if (lineMenu.CommandParameter != null)
                        {
                            int lineIdToCheck = ((Line)lineMenu.CommandParameter).Id;
                            foreach (Line newLine in filteredLines)
                            {
                                if (newLine.Id == lineIdToCheck)
                                {
                                    // Stops scanning the filtered lines for this item once a match
                                    // is found; later duplicates of the same Id change nothing.
                                    lineMenu.IsChecked = true;
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            // Declared outside the block but assigned only inside it when the menu has items.
            IEnumerable<LanvoLor.Domain.Schedule.VehicleDuty> filteredVehicleDuties;

            // RESTORE VEHICLE DUTY FILTERING

            if (mainWindow.sbFilterTripsByVehicleDuty.Items.Count > 0)
            {
                // Same matching as for lines: each vehicle-duty menu item whose VehicleDuty Id is
                // in the saved filter is ticked, and entries with a null CommandParameter are
                // skipped.
                filteredVehicleDuties = graphic.FilteredVehicleDuties;
                foreach (RibbonMenuItem vehicleDutyMenu in mainWindow.sbFilterTripsByVehicleDuty.Items)
                {
                    if (vehicleDutyMenu.CommandParameter != null)
                    {
                        int vehicleDutyIdToCheck = ((VehicleDuty)vehicleDutyMenu.CommandParameter).Id;
                        foreach (VehicleDuty newVehicleDuty in filteredVehicleDuties)
                        {
                            if (newVehicleDuty.Id == vehicleDutyIdToCheck)
                            {
                                vehicleDutyMenu.IsChecked = true;
                                break;
                            }
                        }
                    }
                }
            }


            // Trips count as filtered when either saved filter is non-empty. Example: no filtered
            // lines but two filtered vehicle duties gives true, so the filter path below runs even
            // though the line branch above took its unfiltered route.
            bool isFilteringTrips = graphic.FilteredLines.Count() > 0 || graphic.FilteredVehicleDuties.Count() > 0;
            mainWindow._glElements.ScheduleContainer.TripsScheduleControl.IsFilteringTrips = isFilteringTrips;
            // When filtering, the trips schedule takes the window's TripsNodesHeights, replacing
            // any map given to it earlier, before the filter is applied.
            if (isFilteringTrips)
            {
                mainWindow.scheduleContainer.TripsNodesHeights = mainWindow.TripsNodesHeights;
                // Applies the restored filters with argument false; the menu ticks set above have
                // to be in place first.
                mainWindow.ApplyFilter(false);
            }

            // Second progress step, after filtering and before invisible nodes and the document's
            // graphic settings are restored.
            gm.UpdateProgressBar(true, 1, 1);

            // Runs after filtering so it works on the node set the filter leaves.
            mainWindow.LoadNecessaryInvisibleNodes(glWorld);

            // Document-level display settings (hours width, line colours, normal line style) are
            // restored only when document info was passed in.
            if (glDocumentInfo != null)
            {
                mainWindow.SetHoursWidth(glDocumentInfo.GlGraphicDocument.HoursWidth);
                mainWindow.SetTripsLineColors(glDocumentInfo.GlGraphicDocument.TripsLineColors);
                mainWindow.SetTripsLineStyle(glDocumentInfo.GlGraphicDocument.TripsLineStyleNormal);
            }

            // Receives the heights built in the unfiltered branch, or an empty map when lines were
            // filtered.
            mainWindow.SetTripsLevelsHeight(tempOrderedDic);

            // A new dictionary is made for each consumer, so the map already handed to the trips
            // view is never changed by the loops that follow.
            tempOrderedDic = new OrderedDictionary();
            if (graphic != null)
            {
                foreach (LevelHeight newHeight in graphic.VehicleDutiesLevelsHeights)
                {
                    tempOrderedDic.Add(newHeight.LevelId, newHeight.Value);
                }
            }

            // Vehicle-duty levels are made visible using the saved heights, and the same map then
            // becomes the duty control's LevelsHeights.
            mainWindow.MakeAllVehicleDutiesVisible(tempOrderedDic);

            mainWindow.scheduleContainer.VehicleDutyScheduleControl.DutyControl.LevelsHeights = tempOrderedDic;

            // Same steps again for driver duties, with a fresh dictionary built from
            // DriverDutiesLevelsHeights.
            tempOrderedDic = new OrderedDictionary();
            if (graphic != null)
            {
                foreach (LevelHeight newHeight in graphic.DriverDutiesLevelsHeights)
                {
                    tempOrderedDic.Add(newHeight.LevelId, newHeight.Value);
                }
            }

            mainWindow.MakeAllDriverDutiesVisible(tempOrderedDic);

            mainWindow.scheduleContainer.DriverDutyScheduleControl.DutyControl.LevelsHeights = tempOrderedDic;
            // Third and last progress step, after every view has its level heights.
            gm.UpdateProgressBar(true, 1, 1);
            #endregion

            // Redraws all graphic elements once every setting is restored, passing the status grid
            // that holds the progress bar.
            mainWindow._glElements.RefreshAll(true, mainWindow.gridDetailsStatusBar);
        }
    }
}
