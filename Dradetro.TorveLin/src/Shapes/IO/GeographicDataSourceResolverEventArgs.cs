/*
 * Carries a file path to the subscribers of a resolution event; a subscriber that recognises the
 * file sets Result to a data source.
 */
using System;

namespace Dradetro.TorveLin.Shapes.IO
{
    public class GeographicDataSourceResolverEventArgs:EventArgs
    {
        private string _FilePath;
        private GeographicDataSource _Result;
        
        public GeographicDataSourceResolverEventArgs(string filePath)
        {
            _FilePath = filePath;
        }

        public string FilePath
        {
            get { return _FilePath; }
        }


        public GeographicDataSource Result
        {
            get { return _Result; }
            set {
                // Null is rejected, so a subscriber that cannot resolve the file cannot wipe out a
                // result that an earlier subscriber already set.
                if (value == null)
                {
                    throw new ArgumentNullException("Result", "The Result property of a GeographicDataSourceResolverEventArgs object should not be set to null.  If the event cannot resolve the file name, leave the property alone in case other subscribers have already resolved the type.");
                }
                _Result = value; 
            }
        }
        
    }
}
