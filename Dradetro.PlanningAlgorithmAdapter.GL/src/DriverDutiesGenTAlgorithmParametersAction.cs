/*
 * Supports an edit-then-commit cycle for a DriverDutiesGenTAlgorithmParameters object.
 * EditParameters remembers the caller's object and returns a separate working instance built by
 * CopyParameters, so edits made on that instance leave the caller's object as it was.
 * UpdateParameters later writes each copied property of the working instance back onto the
 * remembered object, one assignment per property, and returns it; if it is never called, the edits
 * are dropped. CreateParameters is a separate entry point that returns a fresh default object and
 * touches neither stored field. The two stored fields are the only shared state, so EditParameters
 * must run before UpdateParameters on the same instance.
 */
using System;
using Dradetro.PlanningAlgorithmIntegration.Base;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    /// <summary>
    /// One instance serves one edit session at a time: a second EditParameters call replaces both
    /// stored references, and a later UpdateParameters then commits only to the second original.
    /// </summary>
    public class DriverDutiesGenTAlgorithmParametersAction
    {
        /// <summary>
        /// The caller's own object, kept so UpdateParameters can write into it; it stays null on a
        /// fresh instance until EditParameters runs. Because it is public it can also be read or
        /// replaced from outside, and UpdateParameters writes into whatever it holds at that
        /// moment.
        /// </summary>
        public DriverDutiesGenTAlgorithmParameters _originalParameters;
        /// <summary>
        /// The working instance returned by EditParameters, whose values UpdateParameters reads;
        /// changes made on any other instance are not committed.
        /// </summary>
        public DriverDutiesGenTAlgorithmParameters _copyParameters;

        /// <summary>
        /// Create a DriverDutiesGenTAlgorithmParametersAction Object
        /// </summary>
        public DriverDutiesGenTAlgorithmParametersAction()
        {
        }

        /// <summary>
        /// Method used to create a copy of the driver duties algorithm parameters object passed as parameter
        /// The copy is used by graphical interface
        /// </summary>
        public DriverDutiesGenTAlgorithmParameters EditParameters(DriverDutiesGenTAlgorithmParameters parameters)
        {
            // Stored before copying so UpdateParameters later targets this exact object; a null
            // argument is stored as is, and CopyParameters then throws NullReferenceException on
            // its first property read.
            _originalParameters = parameters;
            _copyParameters = CopyParameters(parameters);
            // The returned reference and the stored field are the same object, so edits made
            // through the return value are exactly what UpdateParameters reads back.
            return _copyParameters;
        }

        /// <summary>
        /// Method used to create an Parameters object
        /// Used when there is no parameters object to edit 
        /// </summary>
        public DriverDutiesGenTAlgorithmParameters CreateParameters()
        {
            // Returns a new instance with constructor defaults and leaves _originalParameters and
            // _copyParameters untouched. Calling UpdateParameters after only this method therefore
            // throws NullReferenceException on a fresh instance, or commits to an earlier
            // session's objects if EditParameters ran before.
            return new DriverDutiesGenTAlgorithmParameters();
        }

        /// <summary>
        /// Copy Parameters
        /// </summary>
        internal DriverDutiesGenTAlgorithmParameters CopyParameters(DriverDutiesGenTAlgorithmParameters parameters)
        {
            // Builds the copy with an object initializer: the parameterless constructor runs
            // first, then each listed property is set from the source. A property left out of this
            // list keeps the constructor's value in the copy and also does not round-trip through
            // UpdateParameters, so a new property must be added here and there together. Values
            // are assigned as they are, and no object they contain is cloned in this method.
            return new DriverDutiesGenTAlgorithmParameters()
            {
                DDAGenerations = parameters.DDAGenerations,
                DDARuns = parameters.DDARuns,
                DDASeed = parameters.DDASeed,
                DDAAggregatedModelIsActive = parameters.DDAAggregatedModelIsActive,
                DDANonDominatedSolutionsModelIsActive = parameters.DDANonDominatedSolutionsModelIsActive,
                DDAallowOvercoversIsActive = parameters.DDAallowOvercoversIsActive,
                DDAOvProbability = parameters.DDAOvProbability,
                DDAOvMaxIndDur = parameters.DDAOvMaxIndDur,
                DDAOvMaxTotalDur = parameters.DDAOvMaxTotalDur,
                DDAOvMaxNumber = parameters.DDAOvMaxNumber,
                DDAPopulationDimension = parameters.DDAPopulationDimension,
                DDAIndividualsPerRunPerc = parameters.DDAIndividualsPerRunPerc,
                DDAElementsExtPopPerc = parameters.DDAElementsExtPopPerc,
                DDATempDecreaseRate = parameters.DDATempDecreaseRate,
                DDAGapBetweenGenerations = parameters.DDAGapBetweenGenerations,
                DDAPopMinDistance = parameters.DDAPopMinDistance,
                DDAPopMinEntropy = parameters.DDAPopMinEntropy,
                DDAGenerationsNoWithConstantTemp = parameters.DDAGenerationsNoWithConstantTemp,
                DDAUnionCrossingProb = parameters.DDAUnionCrossingProb,
                DDATwoPointsCrossingProb = parameters.DDATwoPointsCrossingProb,
                DDASwapCrossingProb = parameters.DDASwapCrossingProb,
                DDAUnionCrossingProbUnit = parameters.DDAUnionCrossingProbUnit,
                DDATwoPointsCrossingProbUnit = parameters.DDATwoPointsCrossingProbUnit,
                DDASwapCrossingProbUnit = parameters.DDASwapCrossingProbUnit,
                DDACrossingProbabilitiesUnits = parameters.DDACrossingProbabilitiesUnits,

                DDAImproveMutationProb = parameters.DDAImproveMutationProb,
                DDADestroyMutationProb = parameters.DDADestroyMutationProb,
                DDADestRateMutationProb = parameters.DDADestRateMutationProb,
                DDAEmptyMutationProb = parameters.DDAEmptyMutationProb,
                DDAShiftsMutationProb = parameters.DDAShiftsMutationProb,

                DDADynamicCrossingIsActive = parameters.DDADynamicCrossingIsActive,
                DDADuplicatesIsActive = parameters.DDADuplicatesIsActive,
                DDADutyDeslTimeIsActive = parameters.DDADutyDeslTimeIsActive,
                DDAMinimizeShiftsIsActive = parameters.DDAMinimizeShiftsIsActive,
                DDASolutionSelection = parameters.DDASolutionSelection,
                DDADistanceBetweenSolutions = parameters.DDADistanceBetweenSolutions,

                DDADriverDutyTypes = parameters.DDADriverDutyTypes,
                DDASolutionSelectionVals = parameters.DDASolutionSelectionVals,
                DDADistanceBetweenSolutionVals = parameters.DDADistanceBetweenSolutionVals,
                DDADriverDutyTypesVals = parameters.DDADriverDutyTypesVals,
                DDADriverDutyTypesList = parameters.DDADriverDutyTypesList,
                DDAActiveDDTs = parameters.DDAActiveDDTs,
                DDAInactiveDDTs = parameters.DDAInactiveDDTs,

                DDALeftoversNoIsActive = parameters.DDALeftoversNoIsActive,
                DDADutiesNoIsActive = parameters.DDADutiesNoIsActive,
                DDAUncoveredScheduleDurIsActive = parameters.DDAUncoveredScheduleDurIsActive,
                DDAAvgWantedDurationDeviationPercIsActive = parameters.DDAAvgWantedDurationDeviationPercIsActive,
                DDADutyCostIsActive = parameters.DDADutyCostIsActive,
                DDARunsNoIsActive = parameters.DDARunsNoIsActive,
                DDADutyTypeDurationIsActive = parameters.DDADutyTypeDurationIsActive,
                DDADutyTypePenaltyIsActive = parameters.DDADutyTypePenaltyIsActive,
                DDALeftoversDurationIsActive = parameters.DDALeftoversDurationIsActive,

                DDALeftoversNoVal = parameters.DDALeftoversNoVal,
                DDADutiesNoVal = parameters.DDADutiesNoVal,
                DDAUncoveredScheduleDurVal = parameters.DDAUncoveredScheduleDurVal,
                DDAAvgWantedDurationDeviationPercVal = parameters.DDAAvgWantedDurationDeviationPercVal,
                DDADutyCostVal = parameters.DDADutyCostVal,
                DDARunsNoVal = parameters.DDARunsNoVal,
                DDADutyTypeDurationVal = parameters.DDADutyTypeDurationVal,
                DDADutyTypePenaltyVal = parameters.DDADutyTypePenaltyVal,
                DDALeftoversDurationVal = parameters.DDALeftoversDurationVal,

                DDACriteriaParamsMaxDutyCost = parameters.DDACriteriaParamsMaxDutyCost,
                DDACriteriaParamsMaxDutyPen = parameters.DDACriteriaParamsMaxDutyPen,
                DDACriteriaParamsWantedAvgDur = parameters.DDACriteriaParamsWantedAvgDur,
                DDACriteriaParamsPenaltyPerLeftOv = parameters.DDACriteriaParamsPenaltyPerLeftOv,
                DDACriteriaParamsPenaltyRatePerLeft = parameters.DDACriteriaParamsPenaltyRatePerLeft,
                DDACriteriaParamsCostPerDutyMin = parameters.DDACriteriaParamsCostPerDutyMin,
                DDACriteriaParamsCostPerLeftOvMin = parameters.DDACriteriaParamsCostPerLeftOvMin,
                DDACriteriaParamsFixedLeftOvCost = parameters.DDACriteriaParamsFixedLeftOvCost,
                DDAAddPenaltyToDutyCostIsActive = parameters.DDAAddPenaltyToDutyCostIsActive,
                DDACriteriaParamsMaxLeftovDur = parameters.DDACriteriaParamsMaxLeftovDur,
                DDAMinMaxDurationsIsActive = parameters.DDAMinMaxDurationsIsActive,
                DDAAvgDurationIsActive = parameters.DDAAvgDurationIsActive,
                DDAUncoveredWorkBlocksAvgDurVal = parameters.DDAUncoveredWorkBlocksAvgDurVal,
                DDAMinDuration = parameters.DDAMinDuration,
                DDAMinDurationPenaltyLevel = parameters.DDAMinDurationPenaltyLevel,
                DDAMaxDuration = parameters.DDAMaxDuration,
                DDAMaxDurationPenaltyLevel = parameters.DDAMaxDurationPenaltyLevel,
                DDADeviationByExcessPenaltyLevel = parameters.DDADeviationByExcessPenaltyLevel,
                DDADeviationByFaultPenaltyLevel = parameters.DDADeviationByFaultPenaltyLevel
            };
        }

        /// <summary>
        /// Update original parameters with parameters values from the copy
        /// </summary>
        public DriverDutiesGenTAlgorithmParameters UpdateParameters()
        {
            // Requires a prior EditParameters on this instance; if it never ran,
            // _originalParameters is null and this first assignment throws NullReferenceException
            // before anything is written. For example, if DDAGenerations was 100 when
            // EditParameters ran and the copy was then set to 200, the original still reads 100
            // until this line runs, after which both read 200.
            _originalParameters.DDAGenerations = _copyParameters.DDAGenerations;
            _originalParameters.DDARuns = _copyParameters.DDARuns;
            _originalParameters.DDASeed = _copyParameters.DDASeed;
            _originalParameters.DDAAggregatedModelIsActive = _copyParameters.DDAAggregatedModelIsActive;
            _originalParameters.DDANonDominatedSolutionsModelIsActive = _copyParameters.DDANonDominatedSolutionsModelIsActive;
            _originalParameters.DDAallowOvercoversIsActive = _copyParameters.DDAallowOvercoversIsActive;
            _originalParameters.DDAOvProbability = _copyParameters.DDAOvProbability;
            _originalParameters.DDAOvMaxIndDur = _copyParameters.DDAOvMaxIndDur;
            _originalParameters.DDAOvMaxTotalDur = _copyParameters.DDAOvMaxTotalDur;
            _originalParameters.DDAOvMaxNumber = _copyParameters.DDAOvMaxNumber;
            _originalParameters.DDAPopulationDimension = _copyParameters.DDAPopulationDimension;
            _originalParameters.DDAIndividualsPerRunPerc = _copyParameters.DDAIndividualsPerRunPerc;
            _originalParameters.DDAElementsExtPopPerc = _copyParameters.DDAElementsExtPopPerc;
            _originalParameters.DDATempDecreaseRate = _copyParameters.DDATempDecreaseRate;
            _originalParameters.DDAGapBetweenGenerations = _copyParameters.DDAGapBetweenGenerations;
            _originalParameters.DDAPopMinDistance = _copyParameters.DDAPopMinDistance;
            _originalParameters.DDAPopMinEntropy = _copyParameters.DDAPopMinEntropy;
            _originalParameters.DDAGenerationsNoWithConstantTemp = _copyParameters.DDAGenerationsNoWithConstantTemp;
            // The crossing probabilities, their Unit counterparts and
            // DDACrossingProbabilitiesUnits are committed as independent values; nothing here
            // checks that they agree with one another or add up to any total.
            _originalParameters.DDAUnionCrossingProb = _copyParameters.DDAUnionCrossingProb;
            _originalParameters.DDATwoPointsCrossingProb = _copyParameters.DDATwoPointsCrossingProb;
            _originalParameters.DDASwapCrossingProb = _copyParameters.DDASwapCrossingProb;
            _originalParameters.DDAUnionCrossingProbUnit = _copyParameters.DDAUnionCrossingProbUnit;
            _originalParameters.DDATwoPointsCrossingProbUnit = _copyParameters.DDATwoPointsCrossingProbUnit;
            _originalParameters.DDASwapCrossingProbUnit = _copyParameters.DDASwapCrossingProbUnit;
            _originalParameters.DDACrossingProbabilitiesUnits = _copyParameters.DDACrossingProbabilitiesUnits;
            // Mutation probabilities are copied without range checks, so whatever value the copy
            // holds reaches the original unchanged.
            _originalParameters.DDAImproveMutationProb = _copyParameters.DDAImproveMutationProb;
            _originalParameters.DDADestroyMutationProb = _copyParameters.DDADestroyMutationProb;
            _originalParameters.DDADestRateMutationProb = _copyParameters.DDADestRateMutationProb;
            _originalParameters.DDAEmptyMutationProb = _copyParameters.DDAEmptyMutationProb;
            _originalParameters.DDAShiftsMutationProb = _copyParameters.DDAShiftsMutationProb;
            // Boolean switches are committed one by one; a switch the copy never changed is simply
            // written back with the value it already had.
            _originalParameters.DDADynamicCrossingIsActive = _copyParameters.DDADynamicCrossingIsActive;
            _originalParameters.DDADuplicatesIsActive = _copyParameters.DDADuplicatesIsActive;
            _originalParameters.DDADutyDeslTimeIsActive = _copyParameters.DDADutyDeslTimeIsActive;
            _originalParameters.DDAMinimizeShiftsIsActive = _copyParameters.DDAMinimizeShiftsIsActive;
            _originalParameters.DDASolutionSelection = _copyParameters.DDASolutionSelection;
            _originalParameters.DDADistanceBetweenSolutions = _copyParameters.DDADistanceBetweenSolutions;
            // The duty type, selection and distance properties are assigned directly from the
            // copy, and no clone is taken here, so the original ends up holding whatever the copy
            // holds for each of them.
            _originalParameters.DDADriverDutyTypes = _copyParameters.DDADriverDutyTypes;
            _originalParameters.DDASolutionSelectionVals = _copyParameters.DDASolutionSelectionVals;
            _originalParameters.DDADistanceBetweenSolutionVals = _copyParameters.DDADistanceBetweenSolutionVals;
            _originalParameters.DDADriverDutyTypesVals = _copyParameters.DDADriverDutyTypesVals;
            _originalParameters.DDADriverDutyTypesList = _copyParameters.DDADriverDutyTypesList;
            _originalParameters.DDAActiveDDTs = _copyParameters.DDAActiveDDTs;
            _originalParameters.DDAInactiveDDTs = _copyParameters.DDAInactiveDDTs;
            // Each IsActive flag below and its matching Val property further down come from the
            // same copy, but they are written separately and never checked against each other.
            _originalParameters.DDALeftoversNoIsActive = _copyParameters.DDALeftoversNoIsActive;
            _originalParameters.DDADutiesNoIsActive = _copyParameters.DDADutiesNoIsActive;
            _originalParameters.DDAUncoveredScheduleDurIsActive = _copyParameters.DDAUncoveredScheduleDurIsActive;
            _originalParameters.DDAAvgWantedDurationDeviationPercIsActive = _copyParameters.DDAAvgWantedDurationDeviationPercIsActive;
            _originalParameters.DDADutyCostIsActive = _copyParameters.DDADutyCostIsActive;
            _originalParameters.DDARunsNoIsActive = _copyParameters.DDARunsNoIsActive;
            _originalParameters.DDADutyTypeDurationIsActive = _copyParameters.DDADutyTypeDurationIsActive;
            _originalParameters.DDADutyTypePenaltyIsActive = _copyParameters.DDADutyTypePenaltyIsActive;
            _originalParameters.DDALeftoversDurationIsActive = _copyParameters.DDALeftoversDurationIsActive;
            _originalParameters.DDALeftoversNoVal = _copyParameters.DDALeftoversNoVal;
            _originalParameters.DDADutiesNoVal = _copyParameters.DDADutiesNoVal;
            _originalParameters.DDAUncoveredScheduleDurVal = _copyParameters.DDAUncoveredScheduleDurVal;
            _originalParameters.DDAAvgWantedDurationDeviationPercVal = _copyParameters.DDAAvgWantedDurationDeviationPercVal;
            _originalParameters.DDADutyCostVal = _copyParameters.DDADutyCostVal;
            _originalParameters.DDARunsNoVal = _copyParameters.DDARunsNoVal;
            _originalParameters.DDADutyTypeDurationVal = _copyParameters.DDADutyTypeDurationVal;
            _originalParameters.DDADutyTypePenaltyVal = _copyParameters.DDADutyTypePenaltyVal;
            _originalParameters.DDALeftoversDurationVal = _copyParameters.DDALeftoversDurationVal;
            // The criteria parameters and DDAAddPenaltyToDutyCostIsActive form one block, and no
            // assignment in it depends on another.
            _originalParameters.DDACriteriaParamsMaxDutyCost = _copyParameters.DDACriteriaParamsMaxDutyCost;
            _originalParameters.DDACriteriaParamsMaxDutyPen = _copyParameters.DDACriteriaParamsMaxDutyPen;
            _originalParameters.DDACriteriaParamsWantedAvgDur = _copyParameters.DDACriteriaParamsWantedAvgDur;
            _originalParameters.DDACriteriaParamsPenaltyPerLeftOv = _copyParameters.DDACriteriaParamsPenaltyPerLeftOv;
            _originalParameters.DDACriteriaParamsPenaltyRatePerLeft = _copyParameters.DDACriteriaParamsPenaltyRatePerLeft;
            _originalParameters.DDACriteriaParamsCostPerDutyMin = _copyParameters.DDACriteriaParamsCostPerDutyMin;
            _originalParameters.DDACriteriaParamsCostPerLeftOvMin = _copyParameters.DDACriteriaParamsCostPerLeftOvMin;
            _originalParameters.DDACriteriaParamsFixedLeftOvCost = _copyParameters.DDACriteriaParamsFixedLeftOvCost;
            _originalParameters.DDAAddPenaltyToDutyCostIsActive = _copyParameters.DDAAddPenaltyToDutyCostIsActive;
            _originalParameters.DDACriteriaParamsMaxLeftovDur = _copyParameters.DDACriteriaParamsMaxLeftovDur;
            // Duration limits and penalty levels are written last; no comparison between
            // DDAMinDuration and DDAMaxDuration happens here, so the pair is committed exactly as
            // the copy holds it.
            _originalParameters.DDAMinMaxDurationsIsActive = _copyParameters.DDAMinMaxDurationsIsActive;
            _originalParameters.DDAAvgDurationIsActive = _copyParameters.DDAAvgDurationIsActive;
            _originalParameters.DDAUncoveredWorkBlocksAvgDurVal = _copyParameters.DDAUncoveredWorkBlocksAvgDurVal;
            _originalParameters.DDAMinDuration = _copyParameters.DDAMinDuration;
            _originalParameters.DDAMinDurationPenaltyLevel = _copyParameters.DDAMinDurationPenaltyLevel;
            _originalParameters.DDAMaxDuration = _copyParameters.DDAMaxDuration;
            _originalParameters.DDAMaxDurationPenaltyLevel = _copyParameters.DDAMaxDurationPenaltyLevel;
            _originalParameters.DDADeviationByExcessPenaltyLevel = _copyParameters.DDADeviationByExcessPenaltyLevel;
            _originalParameters.DDADeviationByFaultPenaltyLevel = _copyParameters.DDADeviationByFaultPenaltyLevel;
            // Returns the same reference that was passed to EditParameters, now updated in place,
            // so a caller still holding that reference already sees the new values.
            // _copyParameters stays stored, and calling this again writes the same values a second
            // time.
            return _originalParameters;
        }
    }
}
