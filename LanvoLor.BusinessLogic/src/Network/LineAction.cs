/*
 * Creates, updates, copies, compares and deletes the document's network lines, and finds the
 * schedule trips that reference them. Edit uses the id to decide whether an incoming line updates
 * an existing line or becomes a new one. The two-argument Copy then moves the fields and line
 * paths across, passing line-path copies to LinePathAction. Copies made by the single-argument
 * Copy are detached and flagged IsCopy; the two-argument Copy checks that flag on each line path's
 * parent to choose how the path is transferred.
 */
using System.Collections;
using System.Collections.Generic;

using LanvoLor.Domain.Network;
using LanvoLor.Domain;

namespace LanvoLor.BusinessLogic.Network
{
    public class LineAction : IAction<Line>
    {
        public LineAction(GlDocument glDocument) : base(glDocument)
        {}

        public LineAction() : base(null)
        { }

        public override bool Edit(Line newLine)
        {
            ICollection<Line> lines = _glDocument.Network.Lines;
            int idCount = _glDocument.World.GetLastId("Line");
            // An id up to the document's last issued "Line" id counts as an existing line; if no
            // network line has that id, nothing changes and true is still returned.
            if (newLine.Id <= idCount)
            {
                foreach (Line line in lines)
                {
                    if (line.Id == newLine.Id)
                    {
                        Copy(newLine, line);
                        break;
                    }
                }
            }
            else
            {
                
                // The network creates and registers the new line, so newLine's data is copied into
                // it rather than newLine itself being added.
                Line line = _glDocument.Network.CreateLine();
                LineAction lineAction = new LineAction(_glDocument);
                lineAction.Copy(newLine, line);
            }

            return true;
        }

        public override object Delete(IEnumerable<Line> lines)
        {
            return Delete(lines, null);
        }

        public override object Delete(IEnumerable<Line> lines, object parent)
        {
            // The first line the network refuses to remove is returned at once, and lines removed
            // before it stay removed.
            foreach (Line line in lines)
            {
                if (!_glDocument.Network.RemoveLine(line))
                {
                    return line;
                }
            }

            // The result is null on success, the refused line, or false when confirming the
            // changes fails; parent is not used.
            if (!ConfirmChanges(true))
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// Only Id, Name, Color and Notes are compared; line paths are ignored.
        /// </summary>
        public override bool Equal(Line line1, Line line2)
        {
            if (line1.Id == line2.Id)
            {
                if (line1.Name == line2.Name)
                {
                    if (line1.Color == line2.Color)
                    {
                        if (line1.Notes == line2.Notes)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public override Line Copy(Line line)
        {
            Line lineToReturn = new Line(line.Id)
            {
                Name = line.Name,
                Color = line.Color,
                Notes = line.Notes,
                IsCopy = true
            };
            LinePathAction linePathAction = new LinePathAction(_glDocument);
            foreach (LinePath linePath in line.LinePathList)
            {
                lineToReturn.AddLinePath(linePathAction.Copy(linePath));
            }

            return lineToReturn;
        }

        public override void Copy(Line lineOriginal, Line lineToUpdate)
        {
            lineToUpdate.Name = lineOriginal.Name;
            lineToUpdate.Notes = lineOriginal.Notes;
            lineToUpdate.Color = lineOriginal.Color;
            lineToUpdate.ClearLinePaths();

            LinePathAction linePathAction = new LinePathAction(_glDocument);

            foreach (LinePath linePath in lineOriginal.LinePathList)
            {
                // A line path whose parent line is live is recreated on the target from its Path
                // and Orientation; one belonging to a detached copy is copied and added.
                if (!((Line)linePath.Parent).IsCopy)
                {
                    lineToUpdate.CreateLinePath(linePath.Path, linePath.Orientation);
                }
                else
                {
                    lineToUpdate.AddLinePath(linePathAction.Copy(linePath));
                }
            }
        }

        public override bool IsUsed(Line line)
        {
            foreach (Domain.Schedule.Trip trip in _glDocument.Schedule.Trips)
            {
                // Trips without a line are skipped.
                if (trip.Line != null)
                {
                    if (trip.Line.Id == line.Id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public IList UsedBy(Line line)
        {
            IList trips = new ArrayList();
            foreach (Domain.Schedule.Trip trip in _glDocument.Schedule.Trips)
            {
                if (trip.Line != null)
                {
                    if (trip.Line.Id == line.Id)
                    {
                        trips.Add(trip);
                        // The loop stops at the first match, so the list holds at most one trip.
                        break;
                    }
                }
            }

            return trips;
        }

        public IEnumerable GetTrip(bool isToReturnWithEmptyTrips, Line line)
        {
            List<Domain.Schedule.Trip> trips = new List<Domain.Schedule.Trip>();
            int id = line.Id;

            foreach (Domain.Schedule.Trip trip in _glDocument.Schedule.Trips)
            {
                // A non-empty trip matches when its line has this id; otherwise, when
                // isToReturnWithEmptyTrips is set, a trip also matches if GetLineIds lists the id,
                // which also covers empty trips.
                if (!trip.IsEmpty && trip.Line.Id == id)
                {
                    trips.Add(trip);
                }
                else
                {
                    if (isToReturnWithEmptyTrips)
                    {
                        if (trip.GetLineIds().Contains(id))
                        {
                            trips.Add(trip);
                        }
                    }
                }
            }

            return trips;
        }
    }
}
