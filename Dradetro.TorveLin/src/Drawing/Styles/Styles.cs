/*
 * Builds one shared set of drawing styles for map features and marker icons, once, in the static
 * constructor, and hands the same instances out through read-only properties. Each style is put
 * together from GDI+ pens, solid brushes, fonts and images, most of them obtained through
 * DisposalManager factory calls. Each is then wrapped in a style class such as
 * OutlinedFilledStyle, OutlinedLineStyle, TextStyle, OutlinedTextStyle or an image style. After
 * all styles exist, the constructor sets caps, joins and a dash pattern on many of the pens those
 * styles were given. Apart from CheckBitmap, nothing here can be reassigned from outside.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
namespace Dradetro.TorveLin.Drawing.Styles
{
    /// <summary>
    /// The class is static and has a static constructor, so it is initialized once, before the
    /// first access to any of its members. If any resource load or factory call in that constructor
    /// throws, the runtime raises TypeInitializationException, and every later access to the class
    /// fails the same way.
    /// </summary>
    public static class Styles
    {
        /// <summary>
        /// Static readonly fields may only be assigned in an initializer or in the static
        /// constructor, so these four are set there and cannot be replaced afterwards. Default and
        /// DefaultLine are built around the same default pen object.
        /// </summary>
        public static readonly OutlinedFilledStyle Default;
        public static readonly TextStyle DefaultText;
        public static readonly OutlinedStyle DefaultLine;
        /// <summary>
        /// Holds whatever NullStyle.Empty refers to, so both names reach one object.
        /// </summary>
        public static readonly NullStyle Empty;
        /// <summary>
        /// Each image field is paired with the style built from it. The style receives this image
        /// object, and the field keeps referring to the same object.
        /// </summary>
        private static Image _AirplaneBitmap;
        private static Style _Airplane;
        private static Image _PushPinBitmap;
        private static Style _PushPin;
        private static Font _AirportTextFont;
        private static Pen _AirportTextOutlinePen;
        private static SolidBrush _AirportTextBrush;
        private static TextStyle _AirportText;
        private static Image _AlarmBitmap;
        private static Style _Alarm;
        private static Image _AlertBitmap;
        private static Style _Alert;
        private static Image _BusBitmap;
        private static Style _Bus;
        private static Image _ChatBitmap;
        private static Style _Chat;
        private static Image _checkBitmap;
        private static Style _check;
        private static SolidBrush _CityBrush;
        private static Pen _CityPen;
        private static Style _City;
        private static Pen _CityTextOutlinePen;
        private static Font _CityTextFont;
        private static SolidBrush _CityTextBrush;
        private static TextStyle _CityText;
        private static SolidBrush _CountryBrush;
        private static Pen _CountryPen;
        private static SolidBrush _CountryTextBrush;
        private static Font _CountryTextFont;
        private static TextStyle _CountryText;
        private static Style _Country;
        /// <summary>
        /// The static constructor runs before this setter's body, so a value set here overwrites
        /// the loaded resource image. Setting it only replaces the stored reference: _check was
        /// built from the resource image, and no code here rebuilds it after a set.
        /// </summary>
        public static Image CheckBitmap
        {
            set
            {
                _checkBitmap=value;
            }
            get
            {
                return _checkBitmap;
            }
        }
        private static Pen _CountyPen;
        private static Style _County;
        private static SolidBrush _CountyTextBrush;
        private static Font _CountyTextFont;
        private static TextStyle _CountyText;
        private static SolidBrush _DefaultBrush;
        private static Pen _DefaultPen;
        private static SolidBrush _DefaultTextBrush;
        private static Font _DefaultTextFont;
        private static Image _DumpTruckBitmap;
        private static Style _DumpTruck;
        private static Pen _ForeignTerritoryPen;
        private static Style _ForeignTerritory;
        private static Pen _HighwayOutlinePen;
        private static Pen _HighwayPen;
        /// <summary>
        /// Declared as OutlinedStyle yet assigned an OutlinedLineStyle in the constructor. This
        /// compiles only because OutlinedLineStyle is assignable to OutlinedStyle; the Interstate,
        /// Road and Turnpike fields follow the same pattern.
        /// </summary>
        private static OutlinedStyle _Highway;
        private static Image _HighwayShieldBitmap;
        /// <summary>
        /// Declared as ImageStyle but holds a ProtectedImageStyle, so the HighwayShield property
        /// exposes only the ImageStyle surface.
        /// </summary>
        private static ImageStyle _HighwayShield;
        private static SolidBrush _HighwayTextBrush;
        private static Font _HighwayTextFont;
        private static TextStyle _HighwayText;
        private static Image _HouseBitmap;
        private static Style _House;
        private static Pen _InterstateOutlinePen;
        private static Pen _InterstatePen;
        private static OutlinedStyle _Interstate;
        private static Image _InterstateShieldBitmap;
        private static ImageStyle _InterstateShield;
        private static SolidBrush _InterstateTextBrush;
        private static Font _InterstateTextFont;
        private static TextStyle _InterstateText;
        private static Pen _LakePen;
        private static SolidBrush _LakeBrush;
        private static Style _Lake;
        private static SolidBrush _LakeTextBrush;
        private static Font _LakeTextFont;
        private static TextStyle _LakeText;
        private static Image _LightBulbBitmap;
        private static Style _LightBulb;
        private static Image _MagnifyingGlassBitmap;
        private static Style _MagnifyingGlass;
        private static SolidBrush _NationalParkBrush;
        private static Pen _NationalParkPen;
        private static Style _NationalPark;
        private static SolidBrush _NationalParkTextBrush;
        private static Font _NationalParkTextFont;
        private static TextStyle _NationalParkText;
        private static Pen _OceanPen;
        private static SolidBrush _OceanBrush;
        private static Style _Ocean;
        private static Image _RailcarBitmap;
        private static Style _Railcar;
        private static Pen _RailroadPen;
        private static Style _Railroad;
        private static SolidBrush _RailroadTextBrush;
        private static Font _RailroadTextFont;
        private static TextStyle _RailroadText;
        private static SolidBrush _ReservationBrush;
        private static Pen _ReservationPen;
        private static Style _Reservation;
        private static SolidBrush _ReservationTextBrush;
        private static Font _ReservationTextFont;
        private static TextStyle _ReservationText;
        private static Pen _RiverOutlinePen;
        private static Pen _RiverPen;
        private static Style _River;
        private static SolidBrush _RiverTextBrush;
        private static Font _RiverTextFont;
        private static TextStyle _RiverText;
        private static Pen _RoadOutlinePen;
        private static Pen _RoadPen;
        private static OutlinedStyle _Road;
        private static SolidBrush _SelectionBrush;
        private static Pen _SelectionPen;
        private static Style _Selection;
        private static Image _StarBitmap;
        private static Style _Star;
        private static Pen _StatePen;
        private static Style _State;
        private static SolidBrush _StateTextBrush;
        private static Font _StateTextFont;
        private static TextStyle _StateText;
        private static Image _SuccessBitmap;
        private static Style _Success;
        private static Image _TargetBitmap;
        private static Style _Target;
        private static Image _TaxiBitmap;
        private static Style _Taxi;
        private static Pen _TimeZonePen;
        private static Style _TimeZone;
        private static SolidBrush _TimeZoneTextBrush;
        private static Font _TimeZoneTextFont;
        private static TextStyle _TimeZoneText;
        private static SolidBrush _TownBrush;
        private static Style _Town;
        private static Font _TownTextFont;
        private static Pen _TownTextOutlinePen;
        private static SolidBrush _TownTextBrush;
        private static TextStyle _TownText;
        private static Pen _TurnpikeOutlinePen;
        private static Pen _TurnpikePen;
        private static OutlinedStyle _Turnpike;
        private static Image _TurnpikeShieldBitmap;
        private static ImageStyle _TurnpikeShield;
        private static SolidBrush _UrbanAreaBrush;
        private static Pen _UrbanAreaPen;
        private static Style _UrbanArea;
        private static SolidBrush _UrbanAreaTextBrush;
        private static Font _UrbanAreaTextFont;
        private static TextStyle _UrbanAreaText;
        /// <summary>
        /// Runs in three stages whose order matters. First every pen, brush, font, image and
        /// per-feature style is created. Then the public readonly defaults are built, reading
        /// _DefaultPen, _DefaultBrush, _DefaultTextFont and _DefaultTextBrush, which must already
        /// exist. Last, caps, joins and a dash pattern are set on the same Pen objects the styles
        /// were handed.
        /// </summary>
        static Styles()
        {
            //#### Create resources and styles ####
            _AirplaneBitmap=DisposalManager.Image(Properties.Resources.Airplane);
            // Most icon styles wrap their image in ProtectedImageStyle; Bus, DumpTruck and Taxi
            // use ScaledImageStyle instead.
            _Airplane=new ProtectedImageStyle(_AirplaneBitmap);
            _PushPinBitmap=DisposalManager.Image(Properties.Resources.PushPin);
            _PushPin=new ProtectedImageStyle(_PushPinBitmap);
            _AirportTextFont=DisposalManager.Font("Segoe UI",3.0f,FontStyle.Regular);
            // Color.FromArgb(alpha, color) keeps the named color's RGB and replaces only alpha, on
            // a 0 to 255 scale. Here 180 is about 71 percent opaque white, outlining a dark blue
            // label brush at 128, about half opacity.
            _AirportTextOutlinePen=DisposalManager.Pen(Color.FromArgb(180,Color.White),1.2f);
            _AirportTextBrush=DisposalManager.SolidBrush(Color.FromArgb(128,Color.DarkBlue));
            // OutlinedTextStyle takes an outline pen in addition to font, brush, alignment and
            // precision. Airport, city and town labels use it; every other label here is a plain
            // TextStyle without an outline.
            _AirportText=new OutlinedTextStyle(_AirportTextFont,_AirportTextBrush,_AirportTextOutlinePen,LabelAlignment.MiddleRight,LabelAlignmentPrecision.Low);
            _AlarmBitmap=DisposalManager.Image(Properties.Resources.Alarm);
            _Alarm=new ProtectedImageStyle(_AlarmBitmap);
            _AlertBitmap=DisposalManager.Image(Properties.Resources.Alert);
            _Alert=new ProtectedImageStyle(_AlertBitmap);
            _BusBitmap=DisposalManager.Image(Properties.Resources.Bus);
            _Bus=new ScaledImageStyle(_BusBitmap);
            _ChatBitmap=DisposalManager.Image(Properties.Resources.Chat);
            _Chat=new ProtectedImageStyle(_ChatBitmap);
            _checkBitmap=DisposalManager.Image(Properties.Resources.check);
            _check=new ProtectedImageStyle(_checkBitmap);
            // City markers combine a red fill at alpha 200 with a black border 3 wide at the same
            // alpha, both about 78 percent opaque (200 / 255).
            _CityBrush=DisposalManager.SolidBrush(Color.FromArgb(200,Color.Red));
            _CityPen=DisposalManager.Pen(Color.FromArgb(200,Color.Black),3);
            _City=new OutlinedFilledStyle(_CityPen,_CityBrush);
            _CityTextOutlinePen=DisposalManager.Pen(Color.FromArgb(200,Color.White),1.75f);
            _CityTextFont=DisposalManager.Font("Segoe UI",4.2f,FontStyle.Regular);
            _CityTextBrush=DisposalManager.SolidBrush(Color.FromArgb(230,Color.Black));
            _CityText=new OutlinedTextStyle(_CityTextFont,_CityTextBrush,_CityTextOutlinePen,LabelAlignment.MiddleRight,LabelAlignmentPrecision.Low);
            // The four-argument FromArgb sets alpha, red, green and blue directly. Alpha 220 over
            // RGB 242,239,233 gives a nearly opaque light fill, while the border pen is black at
            // alpha 32, about 13 percent.
            _CountryBrush=DisposalManager.SolidBrush(Color.FromArgb(220,242,239,233));
            _CountryPen=DisposalManager.Pen(Color.FromArgb(32,Color.Black),0.7f);
            _CountryTextBrush=DisposalManager.SolidBrush(Color.FromArgb(128,Color.DarkGray));
            // Country and state labels share the largest font size here, 72, against 8 for the
            // default label font and sizes below 1 for highway and interstate labels.
            _CountryTextFont=DisposalManager.Font("Segoe UI",72,FontStyle.Regular);
            _CountryText=new TextStyle(_CountryTextFont,_CountryTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            _Country=new OutlinedFilledStyle(_CountryPen,_CountryBrush);
            // Alpha 11 of 255 is about 4 percent, so county borders come out very faint. The
            // county style is outline-only, with no fill brush.
            _CountyPen=DisposalManager.Pen(Color.FromArgb(11,Color.DarkGreen),1.1f);
            _County=new OutlinedStyle(_CountyPen);
            _CountyTextBrush=DisposalManager.SolidBrush(Color.FromArgb(100,Color.DarkGray));
            _CountyTextFont=DisposalManager.Font("Segoe UI",4,FontStyle.Regular);
            _CountyText=new TextStyle(_CountyTextFont,_CountyTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            // These four default resources have no public accessors of their own. They are used
            // only by the compound defaults built after the per-feature styles.
            _DefaultBrush=DisposalManager.SolidBrush(Color.LightGray);
            _DefaultPen=DisposalManager.Pen(Color.Black,0.1f);
            _DefaultTextBrush=DisposalManager.SolidBrush(Color.Blue);
            _DefaultTextFont=DisposalManager.Font("Segoe UI",8,FontStyle.Regular);
            _DumpTruckBitmap=DisposalManager.Image(Properties.Resources.DumpTruck);
            _DumpTruck=new ScaledImageStyle(_DumpTruckBitmap);
            // Foreign territory is an outline-only style: light gray at alpha 16, about 6 percent,
            // and 0.3 wide.
            _ForeignTerritoryPen=DisposalManager.Pen(Color.FromArgb(16,Color.LightGray),0.3f);
            _ForeignTerritory=new OutlinedStyle(_ForeignTerritoryPen);
            _HighwayOutlinePen=DisposalManager.Pen(Color.FromArgb(64,Color.Black),0.5f);
            // Each road-like line style pairs a wider, darker outline pen with a narrower colored
            // inner pen. Here the outline is 0.5 wide and the inner pen 0.3.
            _HighwayPen=DisposalManager.Pen(Color.FromArgb(240,240,250,115),0.3f);
            _Highway=new OutlinedLineStyle(_HighwayOutlinePen,_HighwayPen);
            // Unlike the other images, the three shield bitmaps are taken straight from
            // Properties.Resources without going through DisposalManager.Image.
            _HighwayShieldBitmap=Properties.Resources.HighwayShield;
            _HighwayShield=new ProtectedImageStyle(_HighwayShieldBitmap);
            _HighwayTextBrush=DisposalManager.SolidBrush(Color.FromArgb(200,Color.Black));
            _HighwayTextFont=DisposalManager.Font("Segoe UI",0.35f,FontStyle.Regular);
            // Highway and interstate labels are MiddleCenter aligned like most labels. Their
            // fonts, 0.35 and 0.6, are the smallest sizes in this class.
            _HighwayText=new TextStyle(_HighwayTextFont,_HighwayTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            _HouseBitmap=DisposalManager.Image(Properties.Resources.House);
            _House=new ProtectedImageStyle(_HouseBitmap);
            _InterstateOutlinePen=DisposalManager.Pen(Color.FromArgb(128,Color.Black),0.6f);
            _InterstatePen=DisposalManager.Pen(Color.FromArgb(240,242,191,36),0.4f);
            // Both interstate pens are centered on the path by default. The 0.6 outline therefore
            // extends 0.3 to each side and the 0.4 inner pen 0.2, leaving a band 0.1 wide per side
            // that only the outline pen reaches.
            _Interstate=new OutlinedLineStyle(_InterstateOutlinePen,_InterstatePen);
            _InterstateShieldBitmap=Properties.Resources.InterstateShield;
            _InterstateShield=new ProtectedImageStyle(_InterstateShieldBitmap);
            // Interstate labels are the only white label text, at alpha 200 and in the only bold
            // font.
            _InterstateTextBrush=DisposalManager.SolidBrush(Color.FromArgb(200,Color.White));
            _InterstateTextFont=DisposalManager.Font("Segoe UI",0.6f,FontStyle.Bold);
            _InterstateText=new TextStyle(_InterstateTextFont,_InterstateTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            // Lake, ocean and river colors share RGB 153,179,204 and differ only in alpha and
            // width. Fills and inner pens use alpha 240, lake and river outlines 120, and the
            // ocean outline 128.
            _LakePen=DisposalManager.Pen(Color.FromArgb(120,153,179,204),0.35f);
            _LakeBrush=DisposalManager.SolidBrush(Color.FromArgb(240,153,179,204));
            _Lake=new OutlinedFilledStyle(_LakePen,_LakeBrush);
            _LakeTextBrush=DisposalManager.SolidBrush(Color.FromArgb(240,Color.Navy));
            // Lake, river, national park and reservation labels are italic; every other label font
            // except the bold interstate one is regular.
            _LakeTextFont=DisposalManager.Font("Segoe UI",5,FontStyle.Italic);
            _LakeText=new TextStyle(_LakeTextFont,_LakeTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            _LightBulbBitmap=DisposalManager.Image(Properties.Resources.LightBulb);
            _LightBulb=new ProtectedImageStyle(_LightBulbBitmap);
            _MagnifyingGlassBitmap=DisposalManager.Image(Properties.Resources.MagnifyingGlass);
            _MagnifyingGlass=new ProtectedImageStyle(_MagnifyingGlassBitmap);
            _NationalParkBrush=DisposalManager.SolidBrush(Color.FromArgb(32,Color.DarkGreen));
            _NationalParkPen=DisposalManager.Pen(Color.FromArgb(32,Color.DarkGreen),0.7f);
            _NationalPark=new OutlinedFilledStyle(_NationalParkPen,_NationalParkBrush);
            _NationalParkTextBrush=DisposalManager.SolidBrush(Color.FromArgb(128,Color.DarkGreen));
            // National park and reservation labels share size 10 italic and differ only in brush
            // color and alpha.
            _NationalParkTextFont=DisposalManager.Font("Segoe UI",10,FontStyle.Italic);
            _NationalParkText=new TextStyle(_NationalParkTextFont,_NationalParkTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            _OceanPen=DisposalManager.Pen(Color.FromArgb(128,153,179,204),1);
            _OceanBrush=DisposalManager.SolidBrush(Color.FromArgb(240,153,179,204));
            _Ocean=new OutlinedFilledStyle(_OceanPen,_OceanBrush);
            _RailcarBitmap=DisposalManager.Image(Properties.Resources.Railcar);
            _Railcar=new ProtectedImageStyle(_RailcarBitmap);
            // RGB 0,0,0 at alpha 32 is faint black. The railroad style draws only this thin line,
            // whose dash pattern is set near the end of the constructor.
            _RailroadPen=DisposalManager.Pen(Color.FromArgb(32,0,0,0),0.1f);
            _Railroad=new OutlinedStyle(_RailroadPen);
            _RailroadTextBrush=DisposalManager.SolidBrush(Color.FromArgb(16,Color.Black));
            _RailroadTextFont=DisposalManager.Font("Segoe UI",1.2f,FontStyle.Regular);
            _RailroadText=new TextStyle(_RailroadTextFont,_RailroadTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            // The reservation fill is dark salmon at alpha 8, about 3 percent, so almost only its
            // salmon border at alpha 82 shows.
            _ReservationBrush=DisposalManager.SolidBrush(Color.FromArgb(8,Color.DarkSalmon));
            _ReservationPen=DisposalManager.Pen(Color.FromArgb(82,Color.Salmon),0.1f);
            _Reservation=new OutlinedFilledStyle(_ReservationPen,_ReservationBrush);
            _ReservationTextBrush=DisposalManager.SolidBrush(Color.FromArgb(104,Color.DarkSalmon));
            _ReservationTextFont=DisposalManager.Font("Segoe UI",10,FontStyle.Italic);
            _ReservationText=new TextStyle(_ReservationTextFont,_ReservationTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            // The river outline at 0.7 and the inner pen at 0.3 leave (0.7 - 0.3) / 2 = 0.2 of
            // outline width on each side of the centered inner stroke.
            _RiverOutlinePen=DisposalManager.Pen(Color.FromArgb(120,153,179,204),0.7f);
            _RiverPen=DisposalManager.Pen(Color.FromArgb(240,153,179,204),0.3f);
            _River=new OutlinedLineStyle(_RiverOutlinePen,_RiverPen);
            _RiverTextBrush=DisposalManager.SolidBrush(Color.FromArgb(240,153,179,204));
            _RiverTextFont=DisposalManager.Font("Segoe UI",2.0f,FontStyle.Italic);
            _RiverText=new TextStyle(_RiverTextFont,_RiverTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            // Ordinary roads use the thinnest pens here: 0.02 for the outline at RGB 171,158,137
            // and 0.01 for the white inner line.
            _RoadOutlinePen=DisposalManager.Pen(Color.FromArgb(64,171,158,137),0.02f);
            _RoadPen=DisposalManager.Pen(Color.FromArgb(200,Color.White),0.01f);
            _Road=new OutlinedLineStyle(_RoadOutlinePen,_RoadPen);
            // Selection pairs an opaque white border 1.5 wide with a black fill at alpha 32, about
            // 13 percent, so whatever lies under a selection stays visible through it.
            _SelectionBrush=DisposalManager.SolidBrush(Color.FromArgb(32,Color.Black));
            _SelectionPen=DisposalManager.Pen(Color.White,1.5f);
            _Selection=new OutlinedFilledStyle(_SelectionPen,_SelectionBrush);
            _StarBitmap=DisposalManager.Image(Properties.Resources.Star);
            _Star=new ProtectedImageStyle(_StarBitmap);
            // State borders are 4.5 wide but only alpha 20, about 8 percent; state labels, at
            // alpha 10, are fainter still.
            _StatePen=DisposalManager.Pen(Color.FromArgb(20,Color.Black),4.5f);
            _State=new OutlinedStyle(_StatePen);
            _StateTextBrush=DisposalManager.SolidBrush(Color.FromArgb(10,Color.Black));
            _StateTextFont=DisposalManager.Font("Segoe UI",72,FontStyle.Regular);
            _StateText=new TextStyle(_StateTextFont,_StateTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            _SuccessBitmap=DisposalManager.Image(Properties.Resources.Success);
            _Success=new ProtectedImageStyle(_SuccessBitmap);
            _TargetBitmap=DisposalManager.Image(Properties.Resources.Target);
            _Target=new ProtectedImageStyle(_TargetBitmap);
            _TaxiBitmap=DisposalManager.Image(Properties.Resources.Taxi);
            _Taxi=new ScaledImageStyle(_TaxiBitmap);
            // Time zone lines use the widest pen here, 6.0, in dark violet at alpha 24.
            _TimeZonePen=DisposalManager.Pen(Color.FromArgb(24,Color.DarkViolet),6.0f);
            _TimeZone=new OutlinedStyle(_TimeZonePen);
            _TimeZoneTextBrush=DisposalManager.SolidBrush(Color.FromArgb(32,Color.DarkViolet));
            _TimeZoneTextFont=DisposalManager.Font("Segoe UI",12,FontStyle.Regular);
            // Only time zone labels use LabelAlignment.Centroid; the other labels here use
            // MiddleCenter, MiddleRight or TopRight.
            _TimeZoneText=new TextStyle(_TimeZoneTextFont,_TimeZoneTextBrush,LabelAlignment.Centroid,LabelAlignmentPrecision.Low);
            _TownBrush=DisposalManager.SolidBrush(Color.FromArgb(180,Color.Black));
            // Town is the only FilledStyle: it has a fill brush and no border pen.
            _Town=new FilledStyle(_TownBrush);
            _TownTextFont=DisposalManager.Font("Segoe UI",1.2f,FontStyle.Regular);
            _TownTextOutlinePen=DisposalManager.Pen(Color.FromArgb(180,Color.White),1.75f);
            _TownTextBrush=DisposalManager.SolidBrush(Color.FromArgb(128,Color.Black));
            // Town labels are aligned TopRight, while city and airport labels use MiddleRight.
            _TownText=new OutlinedTextStyle(_TownTextFont,_TownTextBrush,_TownTextOutlinePen,LabelAlignment.TopRight,LabelAlignmentPrecision.Low);
            _TurnpikeOutlinePen=DisposalManager.Pen(Color.FromArgb(128,Color.Black),0.6f);
            _TurnpikePen=DisposalManager.Pen(Color.FromArgb(240,121,220,111),0.4f);
            _Turnpike=new OutlinedLineStyle(_TurnpikeOutlinePen,_TurnpikePen);
            _TurnpikeShieldBitmap=Properties.Resources.InterstateShield;
            _TurnpikeShield=new ProtectedImageStyle(_TurnpikeShieldBitmap);
            // Urban areas get a white fill at alpha 120, about 47 percent, with a gray border at
            // alpha 32.
            _UrbanAreaBrush=DisposalManager.SolidBrush(Color.FromArgb(120,Color.White));
            _UrbanAreaPen=DisposalManager.Pen(Color.FromArgb(32,Color.Gray),0.1f);
            _UrbanArea=new OutlinedFilledStyle(_UrbanAreaPen,_UrbanAreaBrush);
            _UrbanAreaTextBrush=DisposalManager.SolidBrush(Color.FromArgb(128,Color.DarkGray));
            _UrbanAreaTextFont=DisposalManager.Font("Segoe UI",6,FontStyle.Regular);
            _UrbanAreaText=new TextStyle(_UrbanAreaTextFont,_UrbanAreaTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            //#### Compound styles ####
            Default=new OutlinedFilledStyle(_DefaultPen,_DefaultBrush);
            DefaultLine=new OutlinedStyle(_DefaultPen);
            DefaultText=new TextStyle(_DefaultTextFont,_DefaultTextBrush,LabelAlignment.MiddleCenter,LabelAlignmentPrecision.Low);
            Empty=NullStyle.Empty;
            //#### Configure pens ####
            _CityTextOutlinePen.LineJoin=LineJoin.Bevel;
            _TownTextOutlinePen.LineJoin=LineJoin.Bevel;
            _LakePen.StartCap=LineCap.NoAnchor;
            _LakePen.EndCap=LineCap.NoAnchor;
            _LakePen.EndCap=LineCap.Round;
            // The river inner and outline pens get matching round joins and caps, so both strokes
            // share one shape at ends and bends and the outline band keeps an even width there.
            _RiverPen.LineJoin=LineJoin.Round;
            _RiverPen.StartCap=LineCap.Round;
            _RiverPen.EndCap=LineCap.Round;
            _RiverOutlinePen.LineJoin=LineJoin.Round;
            _RiverOutlinePen.StartCap=LineCap.Round;
            _RiverOutlinePen.EndCap=LineCap.Round;
            // NoAnchor caps leave boundary line ends without any cap shape, and round joins smooth
            // the corners of the country outline.
            _CountryPen.StartCap=LineCap.NoAnchor;
            _CountryPen.EndCap=LineCap.NoAnchor;
            _CountryPen.LineJoin=LineJoin.Round;
            _ForeignTerritoryPen.StartCap=LineCap.NoAnchor;
            _ForeignTerritoryPen.EndCap=LineCap.NoAnchor;
            _ForeignTerritoryPen.LineJoin=LineJoin.Round;
            // The highway, interstate and road pen pairs get round caps and joins on both the
            // inner and the outline pen, so the two strokes of each pair match in shape at ends
            // and turns.
            _HighwayPen.StartCap=LineCap.Round;
            _HighwayPen.EndCap=LineCap.Round;
            _HighwayPen.LineJoin=LineJoin.Round;
            _HighwayOutlinePen.StartCap=LineCap.Round;
            _HighwayOutlinePen.EndCap=LineCap.Round;
            _HighwayOutlinePen.LineJoin=LineJoin.Round;
            _InterstatePen.StartCap=LineCap.Round;
            _InterstatePen.EndCap=LineCap.Round;
            _InterstatePen.LineJoin=LineJoin.Round;
            _InterstateOutlinePen.StartCap=LineCap.Round;
            _InterstateOutlinePen.EndCap=LineCap.Round;
            _InterstateOutlinePen.LineJoin=LineJoin.Round;
            _RoadPen.StartCap=LineCap.Round;
            _RoadPen.EndCap=LineCap.Round;
            _RoadPen.LineJoin=LineJoin.Round;
            _RoadOutlinePen.StartCap=LineCap.Round;
            _RoadOutlinePen.EndCap=LineCap.Round;
            _RoadOutlinePen.LineJoin=LineJoin.Round;
            // GDI+ scales DashPattern entries by the pen width, so with the 0.1-wide railroad pen
            // this gives dashes 0.4 long and gaps 0.2 long.
            _RailroadPen.DashPattern=new[] {4.0f,2.0f};
            _RailroadPen.StartCap=LineCap.NoAnchor;
            _RailroadPen.EndCap=LineCap.NoAnchor;
            // The railroad pen is the only one here given a plain miter join.
            _RailroadPen.LineJoin=LineJoin.Miter;
            _StatePen.StartCap=LineCap.NoAnchor;
            _StatePen.EndCap=LineCap.NoAnchor;
            _StatePen.LineJoin=LineJoin.Round;
            _CountyPen.StartCap=LineCap.NoAnchor;
            _CountyPen.EndCap=LineCap.NoAnchor;
            _CountyPen.LineJoin=LineJoin.Round;
            _TimeZonePen.StartCap=LineCap.NoAnchor;
            _TimeZonePen.EndCap=LineCap.NoAnchor;
            // MiterClipped draws a miter join but clips it when the corner would exceed the pen's
            // miter limit. The time zone, national park and urban area pens use it.
            _TimeZonePen.LineJoin=LineJoin.MiterClipped;
            _NationalParkPen.StartCap=LineCap.NoAnchor;
            _NationalParkPen.EndCap=LineCap.NoAnchor;
            _NationalParkPen.LineJoin=LineJoin.MiterClipped;
            _ReservationPen.StartCap=LineCap.NoAnchor;
            _ReservationPen.EndCap=LineCap.NoAnchor;
            _ReservationPen.LineJoin=LineJoin.Round;
            _UrbanAreaPen.StartCap=LineCap.NoAnchor;
            _UrbanAreaPen.EndCap=LineCap.NoAnchor;
            _UrbanAreaPen.LineJoin=LineJoin.MiterClipped;
        }
        /// <summary>
        /// Each property returns the instance built in the static constructor, so every call yields
        /// the same object. The declared return types are Style, TextStyle, OutlinedStyle or
        /// ImageStyle rather than the concrete classes.
        /// </summary>
        public static Style Airplane { get { return _Airplane; } }
        public static TextStyle AirportText { get { return _AirportText; } }
        public static Style Alarm { get { return _Alarm; } }
        public static Style Alert { get { return _Alert; } }
        public static Style Bus { get { return _Bus; } }
        public static Style Chat { get { return _Chat; } }
        public static Style City { get { return _City; } }
        public static TextStyle CityText { get { return _CityText; } }
        public static Style Country { get { return _Country; } }
        public static TextStyle CountryText { get { return _CountryText; } }
        public static Style County { get { return _County; } }
        public static TextStyle CountyText { get { return _CountyText; } }
        public static Style DumpTruck { get { return _DumpTruck; } }
        public static Style ForeignTerritory { get { return _ForeignTerritory; } }
        /// <summary>
        /// Road-like styles are exposed as OutlinedStyle, unlike the area and icon styles, which
        /// come back as Style.
        /// </summary>
        public static OutlinedStyle Highway { get { return _Highway; } }
        /// <summary>
        /// Shield properties return ImageStyle, while the other icon properties return plain Style.
        /// </summary>
        public static ImageStyle HighwayShield { get { return _HighwayShield; } }
        public static TextStyle HighwayText { get { return _HighwayText; } }
        public static Style House { get { return _House; } }
        public static OutlinedStyle Interstate { get { return _Interstate; } }
        public static ImageStyle InterstateShield { get { return _InterstateShield; } }
        public static TextStyle InterstateText { get { return _InterstateText; } }
        public static Style Lake { get { return _Lake; } }
        public static TextStyle LakeText { get { return _LakeText; } }
        public static Style LightBulb { get { return _LightBulb; } }
        public static Style MagnifyingGlass { get { return _MagnifyingGlass; } }
        public static Style NationalPark { get { return _NationalPark; } }
        public static TextStyle NationalParkText { get { return _NationalParkText; } }
        public static Style Ocean { get { return _Ocean; } }
        /// <summary>
        /// Province and State return the same _State object, so the two names always give identical
        /// styling.
        /// </summary>
        public static Style Province { get { return _State; } }
        public static Style Railcar { get { return _Railcar; } }
        public static Style Railroad { get { return _Railroad; } }
        public static TextStyle RailroadText { get { return _RailroadText; } }
        public static Style Reservation { get { return _Reservation; } }
        public static TextStyle ReservationText { get { return _ReservationText; } }
        public static Style River { get { return _River; } }
        public static TextStyle RiverText { get { return _RiverText; } }
        public static OutlinedStyle Road { get { return _Road; } }
        public static Style Selection { get { return _Selection; } }
        public static Style Star { get { return _Star; } }
        public static Style State { get { return _State; } }
        public static TextStyle StateText { get { return _StateText; } }
        public static Style Success { get { return _Success; } }
        public static Style Target { get { return _Target; } }
        public static Style Taxi { get { return _Taxi; } }
        public static Style TimeZone { get { return _TimeZone; } }
        public static TextStyle TimeZoneText { get { return _TimeZoneText; } }
        public static Style Town { get { return _Town; } }
        public static TextStyle TownText { get { return _TownText; } }
        public static OutlinedStyle Turnpike { get { return _Turnpike; } }
        public static ImageStyle TurnpikeShield { get { return _TurnpikeShield; } }
        public static Style UrbanArea { get { return _UrbanArea; } }
        public static TextStyle UrbanAreaText { get { return _UrbanAreaText; } }
        /// <summary>
        /// As with the other icons, only the style is exposed here; CheckBitmap is the only image
        /// with a public property.
        /// </summary>
        public static Style Pushpin { get { return _PushPin; } }
    }
}
