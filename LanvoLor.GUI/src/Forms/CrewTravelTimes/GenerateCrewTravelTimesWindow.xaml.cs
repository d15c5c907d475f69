/*
 * Inserts crew travel time work blocks into driver duties when the dialog is confirmed. The duties
 * are either every duty in the schedule or the caller's DriverDuties list. GetDutyRuns splits each
 * duty's ordered work blocks into runs separated by gaps. A travel block is then placed between
 * consecutive runs whose nodes differ, either ending at the next run's start or starting at the
 * previous run's end, as the duty type's setting says. For the StartEndValid setting both
 * placements are tried, GlWorld's CancelChanges and ConfirmChanges undo or commit each attempt,
 * and the one with fewer validation errors is kept.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Help;

namespace LanvoLor.GUI.Forms.CrewTravelTimes
{
    public partial class GenerateCrewTravelTimesWindow : Window
    {
        /// <summary>
        /// Supplies the document, its schedule and the GlWorld change handling (ConfirmChanges and
        /// CancelChanges) used while inserting blocks.
        /// </summary>
        private readonly GlElements _glElements;

        private bool _isReadOnly;

        /// <summary>
        /// The setter also updates the buttons: read-only hides OK and relabels Cancel as Close,
        /// using text from the application resources.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                if (_isReadOnly)
                {
                    btnOk.Visibility = Visibility.Hidden;
                    btnCancel.Content = Application.Current.Resources["btnClose"].ToString();
                }
                else
                {
                    btnCancel.Content = Application.Current.Resources["btnCancel"].ToString();
                    btnOk.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Has no field of its own; the visibility of the notes label holds the flag. When it is
        /// true, OK processes every schedule duty and ignores DriverDuties.
        /// </summary>
        public bool IsAllDriverDuties
        {
            get { return lblAllDriverDutiesNotes.Visibility == Visibility.Visible; }
            set { lblAllDriverDutiesNotes.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Read only when IsAllDriverDuties is false; if it is also null, OK changes nothing but
        /// still closes the dialog with a true result.
        /// </summary>
        public List<DriverDuty> DriverDuties { get; set; }

        private bool _isCreated;

        public GenerateCrewTravelTimesWindow(GlElements glElements)
        {
            _glElements = glElements;

            InitializeComponent();

            GLHelp.SetGLHelp(this, GLHelp.PageType.CrewTravelTimes);

            // Running the setter here gives the Cancel button its resource label from the start.
            IsReadOnly = false;
            _isCreated = false;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
                _isCreated = true;
        }

        private void WindowContentRendered(object sender, EventArgs e)
        {
        }

        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves keyboard focus to the OK button before any duty is processed, so the
                // previously focused control loses focus first.
                btnOk.Focus();

                IEnumerable<DriverDuty> lsDriverDuties = null;
                if (IsAllDriverDuties)
                    lsDriverDuties = _glElements.GlWorld.GlDocument.Schedule.DriverDuties;
                else if (DriverDuties != null)
                    lsDriverDuties = DriverDuties;

                if (lsDriverDuties != null)
                {
                    foreach (DriverDuty driverDuty in lsDriverDuties)
                    {
                        DriverDutyType driverDutyType = driverDuty.DriverDutyType;
                        // The duty type stores the setting as an int, so each case casts the enum
                        // for the comparison.
                        switch(driverDutyType.AssignmentOfCrewTravelTimes)
                        {
                        case (int)AssignmentOfCrewTravelTimes.InTheBeginning:
                            InsertInTheBeginning(driverDuty);
                            // Commits after each duty, so each duty's insertions are confirmed
                            // separately.
                            _glElements.GlWorld.ConfirmChanges();
                            break;

                        case (int)AssignmentOfCrewTravelTimes.InTheEnd:
                            InsertInTheEnd(driverDuty);
                            _glElements.GlWorld.ConfirmChanges();
                            break;

                        // Example: the beginning placement gives 2 errors. If the end placement
                        // gives 1 error, it is kept. If it gives 2 or more, it is cancelled and
                        // the beginning placement is inserted again, so ties favour the beginning.
                        case (int)AssignmentOfCrewTravelTimes.StartEndValid:
                            InsertInTheBeginning(driverDuty);
                            // One validator is created and used for both counts so the two results
                            // can be compared.
                            var scheduleValidation = new DynamicVisualValidation(Application.Current.Resources, _glElements.GlWorld.GlDocument);
                            int numErrorsBefore = scheduleValidation.ValidateDriverDuty(driverDuty);
                            // Discards the beginning insertion, so the end placement is measured
                            // on the duty without it.
                            _glElements.GlWorld.CancelChanges();

                            InsertInTheEnd(driverDuty);
                            int numErrorsAfter = scheduleValidation.ValidateDriverDuty(driverDuty);
                            if (numErrorsAfter >= numErrorsBefore)
                            {
                                _glElements.GlWorld.CancelChanges();
                                InsertInTheBeginning(driverDuty);
                            }
                            _glElements.GlWorld.ConfirmChanges();
                            break;

                        // DoNotSet and any unrecognised value leave the duty untouched.
                        case (int)AssignmentOfCrewTravelTimes.DoNotSet:
                        default:
                            break;
                        }
                    }
                }

                // Reached only if no exception occurs. On an exception the error is shown and the
                // window stays open, while duties already confirmed keep their blocks.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// For each pair of consecutive runs, a travel block is created from the earlier run's end
        /// node to the later run's start node and timed to end exactly when the later run starts.
        /// Example: the next run starts at 480 and the travel time is 15, so the block covers 465
        /// to 480.
        /// </summary>
        private void InsertInTheBeginning(DriverDuty driverDuty)
        {
            List<DutyRun> lsDutyRuns = GetDutyRuns(driverDuty, rbApplyToAll.IsChecked);
            Schedule schedule = _glElements.GlWorld.GlDocument.Schedule;

            // Starts at 1 because each run is paired with its predecessor; fewer than two runs
            // means no block is created.
            for (int i = 1; i < lsDutyRuns.Count; i++)
            {
                DutyRun dutyRun = lsDutyRuns[i];
                DutyRun prevDutyRun = lsDutyRuns[i - 1];

                if (dutyRun.StartNode != prevDutyRun.EndNode)
                {
                    int timeValue = prevDutyRun.EndNode.GetCrewTravelTime(dutyRun.StartNode);
                    // A travel time of zero or less yields no block.
                    if (timeValue > 0)
                    {
                        WorkBlock workBlock = schedule.CreateWorkBlock();
                        workBlock.IsCrewTravelTime = true;
                        workBlock.StartNode = prevDutyRun.EndNode;
                        workBlock.EndNode = dutyRun.StartNode;
                        workBlock.StartTime = (dutyRun.StartTime - timeValue);
                        workBlock.EndTime = dutyRun.StartTime;

                        // The candidate is checked against the duty before it is added; a block
                        // with any validation error is dropped without notice.
                        var errors = DutiesValidationEngine.GetDriverDutyValidation(driverDuty, workBlock);
                        if (errors.Count == 0)
                            driverDuty.AddWorkBlock(workBlock);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same pairing as InsertInTheBeginning, but the block starts when the earlier run
        /// ends. Example: the previous run ends at 600 and the travel time is 20, so the block
        /// covers 600 to 620.
        /// </summary>
        private void InsertInTheEnd(DriverDuty driverDuty)
        {
            List<DutyRun> lsDutyRuns = GetDutyRuns(driverDuty, rbApplyToAll.IsChecked);
            Schedule schedule = _glElements.GlWorld.GlDocument.Schedule;

            for (int i = 1; i < lsDutyRuns.Count; i++)
            {
                DutyRun dutyRun = lsDutyRuns[i];
                DutyRun prevDutyRun = lsDutyRuns[i - 1];

                if (dutyRun.StartNode != prevDutyRun.EndNode)
                {
                    int timeValue = prevDutyRun.EndNode.GetCrewTravelTime(dutyRun.StartNode);
                    if (timeValue > 0)
                    {
                        WorkBlock workBlock = schedule.CreateWorkBlock();
                        workBlock.IsCrewTravelTime = true;
                        workBlock.StartNode = prevDutyRun.EndNode;
                        workBlock.StartTime = prevDutyRun.EndTime;
                        workBlock.EndNode = dutyRun.StartNode;
                        workBlock.StartNode = prevDutyRun.EndNode;
                        workBlock.EndTime = (prevDutyRun.EndTime + timeValue);

                        var errors = DutiesValidationEngine.GetDriverDutyValidation(driverDuty, workBlock);
                        if (errors.Count == 0)
                            driverDuty.AddWorkBlock(workBlock);
                    }
                }
            }
        }

        /// <summary>
        /// A new run starts when the next block begins more than the small-interruption threshold
        /// after the current block ends. Example with threshold 10: blocks 480–540 and 545–600 stay
        /// in one run, because 535 is not later than 540. A block starting at 620 opens a new run,
        /// because 610 is later than 600.
        /// </summary>
        private List<DutyRun> GetDutyRuns(DriverDuty driverDuty, bool? isAllChecked)
        {
            var lsDutyRuns = new List<DutyRun>();

            DriverDutyType driverDutyType = driverDuty.DriverDutyType;

            DynamicVisualValidation sv = new DynamicVisualValidation(Application.Current.Resources, _glElements.GlWorld.GlDocument);

            // A missing parameter gives a threshold of 0, and a parameter without a value falls
            // back to its default. If that default is also null, the lifted comparison below is
            // always false and every block lands in one run.
            ParameterValue paramVal = sv.GetParameterValue("T_MaxDurationSmallInterruption", null);
            double? maxInterruptionTime = (paramVal != null)
                                     ? (paramVal.Value.HasValue ? paramVal.Value : paramVal.Parameter.DefaultValue)
                                     : 0d;

            // Existing travel blocks are removed before the ordered blocks are read, so they
            // neither form runs nor remain beside the regenerated ones. This happens on every
            // call, including each Insert call in the StartEndValid case.
            if (isAllChecked.Value)
                driverDuty.RemoveAllCrewTravelTimes();

            List<WorkBlock> lsWorkBlocks = driverDuty.OrderedWorkBlocks;
            int countBlocks = lsWorkBlocks.Count;
            if (countBlocks > 0)
            {
                WorkBlock fromworkBlock = driverDuty.OrderedWorkBlocks[0];
                var dutyRun = new DutyRun
                {
                    StartTime = (int)fromworkBlock.StartTime,
                    StartNode = fromworkBlock.StartNode
                };

                // A duty with exactly one block produces an empty list, because runs are added
                // only inside this branch.
                if (countBlocks > 1)
                {
                    for (int i = 1; i < countBlocks; i++)
                    {
                        WorkBlock toworkBlock = driverDuty.OrderedWorkBlocks[i];
                        if (toworkBlock.StartTime - maxInterruptionTime > fromworkBlock.EndTime)
                        {
                            // A run whose last block is a crew travel block is not recorded, so
                            // travel blocks already present never act as runs.
                            if (!fromworkBlock.IsCrewTravelTime)
                            {
                                dutyRun.EndTime = (int)fromworkBlock.EndTime;
                                dutyRun.EndNode = fromworkBlock.EndNode;
                                lsDutyRuns.Add(dutyRun);
                            }
                            // The block after the gap opens the next run.
                            dutyRun = new DutyRun
                                          {
                                              StartTime = (int)toworkBlock.StartTime,
                                              StartNode = toworkBlock.StartNode
                                          };
                        }
                        fromworkBlock = toworkBlock;
                    }
                    // Closes the final run, which the loop never reaches a gap for.
                    if (!fromworkBlock.IsCrewTravelTime)
                    {
                        dutyRun.EndTime = (int)fromworkBlock.EndTime;
                        dutyRun.EndNode = fromworkBlock.EndNode;
                        lsDutyRuns.Add(dutyRun);
                    }
                }
            }

            return lsDutyRuns;
        }

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }

    /// <summary>
    /// A stretch of a duty without long gaps. Its times are truncated to int from the block times,
    /// its start node comes from the first block and its end node from the last block.
    /// </summary>
    class DutyRun
    {
        public int StartTime { get; set; }

        public int EndTime { get; set; }

        public Node StartNode { get; set; }

        public Node EndNode { get; set; }
    }
}
