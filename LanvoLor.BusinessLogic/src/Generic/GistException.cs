using System;

namespace LanvoLor.BusinessLogic.Generic
{
    /// <summary>
    /// Exception whose message is a resource key, read by GistErrors from the application
    /// resources.
    /// </summary>
    public class GistException : Exception
    {
        public string MessageKey { get; set; }
    }
}
