/*
 * A ProjectionException whose parameterless constructor supplies a default message about parallels
 * equidistant from the equator; the other constructors pass message and inner exception to the
 * base.
 */
using System;

namespace Dradetro.TorveLin.Projections
{
    public class ConicParallelException : ProjectionException
    {
        public ConicParallelException() :
            base("Tangental parallels are equidistant from equator.")
        { 
        }
         
        public ConicParallelException(string message) :
            base(message)
        {
        }

        public ConicParallelException(string message, Exception innerException) :
            base(message,innerException)
        { 
        } 
    }
}
