/*
 * Model entity that pairs a Node with a Duration value, stored in indexed entity fields resolved
 * once from the CrewTravelTime model type. Setters write through Set and then raise a change
 * notification. Validation attributes require the node to be set and the duration to be present
 * and within 0 to 359940.
 */
using System;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain.Network;
using Dradetro.FieldValues.Base;
using System.ComponentModel.DataAnnotations;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain.Network
{
    [Serializable]
    public sealed class CrewTravelTime : GLElement
    {
        #region Fields
        //FieldIndexes
        public static Int32 NodeFieldIndex;
        public static Int32 DurationFieldIndex;

        public static EntityType EntityType;
        #endregion

        #region Constructors
        /// <summary>
        /// Resolves the Node and Duration field indexes by name after EntityType is assigned. Get
        /// and Set use these cached indexes.
        /// </summary>
        static CrewTravelTime()
        {
            EntityType = LanvoLor.Domain.GL.Model.CrewTravelTimeType;
            NodeFieldIndex = EntityType.GetIndex("Node");
            DurationFieldIndex = EntityType.GetIndex("Duration");
        }

        public CrewTravelTime(Int32 id)
            : base(LanvoLor.Domain.GL.Model.CrewTravelTimeType, id)
        { }

        public CrewTravelTime(IDomainWorld world)
            : base(world, LanvoLor.Domain.GL.Model.CrewTravelTimeType)
        { }
        #endregion

        #region Properties
        [NotNullValidator(MessageTemplate = "0$Domain_CrewTravelTime_NodeNull")]
        public Node Node
        {
            get { return Get<Node>(NodeFieldIndex); }
            set
            {
                Set(NodeFieldIndex, value);
                OnPropertyChanged("Node");
            }
        }

        /// <summary>
        /// The null check and the range check use the same message key, so a missing value and an
        /// out-of-range value report the same text.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_CrewTravelTime_Duration_Empty")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, 359940, RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_CrewTravelTime_Duration_Empty")]
        public Int32? Duration
        {
            get { return Get<Int32?>(DurationFieldIndex); }
            set
            {
                Set(DurationFieldIndex, value);
                OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// IsCopy is a plain auto-property outside the entity field table, so it is not read or
        /// written through Get and Set.
        /// </summary>
        public bool IsCopy
        {
            get;
            set;
        }
        #endregion
        #region Methods
        #endregion
    }

}
