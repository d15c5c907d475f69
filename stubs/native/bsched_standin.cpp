// Stand-in for Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.BSched.dll, the native
// basic vehicle-duties engine (not available). It exports the entry points that
// BusSchedBasicAlgorithm (Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.Domain) imports. Like the engine, it reads the input files the program
// writes in the working directory (Trips.dat) and writes Solution.dat in the layout that
// BasicVehicleDutiesAlgorithmConvertForGL reads back. It does no optimisation: every trip gets a
// vehicle duty of its own. A missing or unreadable Trips.dat is reported in error_EN.dat and
// error_PT.dat.
//
// The C# side imports the generate call under its decorated C++ name; ELF symbols cannot carry
// that name, so the dllmap in the assembly's .dll.config maps it to BusSchedBasicGenerateSolution.
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <string>
#include <vector>

namespace {

struct BasicTrip
{
    int id, pathId, lineId, startNodeId, endNodeId, startTime, endTime, orientation;
};

struct BusSchedBasicAlgorithm
{
    std::string scheduleId;
};

void writeError(const char* message)
{
    const char* files[] = { "error_EN.dat", "error_PT.dat" };
    for (const char* name : files)
    {
        FILE* f = std::fopen(name, "w");
        if (f)
        {
            std::fputs(message, f);
            std::fclose(f);
        }
    }
}

// Trips.dat: a count line, then one tab-separated line per trip:
// id path line startNode endNode startTime endTime -1 -1 -1 -1 orientation (times in minutes).
bool readTrips(std::vector<BasicTrip>& trips)
{
    FILE* f = std::fopen("Trips.dat", "r");
    if (!f)
        return false;
    int count = 0;
    if (std::fscanf(f, "%d", &count) != 1)
    {
        std::fclose(f);
        return false;
    }
    for (int i = 0; i < count; i++)
    {
        BasicTrip t;
        int unused[4];
        if (std::fscanf(f, "%d %d %d %d %d %d %d %d %d %d %d %d", &t.id, &t.pathId, &t.lineId,
                        &t.startNodeId, &t.endNodeId, &t.startTime, &t.endTime,
                        &unused[0], &unused[1], &unused[2], &unused[3], &t.orientation) != 12)
        {
            std::fclose(f);
            return false;
        }
        trips.push_back(t);
    }
    std::fclose(f);
    return true;
}

} // namespace

extern "C" {

void* CreateBusSchedBasicAlgorithm(const char* scheduleId)
{
    BusSchedBasicAlgorithm* algorithm = new BusSchedBasicAlgorithm();
    algorithm->scheduleId = scheduleId ? scheduleId : "";
    return algorithm;
}

void DeleteBusSchedBasicAlgorithm(void* instance)
{
    delete static_cast<BusSchedBasicAlgorithm*>(instance);
}

void* BusSchedBasicGenerateSolution(void* self)
{
    if (!self)
        return nullptr;

    std::vector<BasicTrip> trips;
    if (!readTrips(trips))
    {
        writeError("Trips.dat could not be read.");
        return nullptr;
    }

    FILE* f = std::fopen("Solution.dat", "w");
    if (!f)
    {
        writeError("Solution.dat could not be written.");
        return nullptr;
    }
    std::fprintf(f, "trip vehicleDuty order path line startNode endNode startTime endTime isEmpty supportTime maxStopTime maxDelayTime priority emptyStart emptyEnd\n");
    int vehicleDutyId = 0;
    for (const BasicTrip& t : trips)
    {
        vehicleDutyId++;
        std::fprintf(f, "%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\t%d\n",
                     vehicleDutyId, t.id, vehicleDutyId, 1, t.pathId, t.lineId, t.startNodeId,
                     t.endNodeId, t.startTime, t.endTime, 0, -1, -1, -1, -1, -1, -1);
    }
    // No empty trips are needed when each trip runs alone: no duty relations, a zero count.
    std::fprintf(f, "empty trip vehicle duties\n");
    std::fprintf(f, "0\n");
    std::fclose(f);
    return nullptr;
}

} // extern "C"
