/*
 * Edits, copies, compares, deletes and locates passing times, each a node with a time and used and
 * relief-point flags inside a trip. Edit merges an incoming passing time into its parent trip by
 * Id, using the field-copy overload so the trip keeps its own instance. Delete removes items from
 * a trip given as the parent and then confirms changes on the document's world. IsUsed scans every
 * trip of the document's schedule, so the document passed to the constructor supplies both the
 * world and the schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.BusinessLogic.Network {
    public class PassingTimeAction : IAction<PassingTime> {

        public PassingTimeAction(GlDocument glDocument)
            : base(glDocument) {
        }

        public override bool Edit(PassingTime newPassingTime) {
            return Edit(newPassingTime, null);
        }

        public bool Edit(PassingTime newPassingTime, Trip parentTrip) {
            // A passing time without a node is rejected with false before any trip is touched;
            // with no parent trip, one that has a node is accepted as true and nothing changes.
            if (newPassingTime.Node == null) {
                return false;
            }
            if (parentTrip != null) {
               
                IList<PassingTime> passingTimes = parentTrip.PassingTimes;
                bool contains = false;

                // This loop only finds whether an entry with the same Id exists; the next loop
                // updates the first such entry in place, so only Time, Node, IsUsed and
                // IsReliefPoint change.
                foreach (PassingTime pTime in passingTimes) {
                    if (pTime.Id == newPassingTime.Id) {
                        contains = true;
                        break;
                    }
                }

                if (contains) {
                    foreach (PassingTime passTime in passingTimes) {
                        if (passTime.Id == newPassingTime.Id) {
                            Copy(newPassingTime, passTime);
                            break;
                        }
                    }
                }
                else {
                    // With no Id match, the incoming object itself becomes part of the trip.
                    parentTrip.AddPassingTime(newPassingTime);
                }
               
            }
            return true;
        }

 

        public override object Delete(IEnumerable<PassingTime> passingTimes) {
            return false;         
        }

       

        public override object Delete(IEnumerable<PassingTime> passingTimes, object parent)
        {
            foreach (var passingTime in passingTimes)
            {
                // The parent must be a Trip, or this cast throws.
                Trip trip = (Trip)parent;

                // The first passing time the trip fails to remove is returned and the loop stops;
                // earlier removals stay done and ConfirmChanges is not reached, so callers tell
                // failure from success by whether the result is true or a PassingTime.
                if (!trip.RemovePassingTime(passingTime))
                {
                    return passingTime;
                }
            }
            _glDocument.World.ConfirmChanges();
            return true;
        }

        public override bool Equal(PassingTime passingTime1, PassingTime passingTime2) {
            // Id is not compared, so two separate passing times with the same node, time and flags
            // count as equal; both Node values must be non-null because Node.Id is read first.
            return passingTime1.Node.Id == passingTime2.Node.Id
                && passingTime1.Time == passingTime2.Time
                && passingTime1.IsReliefPoint == passingTime2.IsReliefPoint
                && passingTime1.IsUsed == passingTime2.IsUsed
                && passingTime1.Node == passingTime2.Node;
        }

        public override PassingTime Copy(PassingTime passingTime) {
            // The copy keeps the same Id, which is what Edit matches on, and is flagged IsCopy.
            PassingTime res = new PassingTime(passingTime.Id) {
                Time = passingTime.Time,
                Node = passingTime.Node,
                IsUsed = passingTime.IsUsed,
                IsReliefPoint = passingTime.IsReliefPoint,
                IsCopy = true
            };
            return res;
        }

        public override void Copy(PassingTime passingTimeOriginal, PassingTime passingTimeToUpdate) {
            // The target's Id and IsCopy stay as they were.
            passingTimeToUpdate.Time = passingTimeOriginal.Time;
            passingTimeToUpdate.Node = passingTimeOriginal.Node;
            passingTimeToUpdate.IsUsed = passingTimeOriginal.IsUsed;
            passingTimeToUpdate.IsReliefPoint = passingTimeOriginal.IsReliefPoint;
        }

        public override bool IsUsed(PassingTime passingTime) {
            // Each trip's list is tested with Contains, returning at the first trip that holds the
            // passing time; an empty schedule gives false.
            foreach (Trip trip in _glDocument.Schedule.Trips) {
                if (trip.PassingTimes.Contains(passingTime)) {
                    return true;
                }
            }
            return false;
        }      
     
    }
}
