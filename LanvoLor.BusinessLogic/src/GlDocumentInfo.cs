/*
 * Bundles the state stored with a GL document so DataContract serialization can save it: the
 * graphic document, global parameters, and add-in and report settings held as string dictionaries.
 * GlWorld has no DataMember, so it is not serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;

namespace LanvoLor.BusinessLogic
{
    /// <summary>
    /// Information about a GlDocument that is stored together with it
    /// </summary>
    [DataContract(Name = "GlDocumentInfo", Namespace = "LanvoLor.BusinessLogic")]
    public class GlDocumentInfo
    {
        /// <summary>
        /// Stays null until the property is first read or set.
        /// </summary>
        GlGraphicDocument _glGraphicDocument;

        public GlWorld GlWorld { get; set; }

        [DataMember]
        public GlGraphicDocument GlGraphicDocument
        {
            // Reading never returns null. A missing graphic document, whether it was never set,
            // was absent when deserialized or was set to null, is replaced by a new empty one on
            // first access.
            get
            {
                if(_glGraphicDocument == null)
                    _glGraphicDocument = new GlGraphicDocument();

                return _glGraphicDocument;

            }
            set { _glGraphicDocument = value; }
        }

        [DataMember]
        public GlGlobalParameters GlGlobalParameters { get; set; }

        [DataMember]
        public Dictionary<string, string> AddInParameters { get; set; }

        [DataMember]
        public Dictionary<string, string> ReportsParameters { get; set; }

    }
}
