/*
 * Builds the visual content of a trips schedule: a label with a context menu for each node row of
 * the levels grid, marks for node information points, and, for each visible trip, a polyline or
 * round-trip path with thumbs and hour labels at its passing times, plus dashed connectors between
 * consecutive trips of one vehicle duty. InsertAllElements does the full build: node labels first,
 * then level visuals, then canvas elements, where the trips are drawn and the temporary drag
 * shapes are created last. Node labels and grid rows are paired by index: the n-th node goes in
 * row n and its label's Tag holds the node id, which GetItemName and GetItemId read back. The trip
 * and information-point pieces are registered through AddElement under group names built from node
 * or trip ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Dradetro.GraphicElements.Controls.Trips.Model;
using System.Windows.Data;
using Dradetro.GraphicElements.Controls.Converters;

namespace Dradetro.GraphicElements.Controls.Trips
{
	/// <summary>
	/// Interaction logic for TripsScheduleControlVisualLayer.xaml
	/// </summary>
	public partial class TripsScheduleControlVisualLayer : System.Windows.Controls.UserControl
	{
		#region Add/Insert Level
		
		public void AddLevel(Node node)
		{
            // The new node starts at the schedule's default row height, keyed by its id; adding
            // the same id twice would make Add throw.
            TripsNodesHeights.Add(node.Id, scheduleControl.RowDefaultHeight.Value);

			scheduleControl.AddLevel(true);

			#region Nodes

			// The node just added is the last entry, so its label goes in the last row; DrawNode
			// reads RowDefinitions at this index, so that row must already exist once
			// scheduleControl.AddLevel has run.
			var index = TripsNodesHeights.Count - 1;

			DrawNode(node, ref index);

			#endregion // Nodes
		}

		#endregion // Add/Insert Level

		#region Draw Methods

		private void InsertAllElements(OrderedDictionary levelsHeights)
		{
			#region Nodes

			DrawItems(TripsList.Nodes);

			#endregion // Nodes

			SetLevelsVisuals(levelsHeights);

			InsertAllCanvasElements();
		}

		private void InsertAllCanvasElements()
		{
			#region NodeTimeInfos

			DrawNodesTimeInfos(TripsList.Nodes);

			#endregion // NodeTimeInfos

			#region Trips

			DrawElements(TripsList.Trips);
                                           
			// Temporary drag shapes are created only after the trips are drawn, so they are added
			// to the canvas after the trip visuals.
			_polylineTempDragEllipse = new Polyline { Stroke = DragElementsLineColor, StrokeDashArray = DragStrokeDashArray };
			scheduleControl.CanvasArea.AddVisual(_polylineTempDragEllipse);

			_polylineTempNewNormalLine = new Polyline { Stroke = DragElementsLineColor};
			_polylineTempNewEmptyLine = new Polyline { Stroke = DragElementsLineColor, StrokeDashArray = DragStrokeDashArray };
			LblCurrentPositionInfo = new Label { IsHitTestVisible = false };

			// The upper-right label lives in the hours panel, not the canvas, and stays hidden and
			// ignores hit testing until something shows it.
			LblUpperRight = new Label
			{
				IsHitTestVisible = false,
				Background = new SolidColorBrush(Colors.White),
				Height = 15,
				Visibility = Visibility.Hidden
			};


			scheduleControl.CanvasArea.AddVisual(_polylineTempNewNormalLine);
			scheduleControl.CanvasArea.AddVisual(_polylineTempNewEmptyLine);
			scheduleControl.CanvasArea.AddVisual(LblCurrentPositionInfo);
			scheduleControl.GridHoursPanel.Children.Add(LblUpperRight);

			_pathTempDragEllipse = new Path { Stroke = DragElementsLineColor, StrokeDashArray = DragStrokeDashArray };
			// The drag path starts as a single figure with all four coordinates at zero, to be
			// reshaped later.
			var pathFigure = Shapes.GetPathFigure(0, 0, 0, 0);
			var pathGeometry = new PathGeometry();
			pathGeometry.Figures.Add(pathFigure);
			_pathTempDragEllipse.Data = pathGeometry;
			scheduleControl.CanvasArea.AddVisual(_pathTempDragEllipse);
			

			#endregion // Trips
		}

		private void DrawItems(IList<Node> nodes)
		{
			DrawItems(nodes, false);	
		}

		private void DrawItems(IList<Node> nodes, bool isOnlyNames)
		{
            DrawItems(nodes, isOnlyNames, false);
		}

        /// <summary>
        /// The position in the list is the grid row: nodes that are not redrawn still advance
        /// index, so with nodes A (unchanged) and B (changed) A is skipped with index going 0 to 1
        /// and B is drawn in row 1. When isOnlyNames is false the label list is emptied first and
        /// DrawNode creates new labels; when true the label whose Tag equals the node id is reused
        /// and only its name and menu are refreshed.
        /// </summary>
        private void DrawItems(IList<Node> nodes, bool isOnlyNames, bool isToForceUpdateAll)
        {
            System.Windows.Controls.Grid gridLevelsPanel = scheduleControl.gridLevelsPanel;
            
            if (!isOnlyNames)
            {
                _nodesLabels.Clear();
            }

            int index = 0;
            foreach (Node node in nodes)
            {
                if (!node.IsChanged && !isToForceUpdateAll)
                {
                    index++;
                    continue;
                }

                int nodeId = node.Id;
                System.Windows.Controls.Label existingLabel = null;
                if (isOnlyNames)
                {
                    // The cast to int requires each stored label's Tag to be an int, which
                    // DrawNode sets to the node id.
                    existingLabel = _nodesLabels.Find((lbl) => { return (int)lbl.GetValue(FrameworkElement.TagProperty) == nodeId; });
                }

                DrawNode(node, nodeId, existingLabel, gridLevelsPanel, ref index);
                // DrawNode advances index itself only when it creates a label, so a reused label
                // is counted here instead.
                if (existingLabel != null)
                {
                    index++;
                }
            }
        }

	    internal void DrawNode(Node node, ref int index)
	    {
            Grid gridLevelsPanel = scheduleControl.gridLevelsPanel;
	        DrawNode(node, node.Id, null, gridLevelsPanel, ref index);
	    }

        /// <summary>
        /// Either creates a new label for the node in row index, then advancing index, or refreshes
        /// an existing label without touching index. The context menu is rebuilt in both cases.
        /// </summary>
        internal void DrawNode(Node node, int nodeId, Label existingLabel, Grid gridLevelsPanel, ref int index)
        {
            // Clearing the flag means DrawItems skips this node until something marks it changed
            // again.
            node.IsChanged = false;

            var lblNodeName = (Label)null;

            if (existingLabel != null)
            {
                lblNodeName = existingLabel;
                // Only the text is refreshed here; the tooltip, bindings, handlers and row set
                // when the label was created stay as they were.
                lblNodeName.Content = node.Name;
            }
            else
            {
                lblNodeName = new Label
                {
                    Content = node.Name,
                    Foreground = (SolidColorBrush)Resources["TripsLabelForegroundBrush"],
                    VerticalAlignment = VerticalAlignment.Stretch,
                    AllowDrop = true,
                    Margin = new Thickness((double)Resources["LevelsLeftMargin"], 0, 2, 0),
                    ToolTip = string.Format("{0} ({1})", node.Name, node.ShortName)
                };

                // Both bindings read the Height of this node's row definition, so the padding and
                // font size follow the row whenever it is resized.
                var binding = new Binding("Height")
                {
                    Source = gridLevelsPanel.RowDefinitions[index],
                    Converter = new HalfHeightConverter()
                };

                var bindingFontSize = new Binding("Height")
                {
                    Source = gridLevelsPanel.RowDefinitions[index],
                    Converter = new NodeFontSizeConverter()
                };

                lblNodeName.SetBinding(Label.FontSizeProperty, bindingFontSize);
                lblNodeName.SetBinding(Label.PaddingProperty, binding);

                lblNodeName.ContextMenuOpening += NodeName_ContextMenuOpening;
                lblNodeName.ContextMenuClosing += NodeName_ContextMenuClosing;
                lblNodeName.PreviewMouseLeftButtonDown += NodeNamePreviewMouseLeftButtonDown;
                lblNodeName.PreviewMouseLeftButtonUp += NodeNamePreviewMouseLeftButtonUp;
                lblNodeName.PreviewMouseMove += NodeNameMouseMove;
                lblNodeName.Drop += NodeNameDrop;
                lblNodeName.DragEnter += NodeNameDragEnter;

                // The node id in the Tag is what DrawItems, GetItemId and the label handlers use
                // to find the node again.
                lblNodeName.SetValue(FrameworkElement.TagProperty, nodeId);

                lblNodeName.MouseDoubleClick += NodeNameDoubleClick;

                lblNodeName.SetValue(Grid.RowProperty, index++);
            }

            var nodeNameMenuItemCommand = new RoutedCommand();
            var nodeNameContextMenu = new ContextMenu { Style = (Style)Resources["ContextMenuStyle"] };

            #region add Menu Item

            // Verifica se existe alguma viagem dentro do tabuada na qual o nó é um dos horários de passagens.
            bool found = false;
            // A node counts as found only when it is a trip's first active passing time, or the
            // node of the last passing time listed after that first active one, whether or not it
            // is active. With passing times X (inactive), A (active), B, C, nodes A and C are
            // found and B is not.
            foreach (Trip trip in TripsList.Trips)
            {
                var firstActiveFound = false;
                var nodeToExcept = -1;
                foreach (PassingTime passingtime in trip.PassingTimes)
                {
                    if (firstActiveFound)
                    {
                        // Overwritten on every later passing time, so after the inner loop it
                        // holds the node of the trip's last passing time.
                        nodeToExcept = passingtime.NodeId;
                        continue;
                    }
                        
                    if (passingtime.IsActive)
                    {
                        firstActiveFound = true;
                        if (passingtime.NodeId == node.Id)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (found)
                {
                    break;
                }

                if (nodeToExcept > -1 && nodeToExcept == node.Id)
                {
                    found = true;
                    break;
                }
            }
            
            MenuItem menuItemNodeEdit = null;
            MenuItem menuItemNodeDelete = null;
            MenuItem menuItemViewNodeDelete = null;

            // In view-only mode the label gets a single view item wired to the edit handler;
            // otherwise it gets edit and delete items. All items share the one RoutedCommand
            // created above.
            if (!IsViewNodeOnly)
            {
                menuItemNodeEdit = scheduleControl.GetMenuItem("ContextMenu_LabelNodeName_EditNode", "ImgSrcEdit16", "MenuItemStyleTop", node.Id, nodeNameMenuItemCommand, NodeNameEditCmdExecuted);
                menuItemNodeDelete = scheduleControl.GetMenuItem("ContextMenu_LabelNodeName_DeleteNode", "Image_DeleteItem", "MenuItemStyleBottom", node.Id, nodeNameMenuItemCommand, NodeNameDeleteCmdExecuted);
            }
            else
            {
                menuItemViewNodeDelete = scheduleControl.GetMenuItem("ContextMenu_LabelNodeName_ViewNode", "ImgSrcEdit16", "MenuItemStyleDoubleBorder", node.Id, nodeNameMenuItemCommand, NodeNameEditCmdExecuted);
            }
            
            // Deletion is offered but disabled for relief points and for nodes that start or end a
            // trip.
            if (node.IsReliefPoint && menuItemNodeDelete != null)
            {
                menuItemNodeDelete.IsEnabled = false;
            }

            if (found && menuItemNodeDelete != null)
            {
                menuItemNodeDelete.IsEnabled = false;
            }

            #region ConstructorPart

            // A new label receives the menu created above; a reused label keeps the menu it was
            // given at creation, so its items are cleared before the new ones are added, and the
            // menu created above goes unused.
            if (existingLabel == null)
            {
                lblNodeName.ContextMenu = nodeNameContextMenu;
                gridLevelsPanel.Children.Add(lblNodeName);
                _nodesLabels.Add(lblNodeName);
            }
            else
            {
                lblNodeName.ContextMenu.Items.Clear();
            }

            if (menuItemViewNodeDelete != null)
            {
                lblNodeName.ContextMenu.Items.Add(menuItemViewNodeDelete);
            }

            if (menuItemNodeEdit != null)
            {
                lblNodeName.ContextMenu.Items.Add(menuItemNodeEdit);
            }

            if (menuItemNodeDelete != null)
            {
                lblNodeName.ContextMenu.Items.Add(menuItemNodeDelete);
            }

            #endregion // ConstructorPart

            #endregion //Menu Item
        }

		private void DrawNodesTimeInfos(IEnumerable<Node> nodes)
		{
			foreach (Node node in nodes)
			{
				DrawNodeTimeInfo(node);
			}
		}

		/// <summary>
		/// The counter starts at zero for each node and numbers that node's information-point marks
		/// in the order they are listed.
		/// </summary>
		private void DrawNodeTimeInfo(Node node)
		{
			string groupName = string.Format("Node{0}", node.Id);
			var nodeTimeInfoCounter = 0;
			foreach (NodeTimeInfo nodeTimeInfo in node.InformationPoints)
			{
				InsertNodeTimeInfo(node.Id, nodeTimeInfo, ref nodeTimeInfoCounter, groupName);
			}
		}

		private void InsertNodeTimeInfo(int nodeId, NodeTimeInfo nodeTimeInfo, ref int nodeTimeInfoCounter, string groupName)
		{
			double ninfox, ninfoy;
			// The mark is placed where the information point's hour and minute meet the node's
			// row.
			Getxy(nodeTimeInfo.Hour, nodeTimeInfo.Min, nodeId, out ninfox, out ninfoy);
			double cX = ninfox;
			double cY = ninfoy;
			string nodeTimeInfoText = nodeTimeInfo.Informations;
			int targetIndex = nodeId;

			Thumb thumb = GetMark(cX, cY, nodeTimeInfoText, targetIndex, nodeTimeInfoCounter++);
			// The Tag carries the domain id of the information point, not the node id.
			thumb.SetValue(FrameworkElement.TagProperty, nodeTimeInfo.DomainId);
			thumb.MouseDoubleClick += InformationPointDoubleClick;
			thumb.MouseRightButtonDown += InformationPointMouseRightButtonDown;

			AddElement(thumb, nodeTimeInfo, groupName, ForceVisibility);
		}

		/// <summary>
		/// Builds the same Node{id} group name as DrawNodeTimeInfo, so points added later join
		/// their node's existing group; the caller keeps the counter running between calls.
		/// </summary>
		private void InsertNodeTimeInfo(int nodeId, NodeTimeInfo nodeTimeInfo, ref int nodeTimeInfoCounter)
		{
			InsertNodeTimeInfo(nodeId, nodeTimeInfo, ref nodeTimeInfoCounter, string.Format("Node{0}", nodeId));
		}

		/// <summary>
		/// Returns the text of the first label placed in the given grid row, or the literal ERROR
		/// when no label sits there.
		/// </summary>
		private string GetItemName(int index)
		{
			UIElementCollection collection = scheduleControl.gridLevelsPanel.Children;

			foreach (var child in collection)
			{
				if (!(child is Label))
				{
					continue;
				}

				var lbl = (Label)child;
				if ((int)lbl.GetValue(Grid.RowProperty) != index)
				{
					continue;
				}

				return lbl.Content.ToString();
			}

			return "ERROR";
		}

		/// <summary>
		/// Returns the node id from the Tag of the first label in the given row, or -1 when there
		/// is no such label or the Tag does not parse as an integer.
		/// </summary>
		private int GetItemId(int index)
		{
			UIElementCollection collection = scheduleControl.gridLevelsPanel.Children;

			foreach (var child in collection)
			{
				if (!(child is Label))
				{
					continue;
				}

				var lbl = (Label)child;
				if ((int)lbl.GetValue(Grid.RowProperty) != index)
				{
					continue;
				}

				int i;
				return int.TryParse(lbl.GetValue(FrameworkElement.TagProperty).ToString(), out i) ? i : -1;
			}

			return -1;
		}

		private void DrawElements(IEnumerable<Trip> trips)
		{
			// Levels and hours are cleared before redrawing, so DrawElements rebuilds them from
			// the trips drawn here.
			Levels.Clear();
			scheduleControl.Hours.Clear();
			// Only visible trips are connected and drawn; the Where query is evaluated again each
			// time it is enumerated.
			var tripsToShow = trips.Where(t => t.IsVisible);
			ConnectVehicleDutiesTrips(tripsToShow);
			foreach (Trip trip in tripsToShow)
			{
				DrawTripElement(trip);
			}
		}

		public void ConnectVehicleDutiesTrips()
		{
			ConnectVehicleDutiesTrips(TripsList.Trips.Where(t => t.IsVisible));
		}

		/// <summary>
		/// Existing connectors are always removed, but new ones are built only when lines are
		/// coloured by vehicle duty. Trips are grouped by each of their vehicle duty ids, so a trip
		/// with two ids can be linked in two groups.
		/// </summary>
		private void ConnectVehicleDutiesTrips(IEnumerable<Trip> trips)
		{
			RemoveTripsConnectors();
			if (TripsLineColors == TripsColors.VehicleDuty)
			{
				var dic = new Dictionary<int, List<Trip>>();
				foreach (Trip trip in trips)
				{
					if (trip.VehicleDutyColor == null || trip.VehicleDutyIds.Count <= 0 || !trip.IsVisible) continue;
					foreach (int ids in trip.VehicleDutyIds)
					{
						if (dic.ContainsKey(ids))
						{
							dic[ids].Add(trip);
						}
						else
						{
							dic.Add(ids, new List<Trip> { trip });
						}
					}
				}
				foreach (var elem in dic)
				{
					List<Trip> elems = elem.Value;
					// A duty with a single trip has nothing to connect.
					if (elems.Count <= 1) continue;

					// After sorting by start time each trip is compared only with the one just
					// before it in the same duty.
					elems.Sort((t1, t2) => t1.StartTime.CompareTo(t2.StartTime));
					for (int j = 1; j < elems.Count; j++)
					{
						Trip trip = elems[j];
						Trip previousTrip = elems[j - 1];
						// A pair is linked only when the later trip starts strictly after the
						// earlier one ends and begins at the node where the earlier one's last
						// active passing time is. For example, one ends 08:00 at node 5 and the
						// next starts 08:10 at node 5.
						if ((trip.StartTime <= previousTrip.EndTime) || (trip.GetFirstActivePassingTime().NodeId != previousTrip.GetLastActivePassingTime().NodeId)) continue;
						bool metTheRequirementOfConnectionTrip = false;
						// Two non-empty trips always connect; a non-empty and an empty trip
						// connect only when the empty trip's line ids include the non-empty trip's
						// first line id; two empty trips never connect.
						if (!trip.IsEmpty && !previousTrip.IsEmpty)
						{
							metTheRequirementOfConnectionTrip = true;
						}
						else if (!trip.IsEmpty && previousTrip.IsEmpty)
						{
							int line = trip.LineIds[0];
							foreach (int line2 in previousTrip.LineIds)
							{
								if (!(line2 == line)) continue;
								metTheRequirementOfConnectionTrip = true;
								break;
							}
						}
						else if (!previousTrip.IsEmpty && trip.IsEmpty)
						{
							int line = previousTrip.LineIds[0];
							foreach (int line2 in trip.LineIds)
							{
								if (line2 != line) continue;
								metTheRequirementOfConnectionTrip = true;
								break;
							}
						}

						if(metTheRequirementOfConnectionTrip)
							ConnectTrips(previousTrip, trip);
					}
				}
			}
		}

		private void RemoveTripsConnectors()
		{
			// Every designer element of type TripConnector is taken out of all four places it is
			// kept: both element lists, its group, and the canvas.
			var itemsToRemove = scheduleControl.DesignerElements.FindAll(o => o.DesignerElementType == DesignerElementType.TripConnector);
			foreach (DesignerElementVisualLayer visual in itemsToRemove)
			{
				scheduleControl.TripsDesignerElements.Remove(visual);
				scheduleControl.DesignerElements.Remove(visual);
				scheduleControl.GroupDesignerElements[visual.GroupName].Remove(visual);
				scheduleControl.CanvasArea.Children.Remove((UIElement)visual.UiElement);
				scheduleControl.CanvasArea.RemoveVisual(visual.UiElement);
			}
		}

        /// <summary>
        /// Draws a dashed three-point connector in trip0's vehicle duty colour: from trip0's last
        /// active passing time, straight up or down by half that node's row height, then to trip1's
        /// first active passing time.
        /// </summary>
        private void ConnectTrips(Trip trip0, Trip trip1)
        {
            var polyline = new Polyline
            {
                Stroke = trip0.VehicleDutyColor,
                Name = string.Format("Polyline_trip{0}_connector", trip0.Id),
                StrokeDashArray = new DoubleCollection {1, 0.75},
                StrokeThickness = ConnectorStrokeTickness
            };

            polyline.SetValue(FrameworkElement.TagProperty, trip0.Id);

            // The group name combines both trips' group tokens, so the connector belongs with
            // either trip.
            String groupName = string.Format("_trip{0}_,_trip{1}_", trip0.Id, trip1.Id);
            
            double ninicialX, ninicialY, npreviousX, npreviousY, nx, ny, ninitialX, ninitialY;
            PassingTime tripEndTime = trip0.GetLastActivePassingTime();
            Getxy(trip1.GetLastActivePassingTime(), out ninicialX, out ninicialY);
            Getxy(tripEndTime, out npreviousX, out npreviousY);
            Getxy(trip1.GetFirstActivePassingTime(), out nx, out ny);
            polyline.Points.Add(new Point(npreviousX, npreviousY));
            Getxy(trip0.GetFirstActivePassingTime(), out ninitialX, out ninitialY);
            // If trip0 ends at or above its start on screen the hook goes up, otherwise down. With
            // a row height of 40, an end at y 100 and a start at y 200, direction is 1 and the
            // middle point sits at y 80.
            int direction = npreviousY <= ninitialY ? 1 : -1;
            var rowHeight = GetLevelHeight(tripEndTime.NodeId) / 2;
            var heightToSet = direction > 0 ? -rowHeight : rowHeight;
            polyline.Points.Add(new Point(npreviousX, npreviousY + heightToSet));
            polyline.Points.Add(new Point(nx, ny));
            AddElement(polyline, new List<Trip> {trip0, trip1}, groupName);
        }

		/// <summary>
		/// Draws one trip from its ordered passing times and returns the key AddElement gave its
		/// last line or path, or an empty string when fewer than two passing times exist or nothing
		/// was drawn. Each passing time gets an X and Y and links to its previous and next active
		/// passing times.
		/// </summary>
		private string DrawTripElement(Trip trip)
		{
			var passingTimeCounter = 0;
			bool startOfDay = false;
			double pointx = 0, pointy = 0;

			PassingTime passingTime = null, passingTimePrevious = null, firstActivePassingTime = null;
			
            Thumb thumb;
		
			List<PassingTime> passingTimes = GetOrderedActivePassingTimes(trip.PassingTimes);
			int passingTimesLastIndex = passingTimes.Count - 1;
			string descriptor = string.Empty;
			string groupName = string.Format("_trip{0}_", trip.Id);
			if (passingTimes.Count >= 2)
			{
				var nnumberOfPassingTimes = passingTimes.Count;
				var polylinePoints = new PointCollection();
				var polylineDownPoints = new PointCollection();

				for (int i = 0; i < nnumberOfPassingTimes; i++)
				{
					passingTime = passingTimes[i];
					// Só entra a passagem é válida //
					if (!passingTime.IsActive)
					{
						continue;
					}

					int nextIndex = passingTimes.FindIndex(i + 1, pt => pt.IsActive);
					// Passagem atual é a próxima válida após a anterior válida. Se não encontrar próxima, é nula. (-1 se não achou próxima ativa)
					PassingTime nextPassingTime = nextIndex > -1 ? passingTimes[nextIndex] : null;
					passingTime.ParentLine = true;
					// A straight-line trip that starts and ends at the same node is drawn as a
					// round-trip path rather than a polyline.
					var isLoopInternal = trip.IsStraightLine && passingTimes[0].NodeId == passingTimes[passingTimes.Count - 1].NodeId;
					// Either the last passing time repeats the previous node, or this is a round
					// trip. A round trip reaches this only on the second active passing time,
					// because the first has no previous one.
					if (passingTimePrevious != null && ((passingTimePrevious.NodeId == passingTime.NodeId && i == passingTimes.Count - 1) || isLoopInternal))
					{
						if (isLoopInternal)
						{
							// For a round trip the loop jumps straight to the last passing time,
							// so the path joins the first and last and every stop between is
							// skipped.
							i = passingTimes.Count - 1;
							passingTime = passingTimes[i];
							passingTimePrevious.ParentLine = false;
						}

						int nodeIndex = GetNodeIndex(passingTimePrevious.NodeId);
						double height = scheduleControl.gridLevelsPanel.RowDefinitions[nodeIndex].Height.Value;
						double x1, y1, x2, y2;
						Getxy(passingTimePrevious, out x1, out y1);
						passingTimePrevious.X = x1;
						passingTimePrevious.Y = y1;
						Getxy(passingTime, out x2, out y2);
						passingTime.X = x2;
						passingTime.Y = y2;
					  
						var s = GetPathLineColor(trip);
						// The path uses the previous node's row height and the colour chosen by
						// GetPathLineColor.
						Visual path = GetPath(x1, x2, y1, height, s);
						path.SetValue(FrameworkElement.TagProperty, trip.Id);
						descriptor = AddElement(path, trip, groupName, i.ToString(), DesignerElementType.RoundTrip);
						passingTime.VisualPreviousPassingTime = passingTimePrevious;
						passingTime.PreviousPassingTime = passingTimePrevious;
						passingTime.ParentLine = false;
				  
						// thumb interno circulo
						thumb = GetEllipse(trip.Id, x2, y2, passingTimeCounter++);
						thumb.SetValue(FrameworkElement.TagProperty, passingTime.Id);
                        thumb.SetValue(Panel.ZIndexProperty, PasssingTimesZindex);
						// -- Insert
						AddElement(thumb, passingTime, groupName, i.ToString());

						// TextBlock com texto e hora
						var txtBlock = GetTxtBlock(passingTime, x2, y2);
						txtBlock.SetValue(FrameworkElement.TagProperty, passingTime.Id);
						// -- Insert
						passingTime.HourLabelKey = AddElement(txtBlock, passingTime, groupName);

						if (isLoopInternal)
						{
							// Setting passingTime to null makes the straight-line block after the
							// loop skip this trip; the polyline then holds only the first point,
							// so no polyline is drawn and the round-trip path's key is returned.
							passingTime = null;
							break;
						}
						continue;
					}

					Getxy(passingTime, out pointx, out pointy);
					passingTime.X = pointx;
					passingTime.Y = pointy;
					// Points with a negative coordinate are skipped entirely; they are not drawn,
					// linked or kept as the previous passing time.
					if (pointx < 0 || pointy < 0)
					{
						continue;
					}

					// Non-straight trips add every point visibly. Straight-line trips add only
					// their first drawn point here; their intermediate stops get hidden thumbs and
					// labels, and the last stop is added after the loop. For stops A, B, C, A is
					// visible, B hidden, and C is drawn after the loop, giving a line from A to C.
					if (!((trip.IsStraightLine) && (startOfDay)))
					{
						if (firstActivePassingTime == null)
						{
							firstActivePassingTime = passingTime;
						}
						if (trip.IsStraightLine)
						{
							startOfDay = true;
							// On a straight line the first point's visual neighbour is the last
							// passing time, not the next stop.
							passingTime.VisualNextPassingTime = passingTimes[passingTimesLastIndex];
						}
                        var point = new Point(pointx, pointy);
                        polylinePoints.Add(point);
                        polylineDownPoints.Add(point);

						// thumb interno
						AddPassingTime(trip, i, passingTime, groupName, ref passingTimeCounter, pointx, pointy);
						
					}
					else if (i < passingTimesLastIndex)
					{
						AddPassingTime(trip, i, passingTime, groupName, ref passingTimeCounter, pointx, pointy, true);
					}

					if (passingTimePrevious != null)
					{
						// Straight-line trips keep only the logical previous and next links for
						// intermediate stops; the visual links are set for the first and last
						// points alone.
						if (!trip.IsStraightLine)
						{
							passingTime.VisualPreviousPassingTime = passingTimePrevious;
						}
						passingTime.PreviousPassingTime = passingTimePrevious;
					}

					if (nextPassingTime != null)
					{
						if (!trip.IsStraightLine)
						{
							passingTime.VisualNextPassingTime = nextPassingTime;
						}
						passingTime.NextPassingTime = nextPassingTime;
					}

					passingTimePrevious = passingTime;
				}

				// Aqui o último ponto é adicionado. No caso de linhas retas o ponto de chegada e saida são os mesmos,
				// então somente o ponto de saída precisa ser ligado e em trips não retas é preciso ligar o
				// ponto de chegada e o de saída.
				if (trip.IsStraightLine)
				{
					// passingTime is the last one processed, and pointx and pointy still hold the
					// coordinates last computed in the loop.
					if (passingTime != null)
					{
						AddLastPointToTrip(trip, pointx, pointy, polylinePoints, true);
						polylineDownPoints.Add(new Point(pointx, pointy));

						// thumb interno
						thumb = GetEllipse(trip.Id, pointx, pointy, passingTimeCounter);
						thumb.SetValue(FrameworkElement.TagProperty, passingTime.Id);
                        thumb.SetValue(Panel.ZIndexProperty, PasssingTimesZindex);
						// -- Insert
						AddElement(thumb, passingTime, groupName, passingTimesLastIndex.ToString());

						// TextBlock com texto e hora
						var txtBlock = GetTxtBlock(passingTime, pointx, pointy);
						txtBlock.SetValue(FrameworkElement.TagProperty, passingTime.Id);
						// -- Insert
						passingTime.HourLabelKey = AddElement(txtBlock, passingTime, groupName);

						passingTime.VisualPreviousPassingTime = passingTimes[0];
					}
				}

				// A line needs at least two points; both collections get the same points and are
				// passed to GetPolyline together.
				if (polylinePoints.Count > 1)
				{
					DrawingVisual polyline = GetPolyline(trip, polylinePoints, polylineDownPoints);
					polyline.SetValue(FrameworkElement.TagProperty, trip.Id);
                    polyline.SetValue(Panel.ZIndexProperty, PolylineZindex);
					descriptor = AddElement(polyline, trip, groupName, DesignerElementType.Trip);
				}
			}

			return descriptor;
		}

		private Brush GetPathLineColor(Trip trip)
		{
			Brush tripLineColor;
			// SetTripColor runs for every mode, though only DriverDuty uses its result. Each mode
			// falls back to LineColor when its own colour is null.
			Brush color = SetTripColor(trip);
			Brush lineElementColor = LineColor;
			switch (TripsLineColors)
			{
				case TripsColors.VehicleDuty:
					tripLineColor = trip.VehicleDutyColor ?? LineColor;
					break;
				case TripsColors.DriverDuty:
					tripLineColor = color ?? LineColor;
					break;
				case TripsColors.Lines:
					tripLineColor = trip.LineColor ?? LineColor;
					break;
				default:
					tripLineColor = lineElementColor;
					break;
			}
			return tripLineColor;
		}

		private void AddPassingTime(Trip trip, int i, PassingTime passingTime, string groupName, ref int passingTimeCounter, double x, double y)
		{
			AddPassingTime(trip, i, passingTime, groupName, ref passingTimeCounter, x, y, false);
		}

		/// <summary>
		/// Adds a thumb and an hour label for a passing time; with forceHidden both are registered
		/// with ForceHidden, otherwise the thumb's key is the position i. The label's key is stored
		/// in HourLabelKey.
		/// </summary>
		private void AddPassingTime(Trip trip, int i, PassingTime passingTime, string groupName, ref int passingTimeCounter, double x, double y, bool forceHidden)
		{
			// thumb interno
			var tripId = trip.Id;
			var nx = x;
			var ny = y;
			// The counter is post-incremented, so each thumb of a trip gets a distinct name
			// suffix.
			Thumb thumb = GetEllipse(tripId, nx, ny, passingTimeCounter++);
			thumb.SetValue(FrameworkElement.TagProperty, passingTime.Id);

			if (forceHidden)
			{
				AddElement(thumb, passingTime, groupName, ForceHidden);
			}
			else
			{
				AddElement(thumb, passingTime, groupName, i.ToString());
			}

			// TextBlock com texto e hora
			var txtBlock = GetTxtBlock(passingTime, x, y);
			txtBlock.SetValue(FrameworkElement.TagProperty, passingTime.Id);
			// -- Insert
			passingTime.HourLabelKey = forceHidden
			                           	? AddElement(txtBlock, passingTime, groupName, ForceHidden)
			                           	: AddElement(txtBlock, passingTime, groupName);
		}

		/// <summary>
		/// Adds the point only for a straight-line trip and only when passed is true; otherwise the
		/// collection is left unchanged.
		/// </summary>
		private static void AddLastPointToTrip(Trip trip, double x, double y, PointCollection polylinePoints, bool passed)
		{
			if (trip.IsStraightLine)
			{
				if (passed)
				{
					var point = new Point(x, y);
					polylinePoints.Add(point);
				}
			}
		}

		private static void AddLastPointToTrip(Trip trip, double x, double y, Polyline polyline, bool passed)
		{
			if (trip.IsStraightLine)
			{
				if (passed)
				{
					var point = new Point(x, y);
					polyline.Points.Add(point);
				}
			}
		}

		/// <summary>
		/// Thumbs start collapsed and respond to hover and dragging; the counter keeps names unique
		/// within a trip.
		/// </summary>
		private Thumb GetEllipse(int tripId, double x, double y, int passingTimeCounter)
		{
			Thumb thumb = new Thumb
			{
				Name = string.Format("trip{0}_ellipse_passingtime{1}", tripId, passingTimeCounter),
				Visibility = Visibility.Collapsed,
				Template = (ControlTemplate)Resources["ellipseTemplate"]
			};
			thumb.MouseEnter += PassingTimeEllipseThumbMouseEnter;
			thumb.MouseLeave += PassingTimeEllipseThumbMouseLeave;
			thumb.DragDelta += PassingTimeEllipseThumbDragDelta;
			thumb.DragCompleted += PassingTimeEllipseThumbDragCompleted;
			// The thumb is offset by 3.5 on both axes, so its top-left corner sits up and to the
			// left of the passing time's point.
			thumb.SetValue(Canvas.LeftProperty, (x - 3.5));
			thumb.SetValue(Canvas.TopProperty, (y - 3.5));
            thumb.SetValue(Panel.ZIndexProperty, PasssingTimesZindex);
            return thumb;
		}

		#endregion // Draw Methods
	}
}
