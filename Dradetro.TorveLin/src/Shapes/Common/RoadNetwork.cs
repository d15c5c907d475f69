/*
 * Paints a collection of geographic objects as a road network and writes the collection out as
 * XML. Constructors that take no capacity pass 64 to the base class.
 */
using System.Collections.Generic;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Drawing;
using System.Xml;
namespace Dradetro.TorveLin.Shapes.Common
{
    /// <summary>
    /// Represents a network of roads.
    /// </summary>
    public class RoadNetwork : Network
    {
        public RoadNetwork()
            : base(64)
        {
        }

        public RoadNetwork(Projection projection)
            : this(projection, 64)
        {
        }

        public RoadNetwork(params GeographicObject[] items)
            : base(items)
        {
        }
        public RoadNetwork(int capacity)
            : base(capacity)
        {
        }

        public RoadNetwork(Projection projection, int capacity)
            : base(projection, capacity)
        {
        }

        /// <summary>
        /// The base class paints every item first and the shields follow, so they sit on top of the
        /// roads. Items that are not Road objects, and roads whose Shields is null, add nothing in
        /// this second pass.
        /// </summary>
        protected override void OnPaintNetwork(GraphicsContext context, List<GeographicObject> items)
        {
            
            base.OnPaintNetwork(context, items);

            int count2 = items.Count;
            for (int j = 0; j < count2; j++)
            {
                Road road = items[j] as Road;
                if (road != null)
                {
                    if (road.Shields != null)
                    {
                        int count3 = road.Shields.Count;
                        for (int i = 0; i < count3; i++)
                        {
                            road.Shields[i].InvokePaint(context);
                        }

                        
                    }
                    

                }
            }

        }


        /// <summary>
        /// Writes a roadnetwork element that wraps a GML featureMembers element, with one child per
        /// item. The two end calls close these elements in reverse order.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(TorveLinXmlPrefix, "roadnetwork", TorveLinXmlNamespace);
            writer.WriteStartElement(GmlXmlPrefix, "featureMembers", GmlXmlNamespace);
            // Holding the lock on InnerList keeps the count and the items read consistent with
            // other code that locks the same list.
            lock (InnerList)
            {
                int count = InnerList.Count;
                for (int i = 0; i < count; i++)
                {
                    InnerList[i].WriteXml(writer);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
