/*
 * Handles the callbacks raised by the schedule's graphic controls in the main window. These cover
 * dragged passing times on trips, creating, editing and deleting information points on nodes,
 * editing, hiding, showing, deleting and adding nodes, and routing work-block moves and break or
 * join commands on duties. Each handler looks up its object by id in the GlDocument held by
 * _glElements, usually opens a modal dialog, and on acceptance applies the change through an
 * action class or TripsGuiEvents before redrawing through _glElements. A passing-time drag may be
 * spread to related trips through DragTripPassingTimePropagate and GetTripsInShiftAndPath, and is
 * then kept or undone with GlWorld.ConfirmChanges or CancelChanges. Longer steps set the wait
 * cursor on both Mouse.OverrideCursor and the window and clear it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms.Nodes;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.GUI.Forms.WorkBlocks;
using LanvoLor.GUI.GuiEvents;
using LanvoLor.BusinessLogic.Generic;
using Dradetro.FieldValues.Changes;
using Dradetro.WPF.UI.Controls;
using LanvoLor.GUI.Properties;
using System.Collections.Specialized;
using Dradetro.GraphicElements.Controls;
using Dradetro.GraphicElements.Controls.Duties;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace LanvoLor.GUI
{
   public partial class MainWindow
   {
      private void TripPassingTimeDragCompleted( int time , int passingTimeId , int tripId )
      {
         // When _isFirstDrag is false, the last child and the last column of the details status
         // bar are removed and the flag is set back to true, so this removal runs at most once
         // until the flag is cleared again.
         if ( !_isFirstDrag )
         {
            gridDetailsStatusBar.Children.RemoveAt( gridDetailsStatusBar.Children.Count - 1 );
            gridDetailsStatusBar.ColumnDefinitions.RemoveAt( gridDetailsStatusBar.ColumnDefinitions.Count - 1 );
            _isFirstDrag = true;
         }

         Trip trip = null;
         PassingTime passingTime = null;
         GlDocument glDocument = _glElements.GlWorld.GlDocument;
         // Only the first trip with the dropped id is used. If no trip has that id, the handler
         // returns without redrawing anything.
         foreach ( Trip tr in glDocument.Schedule.Trips )
         {
            if ( tr.Id == tripId )
            {
               trip = tr;
               break;
            }
         }
         if ( trip == null )
         {
            return;
         }

         int index = -1;
         int nodeId = -1;
         List<PassingTime> orderedPassingTimes = trip.OrderedPassingTimes;
         // There is no break, so if ids repeat, the last match wins. The index is the stop's
         // position in OrderedPassingTimes, and it is later paired with the node id to find the
         // same stop in other trips.
         for ( int i = 0 ; i < orderedPassingTimes.Count ; i++ )
         {
            PassingTime pass = orderedPassingTimes[ i ];
            if ( pass.Id == passingTimeId )
            {
               passingTime = pass;
               index = i;
               nodeId = pass.Node.Id;
            }
         }

         // The trip exists but the passing time does not, so the trip is only redrawn, which puts
         // the dragged graphic back where the model says it is.
         if ( passingTime == null )
         {
            Mouse.OverrideCursor = Cursor = Cursors.Wait;
            _glElements.RefreshTrip( trip , Operations.Update );
            Mouse.OverrideCursor = Cursor = null;
            return;
         }

         // Seconds are split into hour and minute, and the minute is rounded half up. Example:
         // 3690 s gives hour 1, minute 1, and 30 s left over, so minute becomes 2; 3599 s gives
         // hour 1, minute 0, as PassingTime does.
         int hour = (time + 30)/3600;
         int min = time/60 - hour*60;
         if ( (time%60) >= 30 ) min++;

         // If the drop rounds to the same hour and minute already stored, nothing is edited and
         // the trip is not redrawn.
         if ( passingTime.Hour != hour || passingTime.Min != min )
         {
            // The shift is the new time minus the stored time, rounded to whole minutes with
            // Math.Round, whose default rounding sends halves to the even number. Example: stored
            // 3600 and dropped 3690 gives 90 s, 1.5 min, rounded to 2, so 120 s; a shift of 150 s
            // gives 2.5, rounded to 2, so also 120 s.
            int dislocation = passingTime.Time.Value - time;
            dislocation = -dislocation;
            dislocation = (int)Math.Round( Convert.ToDouble( dislocation )/60 )*60;

            PassingTimeAction passingTimeAction = new PassingTimeAction( glDocument );
            // The dialog is given a copy of the passing time, so edits made while it is open do
            // not touch the trip's own object.
            PassingTime passingTimeToEdit = passingTimeAction.Copy( passingTime );
            DragPassingTimeWindow dragPassingTimeWindow = new DragPassingTimeWindow( glDocument , time , passingTimeToEdit , trip , index ) { Owner = this };
            bool? result = dragPassingTimeWindow.ShowDialog();

            // A null or false dialog result applies nothing, but the trip is still redrawn below
            // so the dragged graphic returns to its stored time.
            if ( result != null && (bool)result )
            {
               // When the dialog asks for propagation, the chosen mode, orientation, stop index
               // and node id go to DragTripPassingTimePropagate. Otherwise only this trip is
               // shifted and validated.
               if ( dragPassingTimeWindow.IsToPropagate )
               {
                  PropagationOrientation propagationOrientation = dragPassingTimeWindow.PropagationOrientation;
                  PassingTimesPropagate passingTimesPropagate = dragPassingTimeWindow.PassingTimesPropagate;

                  DragTripPassingTimePropagate( dragPassingTimeWindow , passingTimesPropagate , propagationOrientation , trip , dislocation , index , nodeId );
               }
               else
               {
                  TripsGuiEvents.DragTripMakeChangesAndValidate( this , _glElements , trip , dislocation , true , true );
               }
            }

            Mouse.OverrideCursor = Cursor = Cursors.Wait;
            _glElements.RefreshTrip( trip , Operations.Update );
            Mouse.OverrideCursor = Cursor = null;
         }
      }

      /// <summary>
      /// Applies a dragged shift to the trip and, depending on the mode, to related trips, then
      /// validates and either confirms or cancels the pending changes of GlWorld. The wait cursor
      /// is set first and cleared at the end or on the early return.
      /// </summary>
      private void DragTripPassingTimePropagate( DragPassingTimeWindow dragPassingTimeWindow , PassingTimesPropagate propagate , PropagationOrientation propagationOrientation , Trip trip , int dislocation , int passingTimeIndex , int passingTimeNodeId )
      {
         Mouse.OverrideCursor = Cursor = Cursors.Wait;

         List<Trip> tripToPropagate = new List<Trip>();

         DynamicVisualValidation dynamicVisualValidationTrip = null;
         switch ( propagate )
         {
            case PassingTimesPropagate.DoNotPropagate:
               break;
            // This mode passes only the dragged trip and the orientation to DragTrip and does no
            // validation or confirmation in this method.
            case PassingTimesPropagate.AllShiftMaintainProportion:
               // This mode lets DragTrip carry out the propagation for the chosen orientation.
               // Nothing is collected here.
               TripsGuiEvents.DragTrip( this , _glElements , trip , dislocation , true , true , propagationOrientation );
               break;
            // This mode moves the matching stop of every related trip by the same number of
            // seconds, moves their work blocks, drags them all, and validates once against the
            // dragged trip.
            case PassingTimesPropagate.AllShiftAndPathMaintainPropotion:
               List<Trip> tripsInDutiesAndPath = GetTripsInShiftAndPath( trip , propagationOrientation );
               foreach ( Trip tripInDutiesAndPath in tripsInDutiesAndPath )
               {
                  PassingTime passingTimePropagateTo = null;
                  for ( int i = 0 ; i < tripInDutiesAndPath.OrderedPassingTimes.Count ; i++ )
                  {
                     PassingTime passing = tripInDutiesAndPath.OrderedPassingTimes[ i ];
                     // A related trip is changed only if the stop at the same position is at the
                     // same node. For example, with index 2 at node 7, a trip whose third stop is
                     // at node 9 is skipped.
                     if ( i == passingTimeIndex && passing.Node.Id == passingTimeNodeId )
                     {
                        passingTimePropagateTo = passing;
                        break;
                     }
                  }

                  if ( passingTimePropagateTo != null )
                  {
                     dragPassingTimeWindow.PropagatePassingTimes( tripInDutiesAndPath , passingTimePropagateTo , passingTimePropagateTo.Time.Value + dislocation );
                     tripToPropagate.Add( tripInDutiesAndPath );
                  }
               }
               // The dragged trip is added last, so it too has its work blocks adjusted and is
               // dragged together with the collected trips.
               tripToPropagate.Add( trip );
               foreach ( Trip tripToAdjust in tripToPropagate )
               {
                  TripsGuiEvents.AdjustTripWorkBlocks( tripToAdjust , dislocation );
               }
               // tripPath holds the same trips as tripToPropagate and is passed by reference to
               // each DragTrip call.
               var tripPath = new List<Trip>();
               foreach ( Trip tripForAux in tripToPropagate )
               {
                  tripPath.Add( tripForAux );
               }
               foreach ( Trip tripToDrag in tripToPropagate )
               {
                  TripsGuiEvents.DragTrip( this , _glElements , tripToDrag , dislocation , false , true , propagationOrientation , false , ref tripPath );
               }

               // Only the dragged trip's validation decides the outcome. On failure every pending
               // change, including those of the other trips, is cancelled and the cursor is
               // cleared after the switch.
               if ( !TripsGuiEvents.ValidateDragTripChanges( this , _glElements , trip , true , true ) )
               { 
                  _glElements.GlWorld.CancelChanges();
                  break;
               }
               // Changes are confirmed before the trips are redrawn, so each redraw shows the
               // confirmed state.
               _glElements.GlWorld.ConfirmChanges();
               foreach ( Trip tripToAdjust in tripToPropagate )
               {
                  if ( dynamicVisualValidationTrip == null )
                  {
                     dynamicVisualValidationTrip = new DynamicVisualValidation( Application.Current.Resources , _glElements.GlWorld.GlDocument );
                  }
                  _glElements.RefreshTrip( tripToAdjust , Operations.Update );
               }
               break;
            // This mode does not add the dragged trip to the list. Each collected trip is
            // validated on its own with both flags false, and the dragged trip is validated last
            // with both flags true.
            case PassingTimesPropagate.AllShiftAndPathIgnorePropotion:
               List<Trip> tripsBlock = GetTripsInShiftAndPath( trip , propagationOrientation );
               foreach ( Trip tripInBlock in tripsBlock )
               {
                  PassingTime passingTimePropagateTo = null;
                  for ( int i = 0 ; i < tripInBlock.OrderedPassingTimes.Count ; i++ )
                  {
                     PassingTime passing = tripInBlock.OrderedPassingTimes[ i ];
                     if ( i == passingTimeIndex && passing.Node.Id == passingTimeNodeId )
                     {
                        passingTimePropagateTo = passing;
                        break;
                     }
                  }

                  if ( passingTimePropagateTo != null )
                  {
                     dragPassingTimeWindow.PropagatePassingTimes( tripInBlock , passingTimePropagateTo , passingTimePropagateTo.Time.Value + dislocation );
                     tripToPropagate.Add( tripInBlock );
                  }
               }

               foreach ( Trip tripToAdjust in tripToPropagate )
               {
                  TripsGuiEvents.AdjustTripWorkBlocks( tripToAdjust , dislocation );
               }

               bool executeTripsPropagation = true;
               foreach ( Trip tripInBlock in tripToPropagate )
               {
                  // The &= keeps the result false after a first failure. Because the else branch
                  // returns at once, the loop in fact stops at the first trip that fails.
                  executeTripsPropagation &= TripsGuiEvents.ValidateDragTripChanges( this , _glElements , tripInBlock , false , false );
                  if ( executeTripsPropagation ) // if ret is true, then it is no error.
                  {
                     if ( dynamicVisualValidationTrip == null )
                     {
                        dynamicVisualValidationTrip = new DynamicVisualValidation( Application.Current.Resources , _glElements.GlWorld.GlDocument );
                     }
                     _glElements.RefreshTrip( tripInBlock , Operations.Update );
                  }
                  else
                  {
                     // The first failing trip cancels all pending changes and leaves the method.
                     // The cursor is cleared here because the return skips the line after the
                     // switch.
                     _glElements.GlWorld.CancelChanges();
                     Mouse.OverrideCursor = Cursor = null;
                     return;
                  }
               }

               // Even after every related trip passes, a failing check on the dragged trip still
               // cancels everything.
               if ( !TripsGuiEvents.ValidateDragTripChanges( this , _glElements , trip , true , true ) )
               {
                  _glElements.GlWorld.CancelChanges();
                  break;
               }
               _glElements.GlWorld.ConfirmChanges();
               break;
            default:
               throw new ArgumentOutOfRangeException( "propagate" );
         }

         Mouse.OverrideCursor = Cursor = null;
      }

      /// <summary>
      /// Collects the other trips on the same path that share a work block with the given trip,
      /// filtered by orientation. A trip found in several of those work blocks is added once per
      /// block, because the list is not de-duplicated.
      /// </summary>
      private List<Trip> GetTripsInShiftAndPath( Trip trip , PropagationOrientation propagationOrientation )
      {
         List<WorkBlock> workBlockList = GetTripWorkBlocksInDuties( trip );

         List<Trip> tripInWorkBlockList = new List<Trip>();
         foreach ( WorkBlock workBlock in workBlockList )
         {
            foreach ( Trip tripInWorkBlock in workBlock.Trips )
            {
               // The trip itself is skipped by id. Trips on a different path are never collected,
               // even when they are in the same work block.
               if ( tripInWorkBlock.Id != trip.Id &&
                    tripInWorkBlock.Path == trip.Path )
               {
                  switch ( propagationOrientation )
                  {
                     // DoNotPropagate adds no trip here. AllTrips adds every matching trip.
                     // PreviousTrips keeps only trips that start before this one. LaterTrips keeps
                     // only trips that start after it.
                     case PropagationOrientation.DoNotPropagate:
                        break;
                     case PropagationOrientation.AllTrips:
                        tripInWorkBlockList.Add( tripInWorkBlock );
                        break;
                     case PropagationOrientation.PreviousTrips:
                        // Start times equal to the trip's own start are in neither direction. For
                        // example, if the trip starts at 28800, another trip starting at 28800 is
                        // kept only by AllTrips.
                        if ( tripInWorkBlock.StartTimeInt < trip.StartTimeInt )
                        {
                           tripInWorkBlockList.Add( tripInWorkBlock );
                        }
                        break;
                     case PropagationOrientation.LaterTrips:
                        if ( tripInWorkBlock.StartTimeInt > trip.StartTimeInt )
                        {
                           tripInWorkBlockList.Add( tripInWorkBlock );
                        }
                        break;
                     default:
                        throw new ArgumentOutOfRangeException( "propagationOrientation" );
                  }
               }
            }
         }
         return tripInWorkBlockList;
      }

      /// <summary>
      /// Creates an information point on the node at the given time. A failed creation is reported
      /// and ends the call; if no node has this id, the loop ends and an exception is thrown.
      /// </summary>
      private void InformationPointCreate( int nodeId , int time )
      {
         foreach ( Node node in _glElements.GlWorld.GlDocument.Network.Nodes )
         {
            if ( node.Id == nodeId )
            {
               try
               {
                  // The point is made on the node with the clicked time and an empty description,
                  // which the dialog then lets the user edit.
                  InformationPoint informationPoint = node.CreateInformationPoint( time , String.Empty );
                  EditInformationPointWindow editInformationPointWindow = new EditInformationPointWindow( _glElements , informationPoint , node , true ) { Title = MyResources[ "nodes_createInformationPointWindowTitle" ].ToString() , Owner = this , IsNew = true , IsFirstLevelWindow = true };
                  bool? result = editInformationPointWindow.ShowDialog();

                  if ( result != null && (bool)result )
                  {
                     Mouse.OverrideCursor = Cursor = Cursors.Wait;
                     _glElements.RefreshInformationPointCreate( node.Id , informationPoint );
                     Mouse.OverrideCursor = Cursor = null;
                  }

                  // In single-insertion mode the insert button is unchecked whether the dialog was
                  // accepted or cancelled, so the next click on the graphic does not create
                  // another point.
                  if ( Settings.Default.IsSingleInsertion )
                  {
                     btnInsertNewInformationPoint.IsChecked = false;
                  }

                  DisableOtherButtonsInsertingInformationPoint();

                  // The method returns after the first node with the id, which keeps the exception
                  // after the loop for the case where no node matched.
                  return;
               }
               catch ( Exception e )
               {
                  // Errors from creating the point or from the dialog are reported to the user and
                  // end the call, without the button handling above.
                  GistErrors.GenericError( this , e );
                  return;
               }
            }
         }
         throw new Exception( MyResources[ "node_InformationPoints_NodeNotFound" ] as String );
      }

      private void InformationPointDoubleClick( int nodeId , int informationPointId )
      {
         // A double click edits without a new time, which is given as null, while a drag passes
         // the dropped time to the same edit routine.
         EditInformationPoint( nodeId , informationPointId , null );
      }

      private void InformationPointDragCompleted( int nodeId , int informationPointId , int time )
      {
         EditInformationPoint( nodeId , informationPointId , time );
      }

      private void InformationPointDeleteClick( int nodeId , int informationPointId )
      {
         Node nodeSelected = null;
         // No break is used, so with repeated ids the last node wins. The same holds for the
         // information point loop below.
         foreach ( Node node in _glElements.GlWorld.GlDocument.Network.Nodes )
         {
            if ( node.Id == nodeId ) nodeSelected = node;
         }

         if ( nodeSelected != null )
         {
            InformationPoint informationPointSelected = null;
            foreach ( InformationPoint informationPoint in nodeSelected.InformationPoints )
            {
               if ( informationPoint.Id == informationPointId ) informationPointSelected = informationPoint;
            }

            if ( informationPointSelected != null )
            {
               InformationPointAction informationPointAction = new InformationPointAction( _glElements.GlWorld.GlDocument );

               // Descriptions longer than 10 characters are cut to their first 10 followed by
               // "(...)" for the confirmation text. For example "Platform change" becomes
               // "Platform c(...)", while a description of exactly 10 characters is shown whole.
               string description = informationPointSelected.Description.Length > 10 ? informationPointSelected.Description.Substring( 0 , 10 ) + "(...)" : informationPointSelected.Description;

               if ( Messages.ShowYesNo( GetWindow( this ) , Title , String.Format( MyResources[ "node_QuestionDeleteNodeInformationPointFromGraphic" ].ToString() , description ) ) )
               {
                  Mouse.OverrideCursor = Cursor = Cursors.Wait;
                  // The point is removed from the model first, then the graphic is updated using
                  // the node and point ids.
                  informationPointAction.Delete( informationPointSelected , nodeSelected );

                  _glElements.RefreshInformationPointDelete( nodeSelected.Id , informationPointSelected.Id );
                  Mouse.OverrideCursor = Cursor = null;
               }
            }
         }
      }

      private void NodeNameDoubleClick( int nodeId )
      {
         try
         {
            foreach ( Node node in _glElements.GlWorld.GlDocument.Network.Nodes )
            {
               // The loop has no break and goes on through the remaining nodes after the dialog
               // closes.
               if ( node.Id == nodeId )
               {
                  EditNodeWindow editNodeWindow = new EditNodeWindow( _glElements , node ) { Title = MyResources[ "node_editNodeWindowTitle" ] + " - " + node.Name , Owner = this , IsNew = false , IsFirstLevelWindow = true };
                  bool? result = editNodeWindow.ShowDialog();

                  if ( result != null && (bool)result )
                  {
                     Mouse.OverrideCursor = Cursor = Cursors.Wait;

                     // Work blocks listed by the dialog are redrawn once each, as Distinct drops
                     // repeated entries.
                     if ( editNodeWindow.WorkBlocksToUpdate != null && editNodeWindow.WorkBlocksToUpdate.Count > 0 )
                     {
                        foreach ( WorkBlock wb in editNodeWindow.WorkBlocksToUpdate.Distinct() )
                        {
                           _glElements.RefreshWorkBlock( wb );
                        }
                     }
                     // After the status bar is cleared, only this node is refreshed, in both the
                     // trips control and the duties controls.
                     _glElements.ClearGridDetailStatus( gridDetailsStatusBar );
                     List<Node> nodes = new List<Node> { node };
                     _glElements.RefreshNodesInTripsControl( nodes );
                     _glElements.RefreshDutiesNodes( nodes , this );

                     Mouse.OverrideCursor = Cursor = null;
                  }
               }
            }
         }
         catch ( Exception e )
         {
            GistErrors.GenericError( this , e );
         }
      }

      private void NodeNameHideClick( int nodeId )
      {
         OrderedDictionary oldTripsNodesHeights = scheduleContainer.TripsNodesHeights;
         // A node with no height entry is already hidden, and nothing happens. Otherwise its entry
         // is removed from the dictionary returned by scheduleContainer and the trips control is
         // rebuilt.
         if ( oldTripsNodesHeights.Contains( nodeId ) )
         {
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            oldTripsNodesHeights.Remove( nodeId );

            _glElements.RefreshTripsControl( true , gridDetailsStatusBar );

            Mouse.OverrideCursor = Cursor = null;
         }
      }

      private void NodeNameShowHiddenClick( int callingNodeId )
      {
         // The dialog receives the calling node, all network nodes, the current height entries and
         // the default row height. The trips control is rebuilt only when it returns true.
         bool? result = new ShowHiddenNodesWindow( callingNodeId , _glElements.GlWorld.GlDocument.Network.Nodes , scheduleContainer.TripsNodesHeights , scheduleContainer.TripsScheduleControl.RowDefaultHeight ) { Owner = this }.ShowDialog();
         if ( result != null && (bool)result )
         {
            Mouse.OverrideCursor = Cursor = Cursors.Wait;
            _glElements.RefreshTripsControl( true , gridDetailsStatusBar );
            Mouse.OverrideCursor = Cursor = null;
         }
      }

      private void NodeNameDeleteClick( int callingNodeId )
      {
         Node nodeTodelete = null;
         foreach ( Node node in _glElements.GlWorld.GlDocument.Network.Nodes )
         {
            if ( node.Id == callingNodeId )
            {
               nodeTodelete = node;
            }
         }
         if ( nodeTodelete != null )
         {
            NodeAction nodeAction = new NodeAction( _glElements.GlWorld.GlDocument );

            // A node that NodeAction reports as in use is never deleted. An error naming it is
            // shown and the method returns before asking for confirmation.
            if ( nodeAction.IsUsed( callingNodeId ) )
            {
               Messages.ShowError( GetWindow( this ) , MyResources[ "node_deleteNodeWindowTitle" ].ToString() , String.Format( MyResources[ "node_CannotDeleteNode" ].ToString() , nodeTodelete.Name ) );
               return;
            }

            if ( Messages.ShowYesNo( GetWindow( this ) , MyResources[ "node_deleteNodeWindowTitle" ].ToString() , String.Format( MyResources[ "node_QuestionDeleteNodeFromGraphic" ].ToString() , nodeTodelete.Name ) ) )
            {
               Mouse.OverrideCursor = Cursor = Cursors.Wait;
               // The node's height entry is removed and the dictionary is assigned back to
               // scheduleContainer before the node is deleted from the network and the trips
               // control is rebuilt.
               TripsNodesHeights.Remove( nodeTodelete.Id );
               scheduleContainer.TripsNodesHeights = TripsNodesHeights;
               nodeAction.Delete( new Collection<Node> () { nodeTodelete } );
               _glElements.RefreshTripsControl( true , gridDetailsStatusBar );
               Mouse.OverrideCursor = Cursor = null;
            }
         }
      }

      private void NodeNameLevelAdd()
      {
         try
         {
            GlDocument glDocument = _glElements.GlWorld.GlDocument;
            EditNodeWindow editNodeWindow = new EditNodeWindow( _glElements ) { Title = MyResources[ "node_createNodeWindowTitle" ].ToString() , Owner = this , IsNew = true , IsFirstLevelWindow = true };
            bool? result = editNodeWindow.ShowDialog();

            if ( result != null && (bool)result )
            {
               Mouse.OverrideCursor = Cursor = Cursors.Wait;
               // The new node is read as the last element of the network's node list. This
               // requires that list to be a List<Node>, and a failed cast is caught and reported
               // like other errors.
               List<Node> nodes = (List<Node>)glDocument.Network.Nodes;
               glDocument.Network.GetLastNode();
               Node newNode = nodes[ nodes.Count - 1 ];
               _glElements.AddNode( newNode );
               Mouse.OverrideCursor = Cursor = null;
            }
         }
         catch ( Exception e )
         {
            GistErrors.GenericError( this , e );
         }
      }

      /// <summary>
      /// Sends the added work blocks to the vehicle-duty or driver-duty handler by control type.
      /// The trips control ignores the request, and any other value throws.
      /// </summary>
      private void DutyAddWorkBlockDelegate( int dutyid , List <int> workBlocksIds , ScheduleControlTypes schedulecontroltypes )
      {
         switch ( schedulecontroltypes )
         {
            case ScheduleControlTypes.VehicleDuties:
               VehicleDutyAddWorkBlockDelegate( dutyid , workBlocksIds );
               break;
            case ScheduleControlTypes.DriverDuties:
               DriverDutyAddWorkBlockDelegate( dutyid , workBlocksIds );
               break;
            case ScheduleControlTypes.Trips:
               break;
            default:
               throw new ArgumentOutOfRangeException( "schedulecontroltypes" );
         }
      }

      /// <summary>
      /// Routes the same way as the add case, with the id being the duty the blocks were dropped
      /// on.
      /// </summary>
      private void DutyMoveWorkBlockDelegate( int dropDutyid , List<int> workBlocksIds , ScheduleControlTypes schedulecontroltypes )
      {
         switch ( schedulecontroltypes )
         {
            case ScheduleControlTypes.VehicleDuties:
               VehicleDutyMoveWorkBlockDelegate( dropDutyid , workBlocksIds );
               break;
            case ScheduleControlTypes.DriverDuties:
               DriverDutyMoveWorkBlockDelegate( dropDutyid , workBlocksIds );
               break;
            case ScheduleControlTypes.Trips:
               break;
            default:
               throw new ArgumentOutOfRangeException( "schedulecontroltypes" );
         }
      }

      private void DutyLevelControlBreakDutyWorkblocksDelegate( int dutyId )
      {
         try
         {
            BreakWorkBlocksWindow breakWorkBlocksWindow = new BreakWorkBlocksWindow( _glElements , dutyId ) { Owner = GetWindow( this ) };
            bool? breakWorkBlocksWindowResult = breakWorkBlocksWindow.ShowDialog();
            if ( breakWorkBlocksWindowResult != null && (bool)breakWorkBlocksWindowResult )
            {
               Mouse.OverrideCursor = Cursor = Cursors.Wait;
               // Changes are confirmed, duties redrawn and success shown only if the dialog left
               // pending changes. An accepted dialog with no changes just clears the cursor.
               if ( _glElements.GlWorld.ChangedElements.Count() != 0 )
               {
                  _glElements.GlWorld.ConfirmChanges();
                  _glElements.RefreshDuties( true );
                  ShowSuccessBreakWorkBlocks();
               }

               Mouse.OverrideCursor = Cursor = null;
            }
         }
         catch ( Exception e )
         {
            GistErrors.GenericError( this , e );
         }
      }

      private void DutyLevelControlJoinDutyWorkblocksDelegate( int dutyId )
      {
         try
         {
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            // An id of -1 is skipped. Only the driver-duty and vehicle-duty controls join work
            // blocks, both through the same call, and the success message appears only when it
            // returns true.
            if ( dutyId != -1 )
            {
               switch ( _glElements.ScheduleContainer.LastSelectedScheduleControl )
               {
                  case ScheduleControlTypes.DriverDuties:
                     if ( MainWindowClass.DutiesJoinWorkBlocks( this , scheduleContainer , MyResources , _glElements , dutyId , true ) )
                     {
                        ShowSuccessJoinWorkBlocks();
                     }
                     break;

                  case ScheduleControlTypes.VehicleDuties:
                     if ( MainWindowClass.DutiesJoinWorkBlocks( this , scheduleContainer , MyResources , _glElements , dutyId , true ) )
                     {
                        ShowSuccessJoinWorkBlocks();
                     }
                     break;
               }
            }

            Mouse.OverrideCursor = Cursor = null;
         }
         catch ( Exception e )
         {
            GistErrors.GenericError( this , e );
         }
      }
   }
}
