/*
 * A path is an ordered list of PathNode elements, and most of its values are computed from that
 * list rather than stored. The start and end nodes, the ">"-joined description, its shortened
 * status-bar form, totals of duration and distance, and the node count are all derived from the
 * nodes. The overridden Get<T> sends the matching field indexes to these computed properties, so
 * generic field reads see the derived values. Self-validation checks the timing rules: the first
 * node must carry zero duration and distance, and each later node needs a nonzero duration or
 * distance. Attribute validation requires at least two nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain.Network;
using Dradetro.FieldValues.Base;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Integration;
using Microsoft.Practices.EnterpriseLibrary.Validation.PolicyInjection;

namespace LanvoLor.Domain.Network
{
    [Serializable]
    [HasSelfValidation]
    public sealed class Path : GLElement
    {

        #region Fields
        //FieldIndexes
        public static Int32 DescriptionFieldIndex;
        public static Int32 IsEmptyFieldIndex;
        public static Int32 StartNodeFieldIndex;
        public static Int32 EndNodeFieldIndex;
        public static Int32 TotalDurationFieldIndex;
        public static Int32 TotalDistanceFieldIndex;
        /// <summary>
        /// Held outside the entity fields, so PathDescription overrides are neither stored nor
        /// tracked through Get and Set.
        /// </summary>
        private String _pathDescription;
        #endregion
        #region Constructors
        public static EntityType EntityType;
        /// <summary>
        /// Resolves indexes for Description, IsEmpty, StartNode, EndNode, TotalDuration and
        /// TotalDistance. Reads of the computed ones are answered by the Get&lt;T&gt; override
        /// instead of stored data.
        /// </summary>
        static Path()
        {
            EntityType = LanvoLor.Domain.GL.Model.PathType;
            DescriptionFieldIndex = EntityType.GetIndex("Description");
            IsEmptyFieldIndex = EntityType.GetIndex("IsEmpty");
            StartNodeFieldIndex = EntityType.GetIndex("StartNode");
            EndNodeFieldIndex = EntityType.GetIndex("EndNode");
            TotalDurationFieldIndex = EntityType.GetIndex("TotalDuration");
            TotalDistanceFieldIndex = EntityType.GetIndex("TotalDistance");
        }

        public Path(Int32 id)
            : base(LanvoLor.Domain.GL.Model.PathType, id)
        { }

        public Path(IDomainWorld world)
            : base(world, LanvoLor.Domain.GL.Model.PathType)
        { }
        #endregion

        #region Properties
        public Boolean IsEmpty
        {
            get { return Get<Boolean>(IsEmptyFieldIndex); }
            set
            {
                Set(IsEmptyFieldIndex, value);
                OnPropertyChanged("IsEmpty");
            }
        }

        /// <summary>
        /// Takes the first element of PathNodes, or returns null when the list is empty.
        /// </summary>
        public Node StartNode
        {
            get
            {
                IEnumerator<IElement> enumerator = PathNodes.GetEnumerator();
                if (enumerator.MoveNext())
                    return ((PathNode)enumerator.Current).Node;
                else
                    return null;
            }
        }

        /// <summary>
        /// Walks the whole list and keeps the last node seen, so an empty path gives null and a
        /// one-node path gives the same node as StartNode.
        /// </summary>
        public Node EndNode
        {
            get
            {
                Node result = null;
                foreach (PathNode pathNode in this.PathNodes)
                {
                    result = pathNode.Node;
                }
                return result;
            }
        }

        /// <summary>
        /// The getter always rebuilds the text from the nodes' ShortName values, and the value
        /// passed to the setter is stored in the Description field. For nodes A, B and C it builds
        /// "A&gt;B&gt;C&gt;" and drops the trailing "&gt;" to give "A&gt;B&gt;C". With no nodes it
        /// returns an empty string, and a node with a null Node throws.
        /// </summary>
        public String Description
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (PathNode pathNode in this.PathNodes)
                {
                    sb.AppendFormat("{0}>", pathNode.Node.ShortName);
                }
                String path = sb.ToString();
                if (path.Length == 0) return path;
                return path.Substring(0, path.Length - 1);

            }
            set
            {
                Set(DescriptionFieldIndex, value);
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Only descriptions longer than 50 characters are shortened. The first two nodes are kept,
        /// nodes at positions 2 through count−3 are skipped, and one "(...)" marker is written
        /// before the rest. For six nodes A to F, C and D are skipped and the result is
        /// "A&gt;B&gt;(...)&gt;E&gt;F".
        /// </summary>
        public String DescriptionStatusBar
        {
            get
            {
                if (this.Description.Length > 50)
                {
                    StringBuilder sb = new StringBuilder();
                    Int32 i = 0;
                    Int32 j = this.PathNodesCount;
                    Boolean isshown = false;
                    foreach (PathNode pathNode in this.PathNodes)
                    {
                        if (i < 2)
                        {
                            sb.AppendFormat("{0}>", pathNode.Node.ShortName);
                            i++;
                        }
                        else if (i >= 2 && i <= (j - 3))
                        {
                            i++;
                        }
                        else
                        {
                            if (!isshown)
                            {
                                sb.Append("(...)>");
                                isshown = true;
                            }
                            sb.AppendFormat("{0}>", pathNode.Node.ShortName);
                            i++;
                        }
                    }
                    String path = sb.ToString();
                    return path.Substring(0, path.Length - 1);
                }
                else
                {
                    return this.Description;
                }
            }
        }

        /// <summary>
        /// Returns the value set here when it is non-empty. When it is null or empty, it falls back
        /// to the computed Description.
        /// </summary>
        public String PathDescription
        {
            get
            {
                if (string.IsNullOrEmpty(_pathDescription))
                    return this.Description;
                else
                    return _pathDescription;
            }
            set { _pathDescription = value; }
        }

        /// <summary>
        /// Sums only the durations that are not null. It returns null when no node has a duration,
        /// so null means "nothing given" and differs from 0. For durations null, 120 and 60 the
        /// result is 180.
        /// </summary>
        public Int32? TotalDuration
        {
            get
            {
                Int32? result = null;
                foreach (PathNode pathNode in this.PathNodes)
                {
                    if (pathNode.Duration != null)
                    {
                        if (result == null) result = 0;
                        result += (Int32)pathNode.Duration;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Same rule as TotalDuration, applied to Distance: null only when every node's distance is
        /// null.
        /// </summary>
        public Int32? TotalDistance
        {
            get
            {
                Int32? result = null;
                foreach (PathNode pathNode in this.PathNodes)
                {
                    if (pathNode.Distance != null)
                    {
                        if (result == null) result = 0;
                        result += (Int32)pathNode.Distance;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Every derived property enumerates this collection again, so each read costs a walk of
        /// the list.
        /// </summary>
        public IEnumerable<IElement> PathNodes
        {
            get { return GetElements("PathNodes"); }
        }

        /// <summary>
        /// The lower bound of 2 is inclusive and the upper bound is ignored, so validation fails
        /// for paths with fewer than two nodes.
        /// </summary>
        [RangeValidator(2, RangeBoundaryType.Inclusive, 2, RangeBoundaryType.Ignore, MessageTemplate = "0$Domain_Paths_PathNodeListEmpty")]
        public Int32 PathNodesCount
        {
            get
            {
                Int32 count = 0;
                IEnumerator<IElement> enumpn = this.PathNodes.GetEnumerator();
                while (enumpn.MoveNext())
                {
                    count++;
                }
                return count;
            }
        }

        public bool IsCopy
        {
            get;
            set;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Invoked by the validation framework because the class has HasSelfValidation. It stops at
        /// the first failing node, so at most one result is added per call.
        /// </summary>
        [SelfValidation]
        public void ValidateTimes(ValidationResults results)
        {
            if (this.PathNodesCount > 0)
            {
                IEnumerator<IElement> enumpn = this.PathNodes.GetEnumerator();
                Int32 i = 0;
                while (enumpn.MoveNext())
                {
                    PathNode pathNode = (PathNode)enumpn.Current;
                    Int32? duration = pathNode.Duration;
                    Int32? distance = pathNode.Distance;
                    // For the first node, an error is reported when duration has a value other
                    // than 0, then when distance has a value other than 0. A null value passes.
                    if (i++ == 0)
                    {
                        if (duration != null && (((Int32)duration != 0) || (duration == null)))
                        {
                            results.AddResult(new ValidationResult("Domain_Paths_FirstPathNodeZero", this, "PathNodes", null, null));
                            break;
                        }
                        if (distance != null && (((Int32)distance != 0) || (distance == null)))
                        {
                            results.AddResult(new ValidationResult("Domain_Paths_FirstPathNodeDistanceZero", this, "PathNodes", null, null));
                            break;
                        }
                    }
                    else
                    {
                        // For every later node, an error is reported when both values are null,
                        // when duration is 0, or when distance is 0. A node with duration 0 and
                        // distance null therefore fails on the duration check.
                        if (duration == null && distance == null)
                        {
                            results.AddResult(new ValidationResult("Domain_Paths_AnyPathNodeDurantionAndDistanceZero", this, "PathNodes", null, null));
                            break;
                        }

                        if (duration != null && (((Int32)duration == 0) && (duration != null)))
                        {
                            results.AddResult(new ValidationResult("Domain_Paths_AnyPathNodeDurationZero", this, "PathNodes", null, null));
                            break;
                        }

                        if (distance != null && (((Int32)distance == 0) && (distance != null)))
                        {
                            results.AddResult(new ValidationResult("Domain_Paths_AnyPathNodeDistanceZero", this, "PathNodes", null, null));
                            break;
                        }
                    }

                }

            }
        }


        /// <summary>
        /// Create an PathNode instance and add it do Path.PathNodes
        /// </summary>
        public PathNode CreatePathNode(Node node, Int32? duration, Int32? distance)
        {
            // Sets Node, Duration and Distance on the element created through the "PathNodes"
            // collection. Null duration or distance is stored as given and later counts as "not
            // given" in the totals.
            PathNode pathNode = (PathNode)CreateElement("PathNodes");
            pathNode.Node = node;
            pathNode.Duration = duration;
            pathNode.Distance = distance;
            return pathNode;
        }

        /// <summary>
        /// Kept for older callers: it always stores a distance of 0. On a node after the first,
        /// that zero distance fails validation.
        /// </summary>
        [Obsolete("Use CreatePathNode(Node node, int? duration, int? distance) instead")]
        public PathNode CreatePathNode(Node node, Int32 duration)
        {
            PathNode pathNode = (PathNode)CreateElement("PathNodes");
            pathNode.Node = node;
            pathNode.Duration = duration;
            pathNode.Distance = 0;
            return pathNode;
        }

        public void AddPathNode(PathNode pathNode)
        {
            AddElement("PathNodes", pathNode);
        }

        public Boolean RemovePathNode(PathNode pathNode)
        {
            return RemoveElement("PathNodes", pathNode);
        }

        public PathNode GetPathNode(int listIndex)
        {
            return (PathNode)GetElement("PathNodes", listIndex);
        }

        /// <summary>
        /// Looks up by string key instead of list position, both through GetElement on "PathNodes".
        /// </summary>
        public PathNode GetPathNode(String key)
        {
            return (PathNode)GetElement("PathNodes", key);
        }

        public void ClearPathNodes()
        {
            this.ClearElements("PathNodes");
        }

        /// <summary>
        /// Compares the index against fresh GetIndex lookups on every call. Matching fields are
        /// answered by the computed properties, and all others fall back to stored data. The
        /// (T)(Object) cast throws InvalidCastException if the caller asks for a type that does not
        /// match the computed property.
        /// </summary>
        public override T Get<T>(int fieldIndex) 
        {
            if (fieldIndex == GL.Model.PathType.GetIndex("StartNode"))
                return (T)(Object)this.StartNode;
            if (fieldIndex == GL.Model.PathType.GetIndex("EndNode"))
                return (T)(Object)this.EndNode;
            if (fieldIndex == GL.Model.PathType.GetIndex("Description"))
                return (T)(Object)this.Description;
            if (fieldIndex == GL.Model.PathType.GetIndex("TotalDuration"))
                return (T)(Object)this.TotalDuration;
            if (fieldIndex == GL.Model.PathType.GetIndex("TotalDistance"))
                return (T)(Object)this.TotalDistance;
            return base.Get<T>(fieldIndex);
        }
        #endregion

    }

}
