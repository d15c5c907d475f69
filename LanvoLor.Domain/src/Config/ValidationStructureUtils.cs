/*
 * Walks a work block's trips in order and appends one entry per trip to the caller's lists:
 * clipped start and end times, plus the portion and run numbers. Each trip's times also go to
 * either the empty or the commercial lists, and its path distances are added to the matching
 * total. Because every trip adds to tripsStartTimes, tripsEndTimes, tripsPortion and tripsRun
 * together, index k in those four lists always refers to the same trip.
 */
using System.Collections.Generic;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.Domain.Config
{
    public class ValidationStructureUtils
    {
        public static void CalculateDistancesAndTimes(WorkBlock workBlock, ref int? commercialDistance, ref int? emptyDistance,
           ref List<int> tripsStartTimes, ref List<int> tripsEndTimes, ref List<int> commercialTripsStartTimes, ref List<int> commercialTripsEndTimes,
           ref List<int> emptyTripsStartTimes, ref List<int> emptyTripsEndTimes, ref List<int> tripsPortion, ref List<int> tripsRun, int portionNumber, int runNumber)
        {
            bool emptyTrip;
            foreach (var trip in workBlock.OrderedTrips)
            {
                //сохранение портиона и прогона
                tripsPortion.Add(portionNumber);
                tripsRun.Add(runNumber);
                emptyTrip = trip.IsEmpty;
                // Clips the trip to the block. A trip from 7:50 to 9:10 in a block from 8:00 to
                // 9:00 is recorded as 8:00 to 9:00. The block's StartTime and EndTime must have
                // values: with null the comparison is false and .Value throws.
                int tripStartTime = trip.StartTimeInt >= workBlock.StartTime ? trip.StartTimeInt : workBlock.StartTime.Value;
                int tripEndTime = trip.EndTimeInt <= workBlock.EndTime?trip.EndTimeInt:workBlock.EndTime.Value;
                
                tripsStartTimes.Add(tripStartTime);
                tripsEndTimes.Add(tripEndTime);
                if (emptyTrip)
                {
                    emptyTripsStartTimes.Add(tripStartTime);
                    emptyTripsEndTimes.Add(tripEndTime);
                }
                else
                {
                    commercialTripsStartTimes.Add(tripStartTime);
                    commercialTripsEndTimes.Add(tripEndTime);
                }
                //если не все paremeters будут вычислены, то можно будет не считать пробег
                if (commercialDistance != null || emptyDistance != null)
                {
                    int passingTimeIndex = 0;
                    foreach (PathNode passingTime in trip.Path.PathNodes)
                    {
                        //"откидываем" первое время, так как его не имеем права добавлять (Nodes.Count = PassingTimes.Count -1)
                        if (passingTimeIndex++ == 0) continue;
                        // One node without a distance nulls both totals. From then on both stay
                        // null for this trip and every later one.
                        if (passingTime.Distance == null)
                        {
                            commercialDistance = null;
                            emptyDistance = null;
                            continue;
                        }
                        if (!emptyTrip)
                        {
                            if (commercialDistance != null)
                                commercialDistance += passingTime.Distance;
                        }
                        else
                        {
                            if (emptyDistance != null)
                                emptyDistance += passingTime.Distance;
                        }
                    }
                }
            }
        }
    }
}
