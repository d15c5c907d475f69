/*
 * Domain element that links a Line to a Path with an integer orientation. The fields are stored by
 * index in the base storage like the other elements, and each setter raises a change notification.
 * Both IToString members produce the same text, the path's ConcatenatedNames, so a line path shows
 * as its path's names whether it is shown in a context or in a list.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using LanvoLor.Model;
using Dradetro.Integration;

namespace LanvoLor.Domain.Network
{
    /// <summary>
    /// Represents the domain entity for "Network.LinePath".
    /// </summary>
    [System.Serializable]
    public sealed class LinePath : GLElement, IToString
    {
        public static int LineFieldIndex;
        public static int PathFieldIndex;
        public static int OrientationFieldIndex;

        public static EntityType EntityType = GL.Model.LinePathType;

        /// <summary>
        /// Stored as an ordinary field. Line.CreateLinePath sets only Path and Orientation, so this
        /// reference has to be assigned separately.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_LinePath_Line_Empty")]
        public Line Line
        {
            get { return Get<Line>(LineFieldIndex); }
            set
            {
                Set(LineFieldIndex, value);
                OnPropertyChanged("Line");
            }
        }

        [NotNullValidator(MessageTemplate = "0$Domain_LinePath_Path_Null")]
        public Path Path
        {
            get { return Get<Path>(PathFieldIndex); }
            set
            {
                Set(PathFieldIndex, value);
                OnPropertyChanged("Path");
            }
        }

        [NotNullValidator(MessageTemplate = "0$Domain_LinePath_Orientation_Null")]
        public int Orientation
        {
            get { return Get<int>(OrientationFieldIndex); }
            set
            {
                Set(OrientationFieldIndex, value);
                OnPropertyChanged("Orientation");
            }
        }

        /// <summary>
        /// Resolves the three field positions once from the entity type, before any instance
        /// accesses them.
        /// </summary>
        static LinePath()
        {
            LineFieldIndex = EntityType.GetIndex("Line");
            PathFieldIndex = EntityType.GetIndex("Path");
            OrientationFieldIndex = EntityType.GetIndex("Orientation");
        }

        public LinePath(int id)
            : base(GL.Model.LinePathType, id)
        {
        }

        public LinePath(IDomainWorld world)
            : base(world, GL.Model.LinePathType)
        {
        }

        #region IToString methods

        /// <summary>
        /// Ignores app and parent and returns the same text as ListToString. If Path is unset,
        /// reading ConcatenatedNames throws NullReferenceException.
        /// </summary>
        public string ToString(IApplication app, IElement parent)
        {
            return ((Path)Path).ConcatenatedNames;
        }

        /// <summary>
        /// Text for list display; identical to the context form above.
        /// </summary>
        public string ListToString()
        {
            return ((Path)Path).ConcatenatedNames;
        }

        #endregion
    }
}
