using LanvoLor.GUI.Forms;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LanvoLor.GUI.GuiEvents
{
    /// <summary>
    /// The trip actions of the schedule diagram (edit, cut, copy, paste and drag), called by the
    /// main window's schedule container handlers.
    /// </summary>
    public class TripsGuiEvents
    {
        #region Edit

        /// <summary>
        /// Opens the trip window for the trip (read-only when asked) and redraws the trip when the
        /// window is closed with OK.
        /// </summary>
        internal static void EditTrip(MainWindow mainWindow, GlElements glElements, int tripId, bool isReadOnly)
        {
            try
            {
                Trip trip = glElements.GlWorld.GlDocument.Schedule.GetTrip(tripId);
                if (trip == null)
                    return;

                string title = isReadOnly ? "trip_viewTripWindowTitle" : "trip_editTripWindowTitle";
                var tripWindow = new EditTripWindow(glElements, trip)
                                     {
                                         Title = Application.Current.Resources[title].ToString(),
                                         Owner = mainWindow,
                                         IsNew = false,
                                         IsFirstLevelWindow = true,
                                         IsReadOnly = isReadOnly
                                     };
                if (tripWindow.ShowDialog() == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    glElements.RefreshTrip(trip, Operations.Update);
                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                GistErrors.GenericError(mainWindow, ex);
            }
        }

        #endregion

        #region Cut, Copy and Paste

        /// <summary>
        /// Keeps the trips as the cut trips (moved by the next paste); the copied trips are dropped.
        /// </summary>
        internal static void TripCutClick(MainWindow mainWindow, GlElements glElements, List<int> tripsIds)
        {
            var schedule = glElements.GlWorld.GlDocument.Schedule;
            mainWindow._tripsCut = tripsIds.Select(tripId => schedule.GetTrip(tripId)).Where(trip => trip != null).ToList();
            mainWindow._tripsCopied.Clear();
            mainWindow.scheduleContainer.TripsScheduleControl.IsTripCut = true;
            mainWindow.scheduleContainer.TripsScheduleControl.IsTripCopy = false;
        }

        /// <summary>
        /// Keeps the trips as the copied trips (duplicated by each paste); the cut trips are dropped.
        /// </summary>
        internal static void TripCopyClick(MainWindow mainWindow, GlElements glElements, List<int> tripsIds)
        {
            var schedule = glElements.GlWorld.GlDocument.Schedule;
            mainWindow._tripsCopied = tripsIds.Select(tripId => schedule.GetTrip(tripId)).Where(trip => trip != null).ToList();
            mainWindow._tripsCut.Clear();
            mainWindow.scheduleContainer.TripsScheduleControl.IsTripCopy = true;
            mainWindow.scheduleContainer.TripsScheduleControl.IsTripCut = false;
        }

        /// <summary>
        /// Pastes the cut trips (moving them) or else the copied trips (as new trips) so that the
        /// earliest starts at the given time; the others keep their distance to it. Moved trips
        /// take their work blocks along and are validated against their duties: any error cancels
        /// the whole paste. Cut trips can be pasted once, copied trips again and again.
        /// </summary>
        internal static void TripPasteClick(MainWindow mainWindow, GlElements glElements, int time)
        {
            try
            {
                bool isCut = mainWindow._tripsCut.Count > 0;
                List<Trip> trips = isCut ? mainWindow._tripsCut : mainWindow._tripsCopied;
                if (trips.Count == 0)
                    return;

                Mouse.OverrideCursor = Cursors.Wait;

                GlDocument glDocument = glElements.GlWorld.GlDocument;
                int dislocation = time - trips.Min(trip => trip.StartTimeInt);
                var pastedTrips = new List<Trip>();

                if (isCut)
                {
                    foreach (Trip trip in trips)
                    {
                        TripAction.DislocateTrip(trip, dislocation);
                        AdjustTripWorkBlocks(trip, dislocation);
                        pastedTrips.Add(trip);
                    }
                    foreach (Trip trip in pastedTrips)
                    {
                        if (!ValidateDragTripChanges(mainWindow, glElements, trip, true, true))
                        {
                            glElements.GlWorld.CancelChanges();
                            foreach (Trip tripToRedraw in pastedTrips)
                                glElements.RefreshTrip(tripToRedraw, Operations.Update);
                            Mouse.OverrideCursor = null;
                            return;
                        }
                    }
                }
                else
                {
                    var tripAction = new TripAction(glDocument);
                    foreach (Trip trip in trips)
                    {
                        Trip newTrip = glDocument.Schedule.CreateTrip();
                        tripAction.Copy(trip, newTrip);
                        TripAction.DislocateTrip(newTrip, dislocation);
                        pastedTrips.Add(newTrip);
                    }
                }

                glElements.GlWorld.ConfirmChanges();

                foreach (Trip trip in pastedTrips)
                    glElements.RefreshTrip(trip, isCut ? Operations.Update : Operations.Create);

                if (isCut)
                {
                    mainWindow._tripsCut.Clear();
                    mainWindow.scheduleContainer.TripsScheduleControl.IsTripCut = false;
                }

                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                GistErrors.GenericError(mainWindow, ex);
            }
        }

        #endregion

        #region Drag

        /// <summary>
        /// A trip was dragged by the given number of seconds. When asked, the drag window lets the
        /// user propagate the shift to the trips that share the trip's work blocks; cancelling it
        /// leaves the trip where it was.
        /// </summary>
        internal static void TripDragCompleted(MainWindow mainWindow, GlElements glElements, int dislocation, int tripId,
            bool isToCommitChanges, bool showDragTripWindow, bool isToValidate)
        {
            Trip trip = glElements.GlWorld.GlDocument.Schedule.GetTrip(tripId);
            if (trip == null)
                return;

            PropagationOrientation propagationOrientation = PropagationOrientation.DoNotPropagate;
            if (showDragTripWindow)
            {
                var dragTripWindow = new DragTripWindow
                                         {
                                             Owner = mainWindow,
                                             Title = Application.Current.Resources["trips_DragTrip_YesNo_WindowTitle"].ToString()
                                         };
                if (dragTripWindow.ShowDialog() != true)
                {
                    glElements.RefreshTrip(trip, Operations.Update);
                    return;
                }
                if (dragTripWindow.IsToPropagate)
                    propagationOrientation = dragTripWindow.PropagationOrientation;
            }

            var tripPath = new List<Trip> { trip };
            DragTrip(mainWindow, glElements, trip, dislocation, isToCommitChanges, isToValidate, propagationOrientation, true, ref tripPath);
        }

        /// <summary>
        /// The trip's times were changed already (a dragged passing time): propagates the shift as
        /// asked.
        /// </summary>
        internal static void DragTrip(MainWindow mainWindow, GlElements glElements, Trip trip, int dislocation,
            bool isToCommitChanges, bool isToValidate, PropagationOrientation propagationOrientation)
        {
            var tripPath = new List<Trip> { trip };
            DragTrip(mainWindow, glElements, trip, dislocation, isToCommitChanges, isToValidate, propagationOrientation, false, ref tripPath);
        }

        /// <summary>
        /// Shifts the trip (unless its times were already changed: isToDislocateTrip false) and
        /// then the trips sharing its work blocks that the orientation selects: all of them, those
        /// starting before it or those starting after it. tripPath holds the trips already
        /// shifted; each propagated trip is added to it, so no trip is shifted twice. When asked,
        /// the changes are validated (an error cancels them all) and confirmed, and the shifted
        /// trips are redrawn.
        /// </summary>
        internal static void DragTrip(MainWindow mainWindow, GlElements glElements, Trip trip, int dislocation,
            bool isToCommitChanges, bool isToValidate, PropagationOrientation propagationOrientation,
            bool isToDislocateTrip, ref List<Trip> tripPath)
        {
            if (isToDislocateTrip)
            {
                TripAction.DislocateTrip(trip, dislocation);
                AdjustTripWorkBlocks(trip, dislocation);
            }

            var draggedTrips = new List<Trip> { trip };
            if (propagationOrientation != PropagationOrientation.DoNotPropagate)
            {
                foreach (Trip tripToPropagate in GetTripsToPropagate(trip, propagationOrientation, dislocation, isToDislocateTrip))
                {
                    if (tripPath.Contains(tripToPropagate))
                        continue;
                    tripPath.Add(tripToPropagate);
                    TripAction.DislocateTrip(tripToPropagate, dislocation);
                    AdjustTripWorkBlocks(tripToPropagate, dislocation);
                    draggedTrips.Add(tripToPropagate);
                }
            }

            if (isToValidate)
            {
                foreach (Trip draggedTrip in draggedTrips)
                {
                    if (!ValidateDragTripChanges(mainWindow, glElements, draggedTrip, true, true))
                    {
                        glElements.GlWorld.CancelChanges();
                        foreach (Trip tripToRedraw in draggedTrips)
                            glElements.RefreshTrip(tripToRedraw, Operations.Update);
                        return;
                    }
                }
            }

            if (isToCommitChanges)
            {
                glElements.GlWorld.ConfirmChanges();
                foreach (Trip draggedTrip in draggedTrips)
                    glElements.RefreshTrip(draggedTrip, Operations.Update);
            }
        }

        /// <summary>
        /// The trip's times were changed already (a dragged passing time): its work blocks follow,
        /// the change is validated (an error cancels it) and, when asked, confirmed. The trip is
        /// redrawn by the caller.
        /// </summary>
        internal static void DragTripMakeChangesAndValidate(MainWindow mainWindow, GlElements glElements, Trip trip, int dislocation,
            bool isToCommitChanges, bool isToShowErrors)
        {
            AdjustTripWorkBlocks(trip, dislocation);

            if (!ValidateDragTripChanges(mainWindow, glElements, trip, isToShowErrors, true))
            {
                glElements.GlWorld.CancelChanges();
                return;
            }

            if (isToCommitChanges)
                glElements.GlWorld.ConfirmChanges();
        }

        /// <summary>
        /// Validates the shifted trip against the work blocks it is in and, with isToValidateDuties,
        /// against the whole vehicle and driver duties that hold it. The errors are shown when
        /// asked. True when there is no error.
        /// </summary>
        internal static bool ValidateDragTripChanges(MainWindow mainWindow, GlElements glElements, Trip trip,
            bool isToShowErrors, bool isToValidateDuties)
        {
            Schedule schedule = glElements.GlWorld.GlDocument.Schedule;
            List<FieldError> validationErrors;
            if (isToValidateDuties)
            {
                validationErrors = DutiesValidationEngine.GetTripOperationValidation(schedule.VehicleDuties, schedule.DriverDuties,
                    trip, TripsOperations.EditTripPassingTimes);
            }
            else
            {
                bool isVehicleDutyTrip = schedule.VehicleDuties.Any(vehicleDuty => vehicleDuty.Trips.Any(dutyTrip => dutyTrip.Id == trip.Id));
                validationErrors = DutiesValidationEngine.GetTripOperationValidation(trip.WorkBlocks, trip,
                    TripsOperations.EditTripPassingTimes, isVehicleDutyTrip);
            }

            if (validationErrors.Count == 0)
                return true;

            if (isToShowErrors)
            {
                var fieldsWithErrors = new List<string>();
                string errors = string.Empty;
                MessageErrors.GetMessageErrors(mainWindow.MyResources, validationErrors, ref fieldsWithErrors, ref errors);
                mainWindow.ShowWorkBlockHasErrors(errors, fieldsWithErrors);
            }
            return false;
        }

        /// <summary>
        /// The trip was shifted by dislocation: the edges of its work blocks that sat on the trip's
        /// former start or end move with it, and a work block no longer covering the trip is
        /// widened to it.
        /// </summary>
        internal static void AdjustTripWorkBlocks(Trip trip, int dislocation)
        {
            int oldStart = trip.StartTimeInt - dislocation;
            int oldEnd = trip.EndTimeInt - dislocation;
            foreach (WorkBlock workBlock in trip.WorkBlocks)
            {
                if (workBlock.StartTime == oldStart || workBlock.StartTime > trip.StartTimeInt)
                    workBlock.StartTime = trip.StartTimeInt;
                if (workBlock.EndTime == oldEnd || workBlock.EndTime < trip.EndTimeInt)
                    workBlock.EndTime = trip.EndTimeInt;
            }
        }

        /// <summary>
        /// The other trips of the trip's work blocks: all of them, or those starting before or after
        /// the trip's start before the shift.
        /// </summary>
        private static List<Trip> GetTripsToPropagate(Trip trip, PropagationOrientation propagationOrientation, int dislocation, bool isTripDislocated)
        {
            int tripStart = isTripDislocated ? trip.StartTimeInt - dislocation : trip.StartTimeInt;
            var trips = new List<Trip>();
            foreach (WorkBlock workBlock in trip.WorkBlocks)
            {
                foreach (Trip workBlockTrip in workBlock.Trips)
                {
                    if (workBlockTrip.Id == trip.Id || trips.Contains(workBlockTrip))
                        continue;
                    switch (propagationOrientation)
                    {
                        case PropagationOrientation.AllTrips:
                            trips.Add(workBlockTrip);
                            break;
                        case PropagationOrientation.PreviousTrips:
                            if (workBlockTrip.StartTimeInt < tripStart)
                                trips.Add(workBlockTrip);
                            break;
                        case PropagationOrientation.LaterTrips:
                            if (workBlockTrip.StartTimeInt > tripStart)
                                trips.Add(workBlockTrip);
                            break;
                    }
                }
            }
            return trips;
        }

        #endregion
    }
}
