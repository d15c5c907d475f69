using Dradetro.FieldValues.Changes;

namespace LanvoLor.Domain
{
    /// <summary>
    /// Static access to the document model (GL.Model) for the element classes, with the element
    /// type names used in element keys ("Node:7") and the message template prefix.
    /// </summary>
    public static class Model
    {
        public const string RESOURCES = "0$";
        public const string NODE_ELEMENT_NAME = NamesDefinitions.Node;
        public const string PATH_ELEMENT_NAME = NamesDefinitions.Path;

        public static ElementType NetworkType { get { return GL.Model.NetworkType; } }
        public static ElementType WorkBlockType { get { return GL.Model.WorkBlockType; } }
        public static ElementType LinePathType { get { return GL.Model.LinePathType; } }
        public static ElementType TripLineStyleType { get { return GL.Model.TripLineStyleType; } }
        public static ElementType ParameterEnumeratorType { get { return GL.Model.ParameterEnumeratorType; } }
    }
}
