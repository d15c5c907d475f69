// Stand-in for Dradetro.PlanningAlgorithms.GenT.dll, the native GenT driver-duties engine (not
// available). It exports the entry points that HtxSchedule
// (Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain) and CSBridgeIN
// (Dradetro.PlanningAlgorithms.MBridge) import. It keeps the schedule it is given (lines, nodes, travel times, vehicle duties with their
// relief points and work blocks, driver duty types and parameters, fixed driver duties) and, on
// generation, makes one driver duty for each work block it was given, typed
// with the first active duty type. It reports progress, runs, problem and solution figures through
// the four callbacks, and serves the result through the duty / piece walk the C# side uses.
// (The program only sends work blocks no driver duty holds yet.)
// No optimisation is done.
//
// The C# side imports the member functions under their decorated C++ names; ELF symbols cannot
// carry those names, so the dllmap in the assembly's .dll.config maps each one to the
// HtxSchedule_<method> export below. bool arguments arrive as 4-byte ints (default marshalling).
#include <atomic>
#include <cstdio>
#include <map>
#include <string>
#include <vector>

namespace {

typedef int (*ProgressTextUpdate)(int msgCode, int percentage);
typedef int (*CurrentRunUpdate)(int run, int executionTime, int estimatedRemainingTime);
typedef int (*SolutionDataUpdate)(int, int, int, int, int, int, int, int, int);
typedef int (*ProblemDataUpdate)(int, int, int, int, int, int);

struct htxTramo          // work block of a vehicle duty, times in minutes
{
    int vehicleDutyId;
    int start;
    int end;
};

struct htxTurno          // vehicle duty
{
    int id;
    std::string name;
    std::vector<htxTramo*> workBlocks;
    std::vector<int> reliefPoints;   // hour, node, arrival line, departure line per point
};

struct htxTipoServ       // driver duty type
{
    int id;
    std::string name;
    int runs;
    bool isActive;
    bool isLeftover;
    std::map<std::string, std::string> params;
};

struct htxSrvTramo       // piece of a driver duty: one work block of one vehicle duty
{
    htxTurno* vehicleDuty;
    htxTramo* workBlock;
    htxSrvTramo* next;
};

struct htxServico        // driver duty
{
    int id;
    htxTipoServ* type;
    htxSrvTramo* first;
    htxServico* next;
};

struct Solution
{
    std::vector<htxServico*> duties;
    std::vector<htxSrvTramo*> pieces;
};

struct HtxSchedule
{
    std::map<int, std::string> lines;
    std::map<int, std::string> nodes;
    std::vector<int> travelTimes;               // origin, destination, duration
    std::vector<htxTurno*> vehicleDuties;
    std::vector<htxTipoServ*> dutyTypes;
    std::map<int, std::map<std::string, std::string>> globalParams;
    std::map<int, int> fixedDuties;             // driver duty id -> duty type id
    std::vector<int> fixedPieces;               // driver duty, vehicle duty, work block id
    int runs = 1;
    int executions = 1;
    int seed = -1;
    std::vector<Solution> solutions;
    int current = -1;                           // solution served by the walk
    std::atomic<bool> stop{false};
};

htxTurno* findVehicleDuty(HtxSchedule* s, int id)
{
    for (htxTurno* v : s->vehicleDuties)
        if (v->id == id)
            return v;
    return nullptr;
}

htxTipoServ* findType(HtxSchedule* s, int id)
{
    for (htxTipoServ* t : s->dutyTypes)
        if (t->id == id)
            return t;
    return nullptr;
}

void freeSolutions(HtxSchedule* s)
{
    for (Solution& sol : s->solutions)
    {
        for (htxServico* d : sol.duties)
            delete d;
        for (htxSrvTramo* p : sol.pieces)
            delete p;
    }
    s->solutions.clear();
    s->current = -1;
}

void freeAll(HtxSchedule* s)
{
    freeSolutions(s);
    for (htxTurno* v : s->vehicleDuties)
    {
        for (htxTramo* w : v->workBlocks)
            delete w;
        delete v;
    }
    for (htxTipoServ* t : s->dutyTypes)
        delete t;
    s->vehicleDuties.clear();
    s->dutyTypes.clear();
    s->lines.clear();
    s->nodes.clear();
    s->travelTimes.clear();
    s->globalParams.clear();
    s->fixedDuties.clear();
    s->fixedPieces.clear();
}

void generate(HtxSchedule* s, ProgressTextUpdate progress, CurrentRunUpdate run,
              SolutionDataUpdate solutionData, ProblemDataUpdate problemData)
{
    s->stop = false;
    if (progress)
        progress(0, 0);

    htxTipoServ* type = nullptr;
    for (htxTipoServ* t : s->dutyTypes)
        if (t->isActive && !t->isLeftover)
        {
            type = t;
            break;
        }
    if (!type)
        for (htxTipoServ* t : s->dutyTypes)
            if (t->isActive)
            {
                type = t;
                break;
            }

    int totalBlocks = 0, totalDuration = 0;
    for (htxTurno* v : s->vehicleDuties)
        for (size_t i = 0; i < v->workBlocks.size(); i++)
        {
            int duration = v->workBlocks[i]->end - v->workBlocks[i]->start;
            totalBlocks++;
            totalDuration += duration;
        }

    // New driver duties are numbered after the fixed ones the program already has.
    int nextId = 1;
    for (const auto& fixed : s->fixedDuties)
        if (fixed.first >= nextId)
            nextId = fixed.first + 1;

    if (problemData)
        problemData(totalBlocks, totalBlocks, totalBlocks, totalDuration * 60, totalDuration * 60, 0);

    Solution sol;
    htxServico* previous = nullptr;
    int covered = 0, coveredDuration = 0, done = 0;
    for (htxTurno* v : s->vehicleDuties)
    {
        for (size_t i = 0; i < v->workBlocks.size() && !s->stop; i++)
        {
            htxSrvTramo* piece = new htxSrvTramo{v, v->workBlocks[i], nullptr};
            htxServico* duty = new htxServico{nextId++, type, piece, nullptr};
            if (previous)
                previous->next = duty;
            previous = duty;
            sol.duties.push_back(duty);
            sol.pieces.push_back(piece);
            covered++;
            coveredDuration += v->workBlocks[i]->end - v->workBlocks[i]->start;
            done++;
            if (progress && totalBlocks > 0)
                progress(0, done * 100 / totalBlocks);
        }
    }

    if (run)
        run(1, 0, 0);
    int uncovered = totalBlocks - covered;
    int avgDuration = covered > 0 ? coveredDuration * 60 / covered : 0;
    int coverRate = totalDuration > 0 ? coveredDuration * 100 / totalDuration : 100;
    if (solutionData)
        solutionData(uncovered, covered, (totalDuration - coveredDuration) * 60, covered, 0,
                     coverRate, avgDuration, 0, 1);

    s->solutions.push_back(sol);
    s->current = (int)s->solutions.size() - 1;
    if (progress)
        progress(0, 100);
}

Solution* currentSolution(HtxSchedule* s)
{
    if (s->current < 0 || s->current >= (int)s->solutions.size())
        return nullptr;
    return &s->solutions[s->current];
}

std::string windowsPath(const char* path)
{
    std::string p = path ? path : "";
    for (char& c : p)
        if (c == '\\')
            c = '/';
    return p;
}

const char* text(const char* s) { return s ? s : ""; }

} // namespace

extern "C" {

int start_GenT_()
{
    return 0;
}

void* CreateHtxSchedule()
{
    return new HtxSchedule();
}

void DeleteHtxSchedule(void* instance)
{
    HtxSchedule* s = static_cast<HtxSchedule*>(instance);
    if (!s)
        return;
    freeAll(s);
    delete s;
}

void* HtxSchedule_DisplayMessage(HtxSchedule*, int globalParamId, const char* message)
{
    std::fprintf(stderr, "GenT %d: %s\n", globalParamId, text(message));
    return nullptr;
}

void* HtxSchedule_CreateScheduleLine(HtxSchedule* s, int lineId, const char* lineName)
{
    s->lines[lineId] = text(lineName);
    return nullptr;
}

void* HtxSchedule_CreateScheduleNetworkNode(HtxSchedule* s, int nodeId, const char* nodeName,
                                            const char*, int, int)
{
    s->nodes[nodeId] = text(nodeName);
    return nullptr;
}

void* HtxSchedule_CreateScheduleVehicleDuty(HtxSchedule* s, int vehicleDutyId, const char* name)
{
    s->vehicleDuties.push_back(new htxTurno{vehicleDutyId, text(name), {}, {}});
    return nullptr;
}

void* HtxSchedule_CreateScheduleVehicleDutyReliefPoint(HtxSchedule* s, int vehicleDutyId, int hour,
                                                       int nodeId, int arrivalLineId, int departureLineId)
{
    htxTurno* v = findVehicleDuty(s, vehicleDutyId);
    if (v)
        v->reliefPoints.insert(v->reliefPoints.end(), {hour, nodeId, arrivalLineId, departureLineId});
    return nullptr;
}

void* HtxSchedule_CreateScheduleDeslocationTime(HtxSchedule* s, int origin, int destination, int duration)
{
    s->travelTimes.insert(s->travelTimes.end(), {origin, destination, duration});
    return nullptr;
}

void* HtxSchedule_CreateScheduleWorkBlockInVehicleDuty(HtxSchedule* s, int vehicleDutyId, int start, int end)
{
    htxTurno* v = findVehicleDuty(s, vehicleDutyId);
    if (v)
        v->workBlocks.push_back(new htxTramo{vehicleDutyId, start, end});
    return nullptr;
}

void* HtxSchedule_CreateScheduleDriverDutyType(HtxSchedule* s, int typeId, const char* name, int runs,
                                               int isActive, int isLeftover)
{
    s->dutyTypes.push_back(new htxTipoServ{typeId, text(name), runs, isActive != 0, isLeftover != 0, {}});
    return nullptr;
}

void* HtxSchedule_CreateScheduleDriverDuty(HtxSchedule* s, int driverDutyId, int typeId)
{
    s->fixedDuties[driverDutyId] = typeId;
    return nullptr;
}

void* HtxSchedule_AddParamToDriverDutyType(HtxSchedule* s, int typeId, const char* name, const char* value, int index)
{
    htxTipoServ* t = findType(s, typeId);
    if (t)
        t->params[std::string(text(name)) + "#" + std::to_string(index)] = text(value);
    return nullptr;
}

void* HtxSchedule_CreateScheduleGlobalParameter(HtxSchedule* s, int id, const char* name)
{
    s->globalParams[id]["#name"] = text(name);
    return nullptr;
}

void* HtxSchedule_AddParamToGlobalParameter(HtxSchedule* s, int id, const char* name, const char* value, int index)
{
    s->globalParams[id][std::string(text(name)) + "#" + std::to_string(index)] = text(value);
    return nullptr;
}

void* HtxSchedule_CreateScheduleHtxSrvTramo(HtxSchedule* s, int driverDutyId, int vehicleDutyId, int workBlockId)
{
    s->fixedPieces.insert(s->fixedPieces.end(), {driverDutyId, vehicleDutyId, workBlockId});
    return nullptr;
}

void* HtxSchedule_SetScheduleAlgorithmParameters(HtxSchedule* s,
    int runs, int executions, int seed,
    int, int, int, int, int,
    int, int, int, int, int,
    int, int, int, int, int,
    double, double, int, int, int,
    int, int, int, int, int,
    int, int, int, int, int,
    int, double, double, double, int,
    double, int, int, int, int,
    int, int, int, int, int,
    int, int, int, int, int,
    int, double, double, double, int,
    int, int, double, int, double,
    int, double, double, int, int,
    int, int, double, int)
{
    s->runs = runs;
    s->executions = executions;
    s->seed = seed;
    return nullptr;
}

void* HtxSchedule_ScheduleGenerateSolution(HtxSchedule* s, ProgressTextUpdate d1, CurrentRunUpdate d2,
                                           SolutionDataUpdate d3, ProblemDataUpdate d4)
{
    freeSolutions(s);
    generate(s, d1, d2, d3, d4);
    return nullptr;
}

void* HtxSchedule_ScheduleContinueGeneration(HtxSchedule* s, ProgressTextUpdate d1, CurrentRunUpdate d2,
                                             SolutionDataUpdate d3, ProblemDataUpdate d4)
{
    generate(s, d1, d2, d3, d4);
    return nullptr;
}

void* HtxSchedule_ScheduleBreakExecution(HtxSchedule* s)
{
    s->stop = true;
    return nullptr;
}

// Solutions are counted from 1, in the order they were generated.
void* HtxSchedule_ScheduleGetHorarioOut(HtxSchedule* s, int index)
{
    s->current = index - 1;
    return nullptr;
}

void* HtxSchedule_CleanScheduleMemory(HtxSchedule* s)
{
    freeAll(s);
    return nullptr;
}

void* HtxSchedule_WriteScheduleToFile(HtxSchedule* s, int scheduleTypeNo, const char* filePath)
{
    FILE* f = std::fopen(windowsPath(filePath).c_str(), "w");
    if (!f)
        return nullptr;
    std::fprintf(f, "schedule %d\n", scheduleTypeNo);
    for (const auto& l : s->lines)
        std::fprintf(f, "line %d %s\n", l.first, l.second.c_str());
    for (const auto& n : s->nodes)
        std::fprintf(f, "node %d %s\n", n.first, n.second.c_str());
    for (size_t i = 0; i + 2 < s->travelTimes.size(); i += 3)
        std::fprintf(f, "travel %d %d %d\n", s->travelTimes[i], s->travelTimes[i + 1], s->travelTimes[i + 2]);
    for (htxTurno* v : s->vehicleDuties)
    {
        std::fprintf(f, "vehicleduty %d %s\n", v->id, v->name.c_str());
        for (size_t i = 0; i + 3 < v->reliefPoints.size(); i += 4)
            std::fprintf(f, "reliefpoint %d %d %d %d\n", v->reliefPoints[i], v->reliefPoints[i + 1],
                         v->reliefPoints[i + 2], v->reliefPoints[i + 3]);
        for (htxTramo* w : v->workBlocks)
            std::fprintf(f, "workblock %d %d\n", w->start, w->end);
    }
    for (htxTipoServ* t : s->dutyTypes)
    {
        std::fprintf(f, "dutytype %d %s %d %d %d\n", t->id, t->name.c_str(), t->runs, t->isActive, t->isLeftover);
        for (const auto& p : t->params)
            std::fprintf(f, "param %s %s\n", p.first.c_str(), p.second.c_str());
    }
    for (const auto& g : s->globalParams)
        for (const auto& p : g.second)
            std::fprintf(f, "global %d %s %s\n", g.first, p.first.c_str(), p.second.c_str());
    std::fclose(f);
    return nullptr;
}

htxServico* HtxSchedule_GetScheduleFirstDriverDutyOut(HtxSchedule* s)
{
    Solution* sol = currentSolution(s);
    return sol && !sol->duties.empty() ? sol->duties.front() : nullptr;
}

htxServico* HtxSchedule_GetScheduleNextDriverDuty(HtxSchedule*, htxServico* duty)
{
    return duty ? duty->next : nullptr;
}

int HtxSchedule_GetScheduleDriverDutyId(HtxSchedule*, htxServico* duty)
{
    return duty ? duty->id : -1;
}

htxTipoServ* HtxSchedule_GetScheduleDriverDutyType(HtxSchedule*, htxServico* duty)
{
    return duty ? duty->type : nullptr;
}

int HtxSchedule_GetScheduleDriverDutyTypeId(HtxSchedule*, htxTipoServ* type)
{
    return type ? type->id : -1;
}

htxSrvTramo* HtxSchedule_GetScheduleFirstSrvTramo(HtxSchedule*, htxServico* duty)
{
    return duty ? duty->first : nullptr;
}

htxSrvTramo* HtxSchedule_GetScheduleNextSrvTramo(HtxSchedule*, htxSrvTramo* piece)
{
    return piece ? piece->next : nullptr;
}

htxTurno* HtxSchedule_GetScheduleSrvTramoVehicleDuty(HtxSchedule*, htxSrvTramo* piece)
{
    return piece ? piece->vehicleDuty : nullptr;
}

int HtxSchedule_GetScheduleSrvTramoVehicleDutyId(HtxSchedule*, htxSrvTramo* piece)
{
    return piece ? piece->vehicleDuty->id : -1;
}

htxTramo* HtxSchedule_GetScheduleSrvTramoWorkBlock(HtxSchedule*, htxSrvTramo* piece)
{
    return piece ? piece->workBlock : nullptr;
}

int HtxSchedule_GetScheduleSrvTramoWorkBlockStartTime(HtxSchedule*, htxSrvTramo* piece)
{
    return piece ? piece->workBlock->start : -1;
}

int HtxSchedule_GetScheduleSrvTramoWorkBlockEndTime(HtxSchedule*, htxSrvTramo* piece)
{
    return piece ? piece->workBlock->end : -1;
}

} // extern "C"
