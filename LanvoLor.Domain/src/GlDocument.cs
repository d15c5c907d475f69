/*
 * Root element that groups a schedule, a network, a graphic and a config. Each part is kept in the
 * base element's keyed field storage under a fixed "GlDocument…" key rather than in a backing
 * field. The setters are private, so the parts can only be supplied through the two four-argument
 * constructors. The id-only and world-only constructors leave all four unset.
 * GetTemporaryNextNewId derives a candidate id from the world's last id for a type name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Graphic;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.Domain
{
    [Serializable]
    public class GlDocument : GLElement
    {
        /// <summary>
        /// Builds with an explicit id, then stores each part under its key after the base
        /// constructor has run.
        /// </summary>
        public GlDocument(int id, Schedule.Schedule schedule, Network.Network network, Graphic.Graphic graphic, Config.Config config)
            : base(GL.Model.GLDocumentType, id)
        {
            Schedule = schedule;
            Network = network;
            Graphic = graphic;
            Config = config;
        }

        public GlDocument(IDomainWorld world, Schedule.Schedule schedule, Network.Network network, Graphic.Graphic graphic, Config.Config config)
            : base(world, GL.Model.GLDocumentType)
        {
            Network = network;
            Schedule = schedule;
            Graphic = graphic;
            Config = config;
        }

        public GlDocument(int id)
            : base(GL.Model.GLDocumentType, id)
        {
        }

        public GlDocument(IDomainWorld world)
            : base(world, GL.Model.GLDocumentType)
        {
        }

        /// <summary>
        /// Kept out of XML serialization. The value lives only in the base storage under
        /// "GlDocumentNetwork".
        /// </summary>
        [XmlIgnore]
        public Network.Network Network
        {
            get { return Get<Network.Network>("GlDocumentNetwork"); }
            
            private set { Set("GlDocumentNetwork", value); }
        }

        [XmlIgnore]
        public Schedule.Schedule Schedule
        {
            get { return Get<Schedule.Schedule>("GlDocumentSchedule"); }

            private set { Set("GlDocumentSchedule", value); }
        }

        [XmlIgnore]
        public Config.Config Config
        {
            get { return Get<Config.Config>("GlDocumentConfig"); }

            private set { Set("GlDocumentConfig", value); }
        }

        [XmlIgnore]
        public Graphic.Graphic Graphic
        {
            get { return Get<Graphic.Graphic>("GlDocumentGraphic"); }

            private set { Set("GlDocumentGraphic", value); }
        }

        /// <summary>
        /// Returns the world's last id plus one: a last id of 41 gives 42. Nothing is recorded
        /// here, so two calls with no new element in between return the same number.
        /// </summary>
        public int GetTemporaryNextNewId(string typeName)
        {
            return World.GetLastId(typeName) + 1;
        }
    }
}
