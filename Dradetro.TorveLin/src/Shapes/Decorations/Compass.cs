/*
 * Draws a semi-transparent four-quadrant compass rose with N, S, E and W letters as an overlay on
 * the map. The constructor builds fixed geometry once through Initialize, in a local frame that
 * pivots on (47,47). Each OnPaint builds a matrix that rotates that frame toward the projected
 * north pole plus the view rotation and moves it to one of nine screen alignments. It then
 * recreates the four quadrant brushes with one-sided shading and fills the paths. Changing
 * Alignment or BearingOrigin raises its event and requests a repaint, and Dispose releases the
 * GDI+ objects held in the fields.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dradetro.TorveLin.Drawing;

namespace Dradetro.TorveLin.Shapes.Decorations {
    public class Compass : Decoration {
        /// <summary>
        /// Reset and rebuilt on every paint, then assigned as the Graphics transform.
        /// </summary>
        private Matrix _Adjustment;
        private ContentAlignment _Alignment;
        private CompassBearingOrigin _BearingOrigin;
        /// <summary>
        /// The quadrant brushes are replaced in each OnPaint, so the colors set in the constructor
        /// only last until the first paint.
        /// </summary>
        private SolidBrush _BrushNE;
        private SolidBrush _BrushNW;
        private SolidBrush _BrushSE;
        private SolidBrush _BrushSW;
        private Font _CardinalFont;
        /// <summary>
        /// _CardinalLetters holds the letters as glyph outlines. _CardinalLettersOutline is a
        /// widened copy of them, painted underneath as a halo.
        /// </summary>
        private GraphicsPath _CardinalLetters;
        private GraphicsPath _CardinalLettersOutline;
        /// <summary>
        /// Merges the four quadrant paths so the outline can be stroked in one call.
        /// </summary>
        private GraphicsPath _CompassShape;
        private GraphicsPath _CompassShapeNE;
        private GraphicsPath _CompassShapeNW;
        private GraphicsPath _CompassShapeSE;
        private GraphicsPath _CompassShapeSW;
        private SolidBrush _LettersBrush;
        private Pen _OutlinePen;

        /// <summary>
        /// Occurs when the Alignment property changes.
        /// </summary>
        public event EventHandler AlignmentChanged;

        /// <summary>
        /// Occurs when the BearingOrigin property changes.
        /// </summary>
        public event EventHandler BearingOriginChanged;

        public Compass() : this(ContentAlignment.TopRight, CompassBearingOrigin.CenterCompass) {
        }

        public Compass(ContentAlignment alignment, CompassBearingOrigin bearingOrigin) {
            _CompassShapeNW = new GraphicsPath();
            _CompassShape = new GraphicsPath();
            _CardinalLetters = new GraphicsPath();
            _CardinalLettersOutline = new GraphicsPath();

            // The letter sizes measured in Initialize, and therefore the letter placement, follow
            // from this 14-point font.
            _CardinalFont = new Font("Segoe UI", 14, FontStyle.Regular);
            _Adjustment = new Matrix();

            _BrushNW = new SolidBrush(Color.FromArgb(32, Color.White));
            _BrushNE = new SolidBrush(Color.FromArgb(32, Color.Gray));
            _BrushSE = new SolidBrush(Color.FromArgb(32, Color.Black));
            _BrushSW = new SolidBrush(Color.FromArgb(32, Color.Gray));

            _LettersBrush = new SolidBrush(Color.FromArgb(140, Color.Black));
            _OutlinePen = new Pen(Color.FromArgb(32, Color.Black), 0.5f);

            _Alignment = alignment;
            _BearingOrigin = bearingOrigin;

            // Initialize reads the NW path, the combined path, the letter path and the font
            // created above, so it must run after them.
            Initialize();
        }

        /// <summary>
        /// Converts alpha, hue in degrees, saturation and a 0 to 1 brightness into a Color. With
        /// zero saturation every channel is b*255; for example b=0.75 gives 191, since
        /// Convert.ToInt32 rounds 191.25. Otherwise fMax and fMin bracket b, the 60-degree sextant
        /// picks which channel gets max, mid and min, and fMid is interpolated inside the sextant.
        /// </summary>
        internal static Color ColorFromAhsb(int a, float h, float s, float b) {
            if (0f == s) {
                return Color.FromArgb(a, Convert.ToInt32(b*255), Convert.ToInt32(b*255), Convert.ToInt32(b*255));
            }

            float fMax, fMid, fMin;

            // At or below 0.5 the spread is b*s on each side, so b=0.5, s=1 gives fMax 1 and fMin
            // 0. Above 0.5 it is mirrored, so b=0.75, s=1 gives fMax 1 and fMin 0.5.
            if (0.5 < b) {
                fMax = b - (b*s) + s;
                fMin = b + (b*s) - s;
            } else {
                fMax = b + (b*s);
                fMin = b - (b*s);
            }

            // The sextant is taken before the wrap. So 330 is sextant 5, then becomes -30 and -0.5
            // after the division below.
            var iSextant = (int) Math.Floor(h/60);
            if (300f <= h) {
                h -= 360f;
            }
            h /= 60f;
            // Turns h into an offset inside the sextant. Example with h=120, s=1, b=0.5: the
            // sextant is 2, h becomes 2 and then 2-2*floor(3/2)=0, so fMid equals fMin (0) and
            // case 2 returns (0,255,0).
            h -= 2f*(float) Math.Floor(((iSextant + 1f)%6f)/2f);
            if (0 == iSextant%2) {
                fMid = h*(fMax - fMin) + fMin;
            } else {
                fMid = fMin - h*(fMax - fMin);
            }

            int iMax = Convert.ToInt32(fMax*255);
            int iMid = Convert.ToInt32(fMid*255);
            int iMin = Convert.ToInt32(fMin*255);

            // Sextant 0, and any value outside 1 to 5 such as 6 from h=360, falls through to the
            // red-dominant return below.
            switch(iSextant) {
                case 1:
                    return Color.FromArgb(a, iMid, iMax, iMin);
                case 2:
                    return Color.FromArgb(a, iMin, iMax, iMid);
                case 3:
                    return Color.FromArgb(a, iMin, iMid, iMax);
                case 4:
                    return Color.FromArgb(a, iMid, iMin, iMax);
                case 5:
                    return Color.FromArgb(a, iMax, iMin, iMid);
            }
            return Color.FromArgb(a, iMax, iMid, iMin);
        }

        /// <summary>
        /// Each field is null-checked and then nulled, so a second call skips objects that were
        /// already released.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (_Adjustment != null) {
                _Adjustment.Dispose();
                _Adjustment = null;
            }

            if (_LettersBrush != null) {
                _LettersBrush.Dispose();
                _LettersBrush = null;
            }

            if (_CompassShapeNW != null) {
                _CompassShapeNW.Dispose();
                _CompassShapeNW = null;
            }
            if (_CompassShapeNE != null) {
                _CompassShapeNE.Dispose();
                _CompassShapeNE = null;
            }
            if (_CompassShapeSW != null) {
                _CompassShapeSW.Dispose();
                _CompassShapeSW = null;
            }
            if (_CompassShapeSE != null) {
                _CompassShapeSE.Dispose();
                _CompassShapeSE = null;
            }
            if (_CompassShape != null) {
                _CompassShape.Dispose();
                _CompassShape = null;
            }
            if (_CardinalLetters != null) {
                _CardinalLetters.Dispose();
                _CardinalLetters = null;
            }
            if (_CardinalLettersOutline != null) {
                _CardinalLettersOutline.Dispose();
                _CardinalLettersOutline = null;
            }

            if (_BrushNW != null) {
                _BrushNW.Dispose();
                _BrushNW = null;
            }
            if (_BrushNE != null) {
                _BrushNE.Dispose();
                _BrushNE = null;
            }
            if (_BrushSE != null) {
                _BrushSE.Dispose();
                _BrushSE = null;
            }
            if (_BrushSW != null) {
                _BrushSW.Dispose();
                _BrushSW = null;
            }

            if (_OutlinePen != null) {
                _OutlinePen.Dispose();
                _OutlinePen = null;
            }
            if (_CardinalFont != null) {
                _CardinalFont.Dispose();
                _CardinalFont = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps a quadrant's direction to a gray level. d is angle+585 modulo 360, and b falls
        /// linearly from 0.95 at d=180 to 0.15 at d=0 or 360. With the compass at angle 0, NW (315)
        /// gets d=180 and b=0.95, NE (45) and SW (225) get 0.55, and SE (135) gets d=0 and b=0.15.
        /// Saturation 0 sends ColorFromAhsb down its gray branch, and alpha is 128.
        /// </summary>
        private Color GetBrightness(double angle) {
            const int a = 128;

            double b = 0, d = (angle + 315 - 90 + 360)%360;

            if ((0 <= d) && (180 >= d)) {
                b = 0.95 - ((1/225.0)*(180 - d));
            } else {
                b = 0.95 - ((1/225.0)*(d - 180));
            }

            // A NaN angle makes b NaN, and a mid gray of 0.5 is used instead.
            return double.IsNaN(b) ? ColorFromAhsb(a, 0, 0, 0.5f) : ColorFromAhsb(a, 0, 0, (float) b);
        }

        /// <summary>
        /// Builds the geometry once in a local frame pivoting on (47,47). OnPaint rotates about the
        /// same point, so the two values must stay equal.
        /// </summary>
        private void Initialize() {
            PointF[] points = new PointF[4];

            // create left top path

            points[0] = new PointF(10f, 47f);
            points[1] = new PointF(38f, 38f);
            points[2] = new PointF(47f, 10f);
            points[3] = new PointF(47f, 47f);

            // The quadrant is a kite with tips at (10,47) and (47,10) and its inner corner at the
            // pivot. The added line is the ridge from (38,38) to the pivot, which shows when the
            // path is stroked.
            _CompassShapeNW.AddPolygon(points);
            _CompassShapeNW.AddLine(new PointF(38, 38), new PointF(47, 47));

            // left top path to right top path

            using(var m = new Matrix()) {
                // The same 90-degree turn about the pivot is applied to a clone of the previous
                // quadrant to yield NE, SE and SW in turn. The tip (10,47) becomes (47,10) and
                // then (84,47), so the rose spans 10 to 84 on both axes.
                m.RotateAt(90, new PointF(47, 47));
                _CompassShapeNE = _CompassShapeNW.Clone()as GraphicsPath;
                _CompassShapeNE.Transform(m); // path at upper right (north-east)

                // right top path to right bottom path

                _CompassShapeSE = _CompassShapeNE.Clone()as GraphicsPath;
                _CompassShapeSE.Transform(m); // path at bottom right (south-east)

                // right bottom path to left bottom path

                _CompassShapeSW = _CompassShapeSE.Clone()as GraphicsPath;
                _CompassShapeSW.Transform(m); // path at left bottom (south-west)
            }

            // Passing false keeps each quadrant as a separate figure in the combined path.
            _CompassShape.AddPath(_CompassShapeNW, false);
            _CompassShape.AddPath(_CompassShapeNE, false);
            _CompassShape.AddPath(_CompassShapeSE, false);
            _CompassShape.AddPath(_CompassShapeSW, false);

            SizeF inlayLetterNorthSize = GraphicsContext.DesktopGraphics.MeasureString("N", _CardinalFont);
            SizeF inlayLetterSouthSize = GraphicsContext.DesktopGraphics.MeasureString("S", _CardinalFont);
            SizeF inlayLetterEastSize = GraphicsContext.DesktopGraphics.MeasureString("E", _CardinalFont);
            SizeF inlayLetterWestSize = GraphicsContext.DesktopGraphics.MeasureString("W", _CardinalFont);

            // These bounds anchor the letters: N goes above the top edge, S at the bottom, W left
            // of the left edge and E right of the right edge. Each letter is centred by its
            // measured size and shifted by fixed pixel nudges.
            RectangleF boundsCompassPath = _CompassShape.GetBounds();

            _CardinalLetters.AddString(
                "N", _CardinalFont.FontFamily, (int) _CardinalFont.Style, _CardinalFont.Size, new PointF(
                    (boundsCompassPath.Left + boundsCompassPath.Width)*0.5f - inlayLetterNorthSize.Width*0.5f + 10,
                    boundsCompassPath.Top - inlayLetterNorthSize.Height + 7), GeographicObject.DefaultStringFormat);
            _CardinalLetters.AddString(
                "S", _CardinalFont.FontFamily, (int) _CardinalFont.Style, _CardinalFont.Size, new PointF(
                    (boundsCompassPath.Left + boundsCompassPath.Width)*0.5f - inlayLetterSouthSize.Width*0.5f + 10,
                    boundsCompassPath.Bottom), GeographicObject.DefaultStringFormat);
            _CardinalLetters.AddString(
                "W", _CardinalFont.FontFamily, (int) _CardinalFont.Style, _CardinalFont.Size, new PointF(
                    boundsCompassPath.Left - inlayLetterWestSize.Width + 11,
                    (boundsCompassPath.Top + boundsCompassPath.Height)*0.5f - inlayLetterWestSize.Height*0.5f + 7),
                GeographicObject.DefaultStringFormat);
            _CardinalLetters.AddString(
                "E", _CardinalFont.FontFamily, (int) _CardinalFont.Style, _CardinalFont.Size, new PointF(
                    boundsCompassPath.Right + 2,
                    (boundsCompassPath.Top + boundsCompassPath.Height)*0.5f - inlayLetterEastSize.Height*0.5f + 7),
                GeographicObject.DefaultStringFormat);

            // The widened clone is a 2-pixel band around every glyph edge. Bevel joins keep sharp
            // letter corners from producing long miter spikes.
            _CardinalLettersOutline = _CardinalLetters.Clone()as GraphicsPath;
            
            using(var pen = new Pen(Color.Black, 2.0f)) {
                pen.LineJoin = LineJoin.Bevel;
                _CardinalLettersOutline.Widen(pen);
            }
        }

        /// <summary>
        /// Returns the direction from point1 to point2 in degrees, offset by 90. A delta of (0,-1)
        /// gives 90+(-90)=0 and (1,0) gives 90, so results range from -90 to 270.
        /// </summary>
        private double LineAngle(PointF point1, PointF point2) {
            double deltaX = point2.X - point1.X;
            double deltaY = point2.Y - point1.Y;
            return 90 + 180.0/Math.PI*Math.Atan2(deltaY, deltaX);
        }

        /// <summary>
        /// Raised only by the Alignment setter, after the field has changed.
        /// </summary>
        protected void OnAlignmentChanged() {
            if (AlignmentChanged != null) {
                AlignmentChanged(this, EventArgs.Empty);
            }
        }

        protected void OnBearingOriginChanged() {
            if (BearingOriginChanged != null) {
                BearingOriginChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Nothing is drawn when Visible is false. The steps run in a fixed order: translate for
        /// alignment, compute north, prepend the rotation, rebuild the brushes, then draw.
        /// </summary>
        protected override void OnPaint(GraphicsContext context) {
            if (Visible) {
                _Adjustment.Reset();

                // Placement is sized from the letter path's bounds rather than the quadrant path,
                // with a 10-pixel margin from the chosen edges.
                RectangleF compassShapeBounds = _CardinalLetters.GetBounds();

                switch(_Alignment) {
                    case ContentAlignment.TopLeft : {
                        _Adjustment.Translate(10, 10, MatrixOrder.Append);
                        break;
                    }
                    case ContentAlignment.TopCenter : {
                        _Adjustment.Translate(
                            context.PixelExtent.Width*0.5f - compassShapeBounds.Width*0.5f, 10, MatrixOrder.Append);
                        break;
                    }
                    case ContentAlignment.TopRight : {
                        // Example: with an 800-pixel-wide view and bounds 100 wide, x is offset by
                        // 800-100-10=690.
                        _Adjustment.Translate(
                            context.PixelExtent.Width - compassShapeBounds.Width - 10, 10, MatrixOrder.Append);
                        break;
                    }
                    case ContentAlignment.MiddleLeft : {
                        _Adjustment.Translate(
                            10, context.PixelExtent.Height*0.5f - compassShapeBounds.Height*0.5f, MatrixOrder.Append);
                        break;
                    }
                    case ContentAlignment.MiddleCenter : {
                        _Adjustment.Translate(
                            context.PixelExtent.Width*0.5f - compassShapeBounds.Width*0.5f,
                            context.PixelExtent.Height*0.5f - compassShapeBounds.Height*0.5f, MatrixOrder.Append);
                        break;
                    }
                    case ContentAlignment.BottomCenter : {
                        _Adjustment.Translate(
                            context.PixelExtent.Width*0.5f - compassShapeBounds.Width*0.5f,
                            context.PixelExtent.Height - compassShapeBounds.Height - 10, MatrixOrder.Append);
                        break;
                    }
                    case ContentAlignment.BottomRight : {
                        _Adjustment.Translate(
                            context.PixelExtent.Width - compassShapeBounds.Width - 10,
                            context.PixelExtent.Height - compassShapeBounds.Height - 10, MatrixOrder.Append);
                        break;
                    }
                    case ContentAlignment.MiddleRight : {
                        _Adjustment.Translate(
                            context.PixelExtent.Width - compassShapeBounds.Width - 10,
                            context.PixelExtent.Height*0.5f - compassShapeBounds.Height*0.5f, MatrixOrder.Append);
                        break;
                    }
                    case ContentAlignment.BottomLeft : {
                        _Adjustment.Translate(
                            10, context.PixelExtent.Height - compassShapeBounds.Height - 10, MatrixOrder.Append);
                        break;
                    }
                }

                double northAngle = 0.0;

                switch(_BearingOrigin) {
                    case CompassBearingOrigin.CenterCompass : {
                        // The compass centre on screen is the bounds' origin plus half its size
                        // plus the alignment offset. ReverseTransform maps that point back into
                        // projected coordinates so it can be compared with the projected north
                        // pole.
                        var center = new PointF(compassShapeBounds.X, compassShapeBounds.Y);

                        center.X += (_Adjustment.OffsetX + compassShapeBounds.Width*0.5f);
                        center.Y += (_Adjustment.OffsetY + compassShapeBounds.Height*0.5f);

                        var ra = new PointF[] { center };
                        context.ReverseTransform.TransformPoints(ra);

                        northAngle = (float) LineAngle(ra[0], context.Projection.ToPointF(Position.NorthPole));
                        break;
                    }
                    case CompassBearingOrigin.CenterScreen : {
                        // Measures from the middle of the projected extent instead, so the bearing
                        // does not depend on where the compass sits.
                        northAngle = (float) LineAngle(
                            context.ProjectedExtent.Center(), context.Projection.ToPointF(Position.NorthPole));
                        break;
                    }
                }


                // Adding the view rotation makes the rose turn with the map.
                double angle = context.Rotation.DecimalDegrees + northAngle;

                // Prepend makes the rotation act in the local frame about (47,47) before the
                // alignment translation. Appending it would spin the translated compass around
                // that point in screen space instead.
                _Adjustment.RotateAt(Convert.ToSingle(angle), new PointF(47, 47), MatrixOrder.Prepend);

                // Each quadrant's shading direction is its diagonal relative to the compass angle:
                // NW at +315, NE at +45, SE at +135 and SW at +225, each modulo 360.
                double angle1 = (angle + (360 - 45))%360;
                double angle2 = (angle + 45)%360;
                double angle3 = (angle + 90 + 45)%360;
                double angle4 = (angle + 180 + 45)%360;

                // The check on _BrushNW stands for all four brushes, which are created and
                // released together in the shown code.
                if (_BrushNW != null) {
                    _BrushNW.Dispose();
                    _BrushNE.Dispose();
                    _BrushSW.Dispose();
                    _BrushSE.Dispose();
                }

                _BrushNW = new SolidBrush(GetBrightness(angle1));
                _BrushNE = new SolidBrush(GetBrightness(angle2));
                _BrushSW = new SolidBrush(GetBrightness(angle4));
                _BrushSE = new SolidBrush(GetBrightness(angle3));

                // The Graphics transform is replaced, not combined with any transform it already
                // had.
                context.Graphics.Transform = _Adjustment;

                context.Graphics.FillPath(_BrushNW, _CompassShapeNW);
                context.Graphics.FillPath(_BrushNE, _CompassShapeNE);
                context.Graphics.FillPath(_BrushSE, _CompassShapeSE);
                context.Graphics.FillPath(_BrushSW, _CompassShapeSW);

                // The outline is stroked over the fills so the edges and inner ridges stay
                // visible.
                context.Graphics.DrawPath(_OutlinePen, _CompassShape);

                // The white halo is filled first and the black glyphs on top of it, so the letters
                // read against dark or light maps.
                context.Graphics.FillPath(new SolidBrush(Color.FromArgb(128, Color.White)), _CardinalLettersOutline);
                context.Graphics.FillPath(new SolidBrush(Color.FromArgb(128, Color.Black)), _CardinalLetters);
            }
        }

        /// <summary>
        /// Setting an equal value does nothing. A new value raises AlignmentChanged and then calls
        /// Refresh.
        /// </summary>
        public ContentAlignment Alignment {
            get {
                return _Alignment;
            }
            set {
                if (!_Alignment.Equals(value)) {
                    _Alignment = value;
                    OnAlignmentChanged();
                    Refresh();
                }
            }
        }

        public CompassBearingOrigin BearingOrigin {
            get {
                return _BearingOrigin;
            }
            // Same pattern as Alignment: only a changed value raises the event and repaints.
            set {
                if (!_BearingOrigin.Equals(value)) {
                    _BearingOrigin = value;
                    OnBearingOriginChanged();
                    Refresh();
                }
            }
        }
    }
}
