/*
 * Wraps a line path entity that pairs a Path with an integer Orientation, and both are held in the
 * base element's indexed field storage. The static constructor calls Enums.Orientation() and then
 * resolves both field indexes by name from Model.LinePathType. OrientationText turns Orientation
 * into a display label and back, using the Orientation enum field type and the current
 * application's resources.
 */
using System;
using System.Text;
using System.Windows;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Gui.Converters;
using System.Xml.Serialization;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Base;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain.Network
{
    [Serializable]
    public sealed class LinePath : GLElement
    {
        public static int OrientationFieldIndex;
        public static int PathFieldIndex;

        public static EntityType EntityType;

        /// <summary>
        /// Only the lower bound is checked, so zero and any positive value pass while the upper
        /// boundary is ignored.
        /// </summary>
        [RangeValidator(0, RangeBoundaryType.Inclusive, 0, RangeBoundaryType.Ignore, MessageTemplate = Model.RESOURCES + "Domain_LinePath_Orientation_Negative")]
        public int Orientation
        {
            get { return Get<int>(OrientationFieldIndex); }
            set
            {
                Set(OrientationFieldIndex, value);
                OnPropertyChanged("Orientation");
            }
        }
                
        [XmlIgnore]
        public string OrientationText
        {
            get
            {
                FTEnum field = (FTEnum)FT.Enum("Orientation");
                var converter = new EnumValueConverter(field, Application.Current.Resources);
                var label = converter.Convert(Orientation, null, null, null);
                // If the converter gives no label for the stored number, an empty string is
                // returned instead of null.
                if (label == null) return string.Empty;
                return label.ToString();
            }
            set
            {
                FTEnum field = (FTEnum)FT.Enum("Orientation");
                var converter = new EnumValueConverter(field, Application.Current.Resources);
                var number = converter.ConvertBack(value, null, null, null).ToString();
                // An empty converted result falls back to 0. Any other result must parse as an
                // int, or Convert.ToInt32 throws.
                Orientation = (number != string.Empty) ? Convert.ToInt32(number) : 0;
            }
        }        

        [NotNullValidator(MessageTemplate = Model.RESOURCES + "Domain_LinePath_PathNull")]
        public Path Path
        {
            get { return Get<Path>(PathFieldIndex); }
            set
            {
                Set(PathFieldIndex, value);
                OnPropertyChanged("Path");
            }
        }
              
        /// <summary>
        /// Indica si el LinePath es compartido con otra linea
        /// </summary>
        public bool IsCopy { set; get; }

        static LinePath()
        {
            EntityType = Model.LinePathType;
            Enums.Orientation();
            OrientationFieldIndex = EntityType.GetIndex("Orientation");
            PathFieldIndex = EntityType.GetIndex("Path");
        }

        public LinePath(int id)
            : base(Model.LinePathType, id) {
                // Of the four constructors, only this one sets Orientation explicitly. The two
                // path overloads set only Path.
                Orientation = 0;
        }

        public LinePath(IDomainWorld world)
                    : base(world, Model.LinePathType) { }

        public LinePath(int id, Path path)
            : base(Model.LinePathType, id) {this.Path = path;}

        public LinePath(IDomainWorld world, Path path)
            : base(world, Model.LinePathType) { this.Path = path; }

    }
}
