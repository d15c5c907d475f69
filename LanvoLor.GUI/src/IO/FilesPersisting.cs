/*
 * Saves and loads document files that hold two XML payloads in one text: a serialized
 * document-info object and a world element written by the domain layer. SaveFile writes the info
 * with the XML serializer and the world to a ".tmp" sibling file. It then splices the world text
 * in just before the "<GlGlobalParameters" element and rewrites the file. LoadFileData reverses
 * this: it deserializes the info, cuts the world span into a ".tmp" file, and either opens it
 * directly or sends it through ConvertFileVersion when the world's version attribute differs from
 * CurrentFileVersion. Version "1.0.0" is rebuilt element by element into a new world, and "1.0.2"
 * is opened into the existing one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Graphic;
using LanvoLor.Domain.Models;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Managers;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.IO
{
    /// <summary>
    /// Stateless static helpers; the version constant is the only member besides the methods.
    /// </summary>
    public class FilesPersisting
    {
        /// <summary>
        /// Compared on load with the version attribute of the world element; any other value is
        /// handed to ConvertFileVersion instead of being opened directly.
        /// </summary>
        private const string CurrentFileVersion = "1.0.3";

        /// <summary>
        /// The target file is written twice: first with only the serialized info, then with the
        /// merged text when both split markers are found. If either marker is missing, the file
        /// keeps only the info content. Example: info text
        /// "&lt;?xml…?&gt;&lt;GlDocumentInfo&gt;&lt;GlGlobalParameters…" and temp text
        /// "&lt;?xml…?&gt;&lt;world version=…&gt;…&lt;/world&gt;" give
        /// "&lt;?xml…?&gt;&lt;GlDocumentInfo&gt;" + world + CRLF + "&lt;GlGlobalParameters…".
        /// </summary>
        public static void SaveFile(GlDocumentInfo glDocumentInfo, string filePath)
        {
            //Save the document information
            ObjectXMLSerializer<GlDocumentInfo>.Save(glDocumentInfo, filePath);

            //Save the file data
            string tempFilePath = string.Format("{0}.tmp", filePath);
#pragma warning disable 612,618
            // The world goes to its own file so its XML text can be lifted out and spliced into
            // the info XML below.
            DomainUtils.SaveXML(glDocumentInfo.GlWorld, tempFilePath);
#pragma warning restore 612,618

            // Empty means "no merge built"; it stays empty unless both markers are found, and the
            // rewrite at the end is then skipped.
            string fileContent = string.Empty;
            //Merge the information
            using (StreamReader sr = new StreamReader(filePath))
            {
                string saveContent = sr.ReadToEnd();
                using (StreamReader srTemp = new StreamReader(tempFilePath))
                {
                    //world
                    string tempContent = srTemp.ReadToEnd();

                    // The first occurrence of the parameters element is the split point: a holds
                    // everything before it, including the declaration and the opening of the info
                    // element, and b holds the rest.
                    int i = saveContent.IndexOf("<GlGlobalParameters");
                    if (i > -1)
                    {
                        string a = saveContent.Substring(0, i);
                        string b = saveContent.Substring(i);

                        // Starting at "<world" leaves out the temp file's XML declaration, which
                        // would otherwise appear a second time in the middle of the merged
                        // document.
                        int j = tempContent.IndexOf("<world");
                        if (j > -1)
                        {
                            string c = tempContent.Substring(j);

                            //Build the new fileContent
                            fileContent = string.Format("{0}{1}\r\n{2}", a, c, b);
                        }
                    }

                    srTemp.Close();
                }

                sr.Close();
            }

            // Only a successful merge replaces the info-only file written at the start.
            if (fileContent != string.Empty)
            {
                File.WriteAllText(filePath, fileContent);
            }

            //Delete the temporary file
            try
            {
                // A failure here is reported instead of rethrown, so a save whose data is already
                // written does not end in an exception. If an earlier step throws, this line is
                // not reached and the temp file stays on disk.
                File.Delete(tempFilePath); //In case of failure delete the temporary file
            }
            catch (Exception e)
            {
                GistErrors.GenericError(null, e);
            }
        }

        /// <summary>
        /// Same load without progress reporting; the manager argument is null, so every progress
        /// call is skipped.
        /// </summary>
        public static GlDocumentInfo LoadFileData(string filePath, WorldEventHandler worldChanged, out FileStream fileStream)
        {
            return LoadFileData(filePath, worldChanged, out fileStream, null);
        }

        /// <summary>
        /// Returns null when the info cannot be deserialized. The out stream is set to null here
        /// and is not reassigned in this method. Progress moves through three steps: start, world
        /// extracted, and world opened. The change handler is attached only when the load gets to
        /// the end.
        /// </summary>
        public static GlDocumentInfo LoadFileData(string filePath, WorldEventHandler worldChanged, out FileStream fileStream, GraphicManager graphicManager)
        {
            fileStream = null;

            if (graphicManager != null)
            {
                graphicManager.UpdateProgressBar(false, 3, 1);
            }

            //Deserialize from the XML file.
            GlDocumentInfo glDocumentInfo = ObjectXMLSerializer<GlDocumentInfo>.Load(filePath);
            // Returning here happens before any temp file exists, so nothing needs cleanup.
            if (glDocumentInfo == null)
            {
                return null;
            }

            // Start time for the trace line that reports how long the world extraction and open
            // took.
            DateTime before = DateTime.Now;
            // A fresh world replaces whatever deserialization left, so only the world element in
            // the file fills it.
            glDocumentInfo.GlWorld = new GlWorld(false);

            //Open the file data
            string fileVersion = string.Empty;
            string tempFilePath = string.Format("{0}.tmp", filePath);
            using (StreamReader sr = new StreamReader(filePath))
            {
                //Extract the file data
                string fileContent = sr.ReadToEnd();
                // The file must contain a world element whose first attribute is version, written
                // exactly as `<world version="`; the offsets below rely on that layout.
                int s = fileContent.IndexOf("<world");
                // The prefix is 16 characters long. Example: for `<world version="1.0.3">` at s =
                // 0, a = 16, the closing quote is at 21, and the version read is the 5 characters
                // "1.0.3".
                int a = s + "<world version=\"".Length;
                fileVersion = fileContent.Substring(a, fileContent.IndexOf("\"", a) - a);
                // The 8 added to the length on the next line covers the 8 characters of
                // "</world>", so the closing tag is included in the extracted span.
                int e = fileContent.IndexOf("</world>");
                // A new XML declaration is prepended because the world text spliced in on save
                // carries none.
                string c = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?>{0}\r\n", fileContent.Substring(s, e - s + 8));

                //Create a temporary file to open
                File.WriteAllText(tempFilePath, c);

                sr.Close();
            }

            if (graphicManager != null)
            {
                graphicManager.UpdateProgressBar(false, 3, 2);
            }

            try
            {
                // Any version string other than the current one goes to the converter, including
                // unknown ones.
                if (fileVersion != CurrentFileVersion)
                {
                    // A null result leaves glDocumentInfo.GlWorld as it is. For 1.0.2 the
                    // converter has already opened the data into it; for unknown versions it stays
                    // the empty world created above.
                    GlWorld worldConverted = ConvertFileVersion(fileVersion, CurrentFileVersion, tempFilePath, glDocumentInfo.GlWorld);
                    if (worldConverted != null)
                    {
                        glDocumentInfo.GlWorld = worldConverted;
                    }
                }
                else
                {
                    // Current-version files open straight into the world created above.
                    DomainUtils.OpenXML(glDocumentInfo.GlWorld, tempFilePath);

                    foreach (Trip t in glDocumentInfo.GlWorld.GlDocument.Schedule.Trips)
                    {
                        foreach (PassingTime p in t.PassingTimes)
                        {
                            if (p.Time != null)
                            {
                                // Rounds each passing time to the nearest multiple of 60 using
                                // Math.Round's default to-even midpoint rule. Examples: 125 → 2.08
                                // → 2 → 120; 150 → 2.5 → 2 → 120; 210 → 3.5 → 4 → 240. The 1.0.2
                                // conversion path does not apply this rounding.
                                p.Time = (Convert.ToInt32(Math.Round(Convert.ToDouble(p.Time) / 60) * 60));
                            }
                        }
                    }
                }
            }
            finally
            {
                // The temp file is removed even when opening or converting throws; that exception
                // still propagates after cleanup.
                try
                {
                    File.Delete(tempFilePath); //In case of failure delete the temporary file
                }
                catch (Exception e)
                {
                    GistErrors.GenericError(null, e);
                }
            }

            Trace.WriteLine(string.Format("Field Values OpenXML:{0}", DateTime.Now - before));

            if (graphicManager != null)
            {
                graphicManager.UpdateProgressBar(false, 3, 3);
            }

            // The handler is attached to whichever world ends up in the info object, converted or
            // opened in place.
            glDocumentInfo.GlWorld.BeforeConfirm += worldChanged;

            return glDocumentInfo;
        }

        /// <summary>
        /// Returns a newly built world only for "1.0.0". For 1.0.2 to 1.0.3 it fills the given
        /// world in place and returns null, and for any other pair it returns null without reading
        /// the file.
        /// </summary>
        private static GlWorld ConvertFileVersion(string previousFileVersion, string currentFileVersion, string filePath, GlWorld glWorld)
        {
            //Converts an Xml Schema 1.0.0 to 1.0.2
            DomainWorld oldWorld = null;
            GlModel100 oldModel = null;

            // The 1.0.0 branch builds an old-schema world on GlModel100 so the file can be read
            // with its original element definitions.
            if (previousFileVersion == "1.0.0")
            {
                //model version
                oldModel = new GlModel100();

                //world version
                oldWorld = new DomainWorld(oldModel);
            }
            else if (previousFileVersion == "1.0.2" && currentFileVersion == "1.0.3")
            {
                // The 1.0.2 data is loaded into the caller's world; returning null tells the
                // caller to keep that world.
                DomainUtils.OpenXML(glWorld, filePath);
                return null;
            }
            else
            {
                // Unsupported versions leave the caller's world empty.
                return null;
            }

            // The old file is read into the generic old-schema world, which is then queried by
            // element type name below.
            DomainUtils.OpenXML(oldWorld, filePath, null, true);

            GlWorld world = new GlWorld(true);

            // Fills the new world from the old one, then confirms the changes before it is
            // returned.
            ConvertWorld100To102(oldWorld, world);
            world.ConfirmChanges();
            return world;
        }

        /// <summary>
        /// Copies every old element into the new world under its old key, so references can be
        /// resolved by the same key. The order is required because lookups such as GetNode,
        /// GetPath, GetVehicleType, GetTrip, GetWorkBlock and GetParameterByName only find elements
        /// already added. Nodes come before paths and trips, vehicle types before trips, trips
        /// before work blocks, work blocks before duties, and config parameters before driver duty
        /// types.
        /// </summary>
        private static void ConvertWorld100To102(DomainWorld oldWorld, GlWorld currentWorld)
        {
            //Network
            LanvoLor.Domain.Network.Network modelNetwork = currentWorld.GlDocument.Network;

            //Nodes
            IEnumerable<IDomainElement> oldNodes = oldWorld.GetElements("Node");
            // First pass over nodes only creates them with their information points, so the crew
            // travel times in the second pass can refer to any node.
            foreach (IDomainElement n in oldNodes)
            {
                Node modelNode = (Node)currentWorld.NewElement(n.GetKey());

                modelNode.Name = n.Get<string>("Name");
                modelNode.ShortName = n.Get<string>("ShortName");
                modelNode.Latitude = n.Get<decimal?>("Latitude");
                modelNode.Longitude = n.Get<decimal?>("Longitude");
                modelNode.IsDepot = n.Get<bool>("IsDepot");
                modelNode.IsReliefPoint = n.Get<bool>("IsReliefPoint");
                modelNode.MaxStopTime = n.Get<int?>("MaxStopTime");
                // The old NodeCapacity field maps to VehiclesCapacity.
                modelNode.VehiclesCapacity = n.Get<int?>("NodeCapacity");

                //Information Points
                foreach (IElement ip in n.GetList("InformationPoints"))
                {
                    InformationPoint modelIP = (InformationPoint)currentWorld.NewElement(ip.GetKey());
                    modelIP.Description = ip.Get<string>("Description");
                    modelIP.Time = ip.Get<int?>("Time");
                    modelIP.Hour = ip.Get<int>("Hour");
                    modelIP.Min = ip.Get<int>("Min");

                    modelNode.AddInformationPoint(modelIP);
                }

                modelNetwork.AddNode(modelNode);
            }

            //Crew Travel Times
            foreach (IDomainElement n in oldNodes)
            {
                // Second pass: all nodes now exist, so a crew travel time can point to a node
                // listed later than its owner.
                Node modelNode = modelNetwork.GetNode(n.GetKey());

                foreach (IElement ctt in n.GetList("CrewTravelTimes"))
                {
                    CrewTravelTime modelCTT = (CrewTravelTime)currentWorld.NewElement(ctt.GetKey());

                    // Each old crew travel time must reference a node; a missing reference would
                    // fail on GetKey.
                    modelCTT.Node = modelNetwork.GetNode(ctt.Get<DomainElement>("Node").GetKey());
                    modelCTT.Duration = ctt.Get<int?>("Duration");

                    modelNode.AddCrewTravelTime(modelCTT);
                }
            }

            //Paths
            IEnumerable<IDomainElement> oldPaths = oldWorld.GetElements("Path");
            foreach (IDomainElement p in oldPaths)
            {
                LanvoLor.Domain.Network.Path modelPath = (LanvoLor.Domain.Network.Path)currentWorld.NewElement(p.GetKey());

                modelPath.IsEmpty = p.Get<bool>("IsEmpty");

                //Path's nodes
                foreach (IElement pn in p.GetList("PathNodes"))
                {
                    // Path nodes are resolved against nodes added in the first pass, keeping their
                    // old keys.
                    PathNode modelPN = (PathNode)currentWorld.NewElement(pn.GetKey());

                    DomainElement node = pn.Get<DomainElement>("Node");
                    Node modelNode = modelNetwork.GetNode(node.GetKey());

                    modelPN.Node = modelNode;
                    modelPN.Duration = pn.Get<int?>("Duration");
                    modelPN.Distance = pn.Get<int?>("Distance");

                    modelPath.AddPathNode(modelPN);
                }

                modelNetwork.AddPath(modelPath);
            }

            //Lines
            IEnumerable<IDomainElement> oldLines = oldWorld.GetElements("Line");
            foreach (IDomainElement l in oldLines)
            {
                Line modelLine = (Line)currentWorld.NewElement(l.GetKey());

                modelLine.Name = l.Get<string>("Name");
                modelLine.Color = l.Get<System.Windows.Media.SolidColorBrush>("Color");

                foreach (IElement lp in l.GetList("LinePaths"))
                {
                    // Line paths need their paths already in the network, which the loop above
                    // guarantees.
                    LinePath modelLP = (LinePath)currentWorld.NewElement(lp.GetKey());

                    DomainElement path = lp.Get<DomainElement>("Path");
                    LanvoLor.Domain.Network.Path modelPath = modelNetwork.GetPath(path.GetKey());

                    modelLP.Path = modelPath;
                    modelLP.Orientation = lp.Get<int>("Orientation");

                    modelLine.AddLinePath(modelLP);
                }

                modelNetwork.AddLine(modelLine);
            }

            //VehicleTypes
            IEnumerable<IDomainElement> oldVehicleTypes = oldWorld.GetElements("VehicleType");
            foreach (IDomainElement vt in oldVehicleTypes)
            {
                VehicleType modelVT = (VehicleType)currentWorld.NewElement(vt.GetKey());

                modelVT.Name = vt.Get<string>("Name");
                modelVT.Autonomy = vt.Get<int>("Autonomy");
                modelVT.Cost = vt.Get<int>("Cost");

                modelNetwork.AddVehicleType(modelVT);
            }

            //Schedule
            Schedule modelSchedule = currentWorld.GlDocument.Schedule;

            //Trips
            IEnumerable<IDomainElement> oldTrips = oldWorld.GetElements("Trip");
            foreach (IDomainElement t in oldTrips)
            {
                Trip modelTrip = (Trip)currentWorld.NewElement(t.GetKey());

                modelTrip.IsEmpty = t.Get<bool>("IsEmpty");
                modelTrip.Orientation = t.Get<int>("Orientation");

                // A trip's line is optional and left unset when absent; its path is read without a
                // null check, so every old trip must have one.
                DomainElement line = t.Get<DomainElement>("Line");
                if (line != null)
                {
                    modelTrip.Line = modelNetwork.GetLine(line.GetKey());
                }
                DomainElement path = t.Get<DomainElement>("Path");
                modelTrip.Path = modelNetwork.GetPath(path.GetKey());

                modelTrip.IsGenerated = t.Get<bool>("IsGenerated");

                //Passing Times
                foreach (IElement pt in t.GetList("PassingTimes"))
                {
                    PassingTime modelPT = (PassingTime)currentWorld.NewElement(pt.GetKey());

                    DomainElement node = pt.Get<DomainElement>("Node");
                    int? time = pt.Get<int?>("Time");
                    if (time != null)
                    {
                        // Same rounding to whole minutes as on the current-version load path: for
                        // example, 3 599 becomes 59.98, then 60, then 3 600.
                        modelPT.Time = Convert.ToInt32(Math.Round(Convert.ToDouble(time) / 60) * 60);
                    }
                    else
                    {
                        modelPT.Time = null;
                    }
                    modelPT.Node = modelNetwork.GetNode(node.GetKey());
                    modelPT.IsUsed = pt.Get<bool>("IsUsed");
                    modelPT.IsReliefPoint = pt.Get<bool>("IsReliefPonint");

                    modelTrip.AddPassingTime(modelPT);
                }

                //Allowed Vehicle Types
                foreach (IElement vt in t.GetCollection("AllowedVehicleTypes"))
                {
                    // Allowed and denied vehicle types are shared network elements looked up by
                    // key, not new elements.
                    modelTrip.AddAllowedVehicleType(modelNetwork.GetVehicleType(vt.GetKey()));
                }

                //Denied Vehicle Types
                foreach (IElement vt in t.GetCollection("DeniedVehicleTypes"))
                {
                    modelTrip.AddDeniedVehicleType(modelNetwork.GetVehicleType(vt.GetKey()));
                }

                modelSchedule.AddTrip(modelTrip);
            }

            //WorkBlocks
            IEnumerable<IDomainElement> oldWorkBlocks = oldWorld.GetElements("WorkBlock");
            foreach (IDomainElement wb in oldWorkBlocks)
            {
                // Work blocks link to trips already in the schedule; each old start and end node
                // reference must be present.
                WorkBlock modelWB = (WorkBlock)currentWorld.NewElement(wb.GetKey());

                modelWB.StartNode = modelNetwork.GetNode(wb.Get<DomainElement>("StartNode").GetKey());
                modelWB.EndNode = modelNetwork.GetNode(wb.Get<DomainElement>("EndNode").GetKey());
                modelWB.StartTime = wb.Get<int?>("StartTime");
                modelWB.EndTime = wb.Get<int?>("EndTime");
                modelWB.IsCrewTravelTime = wb.Get<bool>("IsCrewTravelTime");
                modelWB.IsActive = wb.Get<bool>("IsActive");

                ICollection<IElement> trips = wb.GetCollection("Trips");
                foreach (IElement t in trips)
                {
                    modelWB.AddTrip(modelSchedule.GetTrip(t.GetKey()));
                }

                modelSchedule.AddWorkBlock(modelWB);
            }

            //VehicleDuty
            IEnumerable<IDomainElement> oldVehicleDuties = oldWorld.GetElements("VehicleDuty");
            foreach (IDomainElement vd in oldVehicleDuties)
            {
                // Vehicle duties reuse work blocks created above, resolved by key.
                VehicleDuty modelVD = (VehicleDuty)currentWorld.NewElement(vd.GetKey());

                modelVD.Name = vd.Get<string>("Name");
                modelVD.Color = vd.Get<System.Windows.Media.SolidColorBrush>("Color");

                ICollection<IElement> workBlocks = vd.GetCollection("WorkBlocks");
                foreach (IElement wb in workBlocks)
                {
                    modelVD.AddWorkBlock(modelSchedule.GetWorkBlock(wb.GetKey()));
                }

                modelSchedule.AddVehicleDuty(modelVD);
            }

            //Config
            LanvoLor.Domain.Config.Config modelConfig = currentWorld.GlDocument.Config;

            //Base Parameters
            MainWindowClass.SetBaseParameters(currentWorld, false);

            //Others Parameters
            IEnumerable<IDomainElement> oldParameters = oldWorld.GetElements("Parameter");
            // Base parameters were already created by SetBaseParameters just above, so old entries
            // flagged IsBaseParameter are not copied into the config.
            foreach (IDomainElement p in oldParameters)
            {
                Parameter modelParameter = (Parameter)currentWorld.NewElement(p.GetKey());

                bool isBaseParameter = p.Get<bool>("IsBaseParameter"); //All base parameters loaded before

                if (!isBaseParameter)
                {
                    modelParameter.Name = p.Get<string>("Name");
                    modelParameter.Title = p.Get<string>("Title");
                    modelParameter.Description = p.Get<string>("Description");
                    modelParameter.UseType = p.Get<int?>("UseType");
                    modelParameter.Dimension = p.Get<int?>("Dimension");

                    IElement dimensionParameter = p.GetElement("DimensionParameter");
                    if (dimensionParameter != null)
                    {
                        // Dimension parameters are matched by name, not key. The lookup only finds
                        // base parameters or parameters added earlier in this loop.
                        modelParameter.DimensionParameter = modelConfig.GetParameterByName(dimensionParameter.Get<string>("Name"));
                    }

                    modelParameter.DimensionParameterDelta = p.Get<int?>("DimensionParameterDelta");
                    modelParameter.Min = p.Get<double?>("Min");
                    modelParameter.Max = p.Get<double?>("Max");
                    modelParameter.DefaultValue = p.Get<double?>("DefaultValue");
                    modelParameter.Procedure = p.Get<string>("Procedure");
                    modelParameter.Scope = p.Get<int?>("Scope");
                    modelParameter.IsTime = p.Get<bool>("IsTime");
                    modelParameter.IsBaseParameter = false;
                    modelParameter.Message = p.Get<string>("Message");
                    modelParameter.Notes = p.Get<string>("Notes");

                    modelConfig.AddParameter(modelParameter);
                }
            }
            // The returned list is used by position: entries 0, 1 and 2 receive the old
            // AssignmentOfCrewTravelTimes, MealsToValidate and Depots fields, so it needs at least
            // three entries.
            List<Parameter> modelAssignmentOfCrewTravelTimesParameters = MainWindowClass.CreateDriverDutyTypeEnumerators(modelConfig);

            //DriverDutyType
            IEnumerable<IDomainElement> oldDriverDutyType = oldWorld.GetElements("DriverDutyType");
            foreach (IDomainElement ddt in oldDriverDutyType)
            {
                DriverDutyType modelDDT = (DriverDutyType)currentWorld.NewElement(ddt.GetKey());

                modelDDT.Name = ddt.Get<string>("Name");
                modelSchedule.AddDriverDutyType(modelDDT);

                //Parameters
                IList<IElement> pvs = ddt.GetList("ParametersValues");
                foreach (IElement pv in pvs)
                {
                    // These values come from the duty type's own factory instead of NewElement, so
                    // they do not keep the old keys; the parameter is resolved by name.
                    ParameterValue modelPV = modelDDT.CreateParameterValue();
                    modelPV.Value = pv.Get<double?>("Value");
                    modelPV.Index = pv.Get<int?>("Index");
                    modelPV.Parameter = modelConfig.GetParameterByName(pv.Get<DomainElement>("Parameter").Get<string>("Name"));
                }

                int assignmentOfCrewTravelTimes = ddt.Get<int>("AssignmentOfCrewTravelTimes");

                // The three old integer fields of a duty type become parameter values with no
                // index.
                ParameterValue patv = modelDDT.CreateParameterValue();
                patv.Value = assignmentOfCrewTravelTimes;
                patv.Index = null;
                patv.Parameter = modelAssignmentOfCrewTravelTimesParameters[0];

                int mealsToValidate = ddt.Get<int>("MealsToValidate");

                ParameterValue pmtv = modelDDT.CreateParameterValue();
                pmtv.Value = mealsToValidate;
                pmtv.Index = null;
                pmtv.Parameter = modelAssignmentOfCrewTravelTimesParameters[1];

                int depots = ddt.Get<int>("Depots");

                ParameterValue pdtv = modelDDT.CreateParameterValue();
                pdtv.Value = depots;
                pdtv.Index = null;
                pdtv.Parameter = modelAssignmentOfCrewTravelTimesParameters[2];
            }

            //DriverDuty
            IEnumerable<IDomainElement> oldDriverDuty = oldWorld.GetElements("DriverDuty");
            foreach (IDomainElement dd in oldDriverDuty)
            {
                DriverDuty modelDD = (DriverDuty)currentWorld.NewElement(dd.GetKey());

                modelDD.Name = dd.Get<string>("Name");
                modelDD.Color = dd.Get<System.Windows.Media.SolidColorBrush>("Color");

                //Work Blocks
                ICollection<IElement> workBlocks = dd.GetCollection("WorkBlocks");
                foreach (IElement wb in workBlocks)
                {
                    modelDD.AddWorkBlock(modelSchedule.GetWorkBlock(wb.GetKey()));
                }

                // The duty type must exist in the schedule, which the driver duty type loop above
                // ensures; an old duty without a type reference would fail on GetKey.
                modelDD.DriverDutyType = modelSchedule.GetDriverDutyType(dd.Get<DomainElement>("DriverDutyType").GetKey());

                //Parameter Values
                IList<IElement> parameterValues = dd.GetList("ParametersValues");
                foreach (IElement pv in parameterValues)
                {
                    // Unlike the duty type values, these keep their old keys and are added to the
                    // duty explicitly.
                    ParameterValue modelPV = (ParameterValue)currentWorld.NewElement(pv.GetKey());
                    modelPV.Value = pv.Get<double?>("Value");
                    modelPV.Index = pv.Get<int?>("Index");
                    modelPV.Parameter = modelConfig.GetParameterByName(pv.Get<DomainElement>("Parameter").Get<string>("Name"));

                    modelDD.AddParameterValue(modelPV);
                }

                modelSchedule.AddDriverDuty(modelDD);
            }

            //Schedule Parameters
            IDomainElement oldSchedule = oldWorld.GetElement("Schedule:1");
            // The old world must contain "Schedule:1"; its parameter values are copied onto the
            // new schedule's existing values.
            IList<IElement> oldParametersValues = oldSchedule.GetList("ParametersValues");
            // Each old value goes to the first model value whose parameter has the same name. Old
            // values without a parameter or without a match are skipped, and model values that get
            // no match keep their current values.
            foreach (IElement pv in oldParametersValues)
            {
                DomainElement parameter = pv.Get<DomainElement>("Parameter");
                if (parameter != null)
                {
                    string parameterName = parameter.Get<string>("Name");

                    //Finds in the Model's ParametersValues
                    foreach (ParameterValue pmv in modelSchedule.ParametersValues)
                    {
                        if (pmv.Parameter != null && pmv.Parameter.Name == parameterName)
                        {
                            pmv.Value = pv.Get<double?>("Value");
                            pmv.Index = pv.Get<int?>("Index");
                            break;
                        }
                    }
                }
            }

            //Graphic
            Graphic modelGraphic = currentWorld.GlDocument.Graphic;

            // The graphic element is optional; without it the new graphic settings are left as
            // created.
            IDomainElement oldGraphic = oldWorld.GetElement("Graphic:1");
            if (oldGraphic != null)
            {
                modelGraphic.IsTripsControlExpanded = oldGraphic.Get<bool>("IsTripsControlExpanded");
                modelGraphic.TripsControlHeight = oldGraphic.Get<double>("TripsControlHeight");

                IList<IElement> oldTripsNodeHeights = oldGraphic.GetList("TripsNodeHeights");
                foreach (IElement tnh in oldTripsNodeHeights)
                {
                    // Trip node heights, driver duty level heights and vehicle duty level heights
                    // are each copied as new level-height elements under their old keys.
                    LevelHeight modelTnh = (LevelHeight)currentWorld.NewElement(tnh.GetKey());

                    modelTnh.LevelId = tnh.Get<int>("LevelId");
                    modelTnh.Value = tnh.Get<double>("Value");

                    modelGraphic.AddTripsNodeHeight(modelTnh);
                }

                modelGraphic.IsDriverDutyControlExpanded = oldGraphic.Get<bool>("IsDriverDutyControlExpanded");
                modelGraphic.DriverDutyControlHeight = oldGraphic.Get<double>("DriverDutyControlHeight");

                IList<IElement> oldDriverDutiesLevelsHeights = oldGraphic.GetList("DriverDutiesLevelsHeights");
                foreach (IElement ddlh in oldDriverDutiesLevelsHeights)
                {
                    // Driver duty level heights keep their level ids and values unchanged.
                    LevelHeight modelDdlh = (LevelHeight)currentWorld.NewElement(ddlh.GetKey());

                    modelDdlh.LevelId = ddlh.Get<int>("LevelId");
                    modelDdlh.Value = ddlh.Get<double>("Value");

                    modelGraphic.AddDriverDutyLevelHeight(modelDdlh);
                }

                modelGraphic.IsVehicleDutyControlExpanded = oldGraphic.Get<bool>("IsVehicleDutyControlExpanded");
                modelGraphic.VehicleDutyControlHeight = oldGraphic.Get<double>("VehicleDutyControlHeight");

                IList<IElement> oldVehicleDutiesLevelsHeights = oldGraphic.GetList("VehicleDutiesLevelsHeights");
                foreach (IElement vdlh in oldVehicleDutiesLevelsHeights)
                {
                    // Vehicle duty level heights keep their level ids and values unchanged.
                    LevelHeight modelVdlh = (LevelHeight)currentWorld.NewElement(vdlh.GetKey());

                    modelVdlh.LevelId = vdlh.Get<int>("LevelId");
                    modelVdlh.Value = vdlh.Get<double>("Value");

                    modelGraphic.AddVehicleDutyLevelHeight(modelVdlh);
                }
            }
        }
    }
}
