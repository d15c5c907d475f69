/*
 * Domain world for the tool's document: when asked, it builds one GlDocument with schedule,
 * network, graphic and config children, and it maps element type names to concrete domain classes.
 * It also cleans up work blocks before changes are confirmed. Changed schedules, work blocks and
 * duties are scanned, and work blocks no longer used by any duty are queued. Queued blocks are
 * removed from their parent schedule, and only then does the base confirmation run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain.Schedule;
using System.Collections.ObjectModel;

namespace LanvoLor.Domain
{
    /// <summary>
    /// Classe que representa um documento da ferramenta genérico
    /// </summary>
    public class GlWorld : DomainWorld
    {
        /// <summary>
        /// Documento do mundo - soh pode ter um
        /// </summary>
        public GlDocument GlDocument
        {
            get
            {
                // Returns the first element of kind GlDocument, or null when the world holds none,
                // for instance when it was built with startGlDocument false.
                foreach (IDomainElement glDocumentsElements in GetElements("GlDocument"))
                {
                    return (GlDocument)glDocumentsElements;
                }
                return null;
            }
        }

        #region Constructor

        ///<summary>
        /// Constructor with all parameters
        ///</summary>
        public GlWorld(bool startGlDocument, IDomainModel model)
            : base(model)
        {
            // With startGlDocument true the world starts with a GlDocument and its four child
            // elements, confirmed at once with false; with false it starts empty and GlDocument
            // returns null.
            if (startGlDocument)
            {
                GlDocument glDocument = (GlDocument)CreateElement(GL.Model.GLDocumentType);
                glDocument.CreateElement("GlDocumentSchedule");
                glDocument.CreateElement("GlDocumentNetwork");
                glDocument.CreateElement("GlDocumentGraphic");
                glDocument.CreateElement("GlDocumentConfig");

                ConfirmChanges(false);
            }
        }

        ///<summary>
        /// Constructor with all model
        ///</summary>
        public GlWorld(IDomainModel model)
            : this(true, model) { }

        ///<summary>
        /// Default constructor
        ///</summary>
        public GlWorld()
            : this(true, GL.Model) { }

        ///<summary>
        /// Constructor starting document
        ///</summary>
        public GlWorld(bool startGlDocument)
            : this(startGlDocument, GL.Model) { }

        #endregion

        #region Elements list

        /// <summary>
        /// Creates new elements on world
        /// </summary>
        public override IDomainElement NewElement(IElementType elementType, int id)
        {
            string type = elementType.Name;
            // Maps the element type name to its domain class with the given id; a name not listed
            // returns null rather than throwing, so callers must handle null.
            switch (type)
            {
                case "GlDocument":
                    return new GlDocument(id);
                case "Graphic":
                    return new Graphic.Graphic(id);
                case "LevelHeight":
                    return new Graphic.LevelHeight(id);
                case "TripLineStyle":
                    return new Graphic.TripLineStyle(id);
                case "Schedule":
                    return new Schedule.Schedule(id);
                case "Trip":
                    return new Schedule.Trip(id);
                case "VehicleDuty":
                    return new Schedule.VehicleDuty(id);
                case "DriverDuty":
                    return new Schedule.DriverDuty(id);
                case "DriverDutyType":
                    return new Schedule.DriverDutyType(id);
                case "WorkBlock":
                    return new Schedule.WorkBlock(id);
                case "ParameterValue":
                    return new Schedule.ParameterValue(id);
                case "Network":
                    return new Network.Network(id);
                case "PassingTime":
                    return new Network.PassingTime(id);
                case "VehicleType":
                    return new Network.VehicleType(id);
                case "Line":
                    return new Network.Line(id);
                case "LinePath":
                    return new Network.LinePath(id);
                case "Path":
                    return new Network.Path(id);
                case "PathNode":
                    return new Network.PathNode(id);
                case "Node":
                    return new Network.Node(id);
                case "InformationPoint":
                    return new Network.InformationPoint(id);
                case "CrewTravelTime":
                    return new Network.CrewTravelTime(id);
                case "Config":
                    return new Config.Config(id);
                case "Parameter":
                    return new Config.Parameter(id);
                case "ParameterEnumerator":
                    return new Config.ParameterEnumerator(id);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates new elements on world
        /// </summary>
        public override IDomainElement NewElement(IElementType elementType, string key, bool isToCreateInBase)
        {
            // With isToCreateInBase the base class creates the element; otherwise the key is
            // turned into an id by base.GetKeyId and the switch above picks the class.
            if (isToCreateInBase)
            {
                return base.NewElement(elementType, key, isToCreateInBase);
            }
            return NewElement(elementType, base.GetKeyId(key));
        }

        #endregion

        #region Changes settings

        /// <summary>
        /// Generate histories by default
        /// </summary>
        protected override void OnBeforeConfirm()
        {
            // The parameterless hook forwards true, so histories are generated unless a caller
            // uses the bool overload.
            OnBeforeConfirm(true);
        }

        /// <summary>
        /// Removes all duty work blocks not linked to duties before confirm changes
        /// </summary>
        /// <param name="isToSaveHistory">Generate histories</param>
        protected override void OnBeforeConfirm(bool isToSaveHistory)
        {
            // Blocks are only queued during the scan; removal happens in the second loop, so
            // ChangedElements is fully read before any schedule is modified.
            Collection<WorkBlock> workBlocksToRemove = new Collection<WorkBlock>();

            foreach (GLElement elm in ChangedElements)
            {
                //Quando a escala é removida, o seu domínio de Work Blocks deve ser removido
                //Desta forma, soh os Work Blocks não adicionados a escalas devem ser removidos
                //e os encontrados no domínio
                if (elm is Schedule.Schedule)
                {
                    // A changed schedule queues each of its work blocks whose DriverDuties and
                    // VehicleDuties counts are both zero.
                    CheckSchedule(workBlocksToRemove, (Schedule.Schedule)elm);
                }
                else if (elm is WorkBlock)
                {
                    // A changed work block is queued by the same zero-count rule, that is, only if
                    // it is linked to no duty.
                    CheckAddWorkBlock((WorkBlock)elm, workBlocksToRemove);
                }
                else if ((elm is Schedule.VehicleDuty) || (elm is Schedule.DriverDuty))
                {
                    // The duty's parent is cast to Schedule, so a duty whose parent is not a
                    // schedule throws InvalidCastException here.
                    Schedule.Schedule schedule = (Schedule.Schedule)elm.Parent;
                    // Unlike CheckAddWorkBlock, this path decides from the duties' own WorkBlocks
                    // lists, not from each block's duty counts; it gathers the ids of blocks
                    // listed by any vehicle or driver duty of the schedule, and duplicate ids are
                    // harmless since only Contains is used.
                    IEnumerable<int> usedWorkBlocksIds = schedule.VehicleDuties.SelectMany(vehicleDuty => vehicleDuty.WorkBlocks, (vehicleDuty, workBlock) => workBlock.Id);
                    List<int> usedWorkBlocksIdsList = usedWorkBlocksIds.ToList();
                    // Example: the schedule has blocks 1, 2 and 3, a vehicle duty lists 1 and a
                    // driver duty lists 3; the id list is {1, 3}, so only block 2 is queued below.
                    usedWorkBlocksIdsList.AddRange(schedule.DriverDuties.SelectMany(driverDuty => driverDuty.WorkBlocks, (driverDuty, workBlock) => workBlock.Id));

                    // Like CheckAddWorkBlock, this path skips blocks already queued, so a block is
                    // queued once even when several duties of one schedule change.
                    foreach (WorkBlock workBlockToRemove in schedule.WorkBlocks.Where(workBlock => (!usedWorkBlocksIdsList.Contains(workBlock.Id))))
                    {
                        if (!workBlocksToRemove.Contains(workBlockToRemove))
                        {
                            workBlocksToRemove.Add(workBlockToRemove);
                        }
                    }
                }
            }
            foreach (WorkBlock workBlockToRemove in workBlocksToRemove)
            {
                // Each queued block is removed through its own parent schedule, which may differ
                // from block to block.
                Schedule.Schedule schedule = (Schedule.Schedule)workBlockToRemove.Parent;
                schedule.RemoveWorkBlock(workBlockToRemove);
            }
            // The base confirmation runs only after the unused blocks are removed, and it receives
            // the history flag unchanged.
            base.OnBeforeConfirm(isToSaveHistory);
        }

        /// <summary>
        /// Queues a block only when it has no driver duties and no vehicle duties and is not
        /// already queued, so a block reached both through its schedule and through its own change
        /// is removed once.
        /// </summary>
        private static void CheckAddWorkBlock(WorkBlock workBlock, ICollection<WorkBlock> workBlocksToRemove)
        {
            if ((workBlock.GetCount("DriverDuties") == 0)
                        && (workBlock.GetCount("VehicleDuties") == 0)
                        && (!workBlocksToRemove.Contains(workBlock)))
            {
                workBlocksToRemove.Add(workBlock);
            }
        }

        /// <summary>
        /// Applies CheckAddWorkBlock to every work block of the schedule; a schedule with no blocks
        /// adds nothing.
        /// </summary>
        private static void CheckSchedule(ICollection<WorkBlock> workBlocksToRemove, Schedule.Schedule schedule)
        {
            foreach (WorkBlock workBlock in schedule.WorkBlocks)
            {
                CheckAddWorkBlock(workBlock, workBlocksToRemove);
            }
        }
        #endregion 
    }
}
