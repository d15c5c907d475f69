/*
 * Network line entity with a name, a display color, notes and an owned collection of LinePath
 * children kept under the "LinePaths" key. The scalar properties go through indexed field storage
 * with indices resolved by the static constructor. The path methods are thin wrappers over the
 * base element-collection calls for that key, by position or by string key. Name is bounded by
 * validators to between 1 and 40 characters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.Domain.Network
{
    /// <summary>
    /// Represents the domain entity for "Network.Line".
    /// </summary>
    [System.Serializable]
    public sealed class Line : GLElement
    {
        public static int NameFieldIndex;
        public static int ColorFieldIndex;
        public static int NotesFieldIndex;
        public static int LinePathsFieldIndex;

        public static EntityType EntityType = GL.Model.LineType;

        /// <summary>
        /// The two negated length validators reject a length of 0 and any length of 41 or more. A
        /// 40-character name passes; a 41-character name fails with the second template.
        /// </summary>
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_Line_Name_Empty")]
        [StringLengthValidator(41, int.MaxValue, Negated = true, MessageTemplate = "2$Domain_Line_Name_Less40Chars")]
        [NotNullValidator(MessageTemplate = "0$Domain_Line_Name_Empty")]
        public string Name
        {
            get { return Get<string>(NameFieldIndex); }
            set
            {
                Set(NameFieldIndex, value);
                OnPropertyChanged("Name");
            }
        }

        public SolidColorBrush Color
        {
            get { return Get<SolidColorBrush>(ColorFieldIndex); }
            set
            {
                Set(ColorFieldIndex, value);
                OnPropertyChanged("Color");
            }
        }

        public string Notes
        {
            get { return Get<string>(NotesFieldIndex); }
            set
            {
                Set(NotesFieldIndex, value);
                OnPropertyChanged("Notes");
            }
        }

        /// <summary>
        /// Builds a new ObservableCollection on every read by casting each stored element to
        /// LinePath. Adding to or removing from the returned collection leaves the line's children
        /// unchanged; AddLinePath and RemoveLinePath change them.
        /// </summary>
        public ICollection<LinePath> LinePathList
        {
            get
            {
                ObservableCollection<LinePath> linePathList = new ObservableCollection<LinePath>();

                foreach (IElement linePathElem in GetElements("LinePaths"))
                {
                    // The cast throws InvalidCastException if an element under "LinePaths" is not
                    // a LinePath.
                    linePathList.Add((LinePath)linePathElem);
                }

                return linePathList;
            }
        }

        /// <summary>
        /// Plain auto-property outside the keyed storage, as in the other elements.
        /// </summary>
        public bool IsCopy { get; set; }

        /// <summary>
        /// Resolves each field position once. LinePathsFieldIndex is resolved too, but the
        /// collection methods below address the collection by the "LinePaths" string.
        /// </summary>
        static Line()
        {
            NameFieldIndex = EntityType.GetIndex("Name");
            ColorFieldIndex = EntityType.GetIndex("Color");
            NotesFieldIndex = EntityType.GetIndex("Notes");
            LinePathsFieldIndex = EntityType.GetIndex("LinePaths");
        }

        public Line(int id)
            : base(GL.Model.LineType, id)
        {
        }

        public Line(IDomainWorld world)
            : base(world, GL.Model.LineType)
        {
        }

        /// <summary>
        /// Gets a new child from the base factory for "LinePaths" and fills in only Orientation and
        /// Path. Its Line property is not set here.
        /// </summary>
        public LinePath CreateLinePath(Path path, int orientation)
        {
            var linePath = (LinePath)CreateElement("LinePaths");

            linePath.Orientation = orientation;
            linePath.Path = path;

            return linePath;
        }

        public void AddLinePath(LinePath linePath)
        {
            AddElement("LinePaths", linePath);
        }

        /// <summary>
        /// Passes back the base call's result for removing this exact child.
        /// </summary>
        public bool RemoveLinePath(LinePath linePath)
        {
            return RemoveElement("LinePaths", linePath);
        }

        /// <summary>
        /// Position-based lookup in the "LinePaths" collection.
        /// </summary>
        public LinePath GetLinePath(int listIndex)
        {
            return (LinePath)GetElement("LinePaths", listIndex);
        }

        /// <summary>
        /// Same collection, looked up by string key instead of position.
        /// </summary>
        public LinePath GetLinePath(string key)
        {
            return (LinePath)GetElement("LinePaths", key);
        }

        /// <summary>
        /// Empties the whole "LinePaths" collection of this line.
        /// </summary>
        public void ClearLinePaths()
        {
            ClearElements("LinePaths");
        }
    }
}
