/*
 * Model entity for one step of a Path. It holds the Node reached and optional Duration and
 * Distance values, stored in indexed entity fields that the static constructor resolves from the
 * PathNode model type. Path reads these values to build its descriptions and totals and to run its
 * timing validation.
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
    public sealed class PathNode : GLElement
    {
        #region Fields
        //FieldIndexes
        public static Int32 DurationFieldIndex;
        public static Int32 DistanceFieldIndex;
        public static Int32 NodeFieldIndex;

        public static EntityType EntityType;
        #endregion

        #region Constructors
        /// <summary>
        /// Resolves each index by name, so the order of the three lookups makes no difference.
        /// </summary>
        static PathNode()
        {
            EntityType = LanvoLor.Domain.GL.Model.PathNodeType;
            DurationFieldIndex = EntityType.GetIndex("Duration");
            NodeFieldIndex = EntityType.GetIndex("Node");
            DistanceFieldIndex = EntityType.GetIndex("Distance");
        }

        public PathNode(Int32 id)
            : base(LanvoLor.Domain.GL.Model.PathNodeType, id)
        { }

        public PathNode(IDomainWorld world)
            : base(world, LanvoLor.Domain.GL.Model.PathNodeType)
        { }

        /// <summary>
        /// The overloads that take a node assign it through the Node setter, so construction also
        /// stores the field and raises a Node change notification.
        /// </summary>
        public PathNode(Int32 id, Node node)
            : base(LanvoLor.Domain.GL.Model.PathNodeType, id)
        {
            Node = node;
        }

        public PathNode(IDomainWorld world, Node node)
            : base(world, LanvoLor.Domain.GL.Model.PathNodeType)
        {
            Node = node;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Null means "not given", and Path's totals skip it. Path validation requires 0 on the
        /// first node and rejects 0 on later ones.
        /// </summary>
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
        /// Follows the same null and zero rules as Duration in Path's sum and validation.
        /// </summary>
        public Int32? Distance
        {
            get { return Get<Int32?>(DistanceFieldIndex); }
            set
            {
                Set(DistanceFieldIndex, value);
                OnPropertyChanged("Distance");
            }
        }

        /// <summary>
        /// Validation requires a node. Path's Description reads Node.ShortName without a null
        /// check, so a missing node throws there.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_PathNode_NodeNull")]
        public Node Node
        {
            get { return Get<Node>(NodeFieldIndex); }
            set
            {
                Set(NodeFieldIndex, value);
                OnPropertyChanged("Node");
            }
        }

        public bool IsCopy
        {
            get;
            set;
        }
        #endregion
    }

}
