using System;
#region "Using"

using System.Data.Common;

#endregion


namespace Dradetro.TorveLin.Gis
{
    /// <summary>
    /// Represents a user customized error message.
    /// </summary>
    public class ErrorException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="ErrorException"/>.
        /// </summary>
        public ErrorException()
        { }

        /// <summary>
        /// Gets or sets a user customized message.
        /// </summary>
        public string CustomMessage = "";
    }
}
