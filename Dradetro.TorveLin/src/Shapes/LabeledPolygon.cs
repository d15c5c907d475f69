using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes.IO;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Polygon that carries a text label. The label is built as its own GraphicsPath when the
    /// shape's path is recalculated, fitted and aligned inside the polygon's projected bounds, and
    /// painted after the shape by the method wired into PaintMethod.
    /// </summary>
    public class LabeledPolygon : Polygon, ILabeledGeographicObject
    {
        // The value for the text displayed for the geographic polygon.
        private string _Text;

        // The rendering style to be applied to the text.
        private TextStyle _TextStyle;

        // Stores the fixed text extent set at the time of the text creation routine
        // execution.
        private RectangleF _FixedTextAlignmentExtent;

        // The graphics path for the LabeledPolygon's text.
        private GraphicsPath _TextGraphicsPath;

        // Whether or not text labels should be clipped when a geographic shape
        // is painted.  The idea is that when false, text could be rendered overlapped
        // which could be undesirable.  By enabling text clipping, such as when
        // tiled layers are rendered, the text labels can be avoided.
        private static bool _IsTextClippingEnabled = false;

        // The default text style to apply to all labeled polygons that do not have
        // a text style applied.
        private static TextStyle _DefaultTextStyle =
            new TextStyle(DisposalManager.Font("Segoe UI", 8.0f, FontStyle.Regular),
                          DisposalManager.SolidBrush(Color.Blue),
                          LabelAlignment.Centroid, LabelAlignmentPrecision.Low);

        /// Raised when the Text property value is changed.
        public event EventHandler TextChanged;

        /// Raised when the TextStyle property value is changed.
        public event EventHandler TextStyleChanged;

        // Called by the paint routine to render the polygon and its text.  When text
        // clipping is enabled the text back color is matched to the shape's fill color
        // and the text is excluded from the clipping region.
        private void PaintPathWithText(GraphicsContext context)
        {
            // Both the shape path and the text path are read under the same lock that guards path
            // recalculation, so painting never sees a half-rebuilt label.
            lock (GraphicsPathSyncRoot)
            {
                // The clipping flag is static, so turning it on changes every labeled polygon at
                // once, which suits tiled layers rendered in passes.
                if (IsTextClippingEnabled)
                {
                    // Reading the property forces the shape path to be calculated before it is
                    // painted, and _TextGraphicsPath is filled in by that same calculation.
                    _ = GraphicsPath;

                    // Stays empty when the style is not one of the filled kinds, so the label then
                    // gets no matched back color.
                    Color fill_color = Color.Empty;

                    // Match the text back color to the opaque fill color of the
                    // shape's style.
                    FilledStyle filled_style = Style as FilledStyle;
                    // The checks run in order and a later match overwrites an earlier one. Alpha
                    // is forced to 255 so the label background is opaque even over a translucent
                    // fill.
                    if (filled_style != null)
                        fill_color = Color.FromArgb(255, filled_style.FillColor);

                    OutlinedFilledStyle outlined_filled_style = Style as OutlinedFilledStyle;
                    if (outlined_filled_style != null)
                        fill_color = Color.FromArgb(255, outlined_filled_style.FillColor);

                    UnscaledOutlinedFilledStyle unscaled_outlined_filled_style = Style as UnscaledOutlinedFilledStyle;
                    if (unscaled_outlined_filled_style != null)
                        fill_color = Color.FromArgb(255, unscaled_outlined_filled_style.FillColor);

                    // Set before InvokePaint because the text style reads BackColor while it
                    // paints.
                    _TextStyle.BackColor = fill_color;
                    // The shape is painted before its text so the label sits on top of the fill.
                    Style.InvokePaint(context, GraphicsPath);
                    // This branch uses _TextGraphicsPath without a null check. It relies on
                    // PaintMethod pointing here only after CalculateGraphicsPath has built a text
                    // path.
                    _TextStyle.InvokePaint(context, _TextGraphicsPath);

                    // Setup the clipping so that the previously selected color and
                    // background are not overrendered by adjacent rendering.
                    if (_TextGraphicsPath.GetBounds().Height > context.MinimumProjectedTextSize.Height)
                        context.Graphics.SetClip(_TextGraphicsPath, CombineMode.Exclude);
                }
                else
                {
                    // Without clipping the label is simply drawn over the shape, so it can overlap
                    // labels of neighboring shapes.
                    Style.InvokePaint(context, GraphicsPath);
                    _TextStyle.InvokePaint(context, _TextGraphicsPath);
                }
            }
        }

        // Called by the paint routine to render the polygon and its text for
        // fixed-size (scaled) text styles.
        private void PaintPathWithFixedText(GraphicsContext context)
        {
            // Same lock as PaintPathWithText, because both the shape path and the text path are
            // rebuilt under it.
            lock (GraphicsPathSyncRoot)
            {
                if (IsTextClippingEnabled)
                {
                    // Forces the shape path and the text path to exist before they are used below.
                    _ = GraphicsPath;

                    Color fill_color = Color.Empty;

                    // Match the text back color to the opaque fill color of the
                    // shape's style.
                    FilledStyle filled_style = Style as FilledStyle;
                    // Same fill color matching as PaintPathWithText: the last matching style type
                    // wins and alpha is forced to 255.
                    if (filled_style != null)
                        fill_color = Color.FromArgb(255, filled_style.FillColor);

                    OutlinedFilledStyle outlined_filled_style = Style as OutlinedFilledStyle;
                    if (outlined_filled_style != null)
                        fill_color = Color.FromArgb(255, outlined_filled_style.FillColor);

                    UnscaledOutlinedFilledStyle unscaled_outlined_filled_style = Style as UnscaledOutlinedFilledStyle;
                    if (unscaled_outlined_filled_style != null)
                        fill_color = Color.FromArgb(255, unscaled_outlined_filled_style.FillColor);

                    _TextStyle.BackColor = fill_color;
                    Style.InvokePaint(context, GraphicsPath);

                    // This method is wired up only when _TextStyle implements IScaledTextStyle.
                    // The cast still assumes that style is a ScaledTextStyle, or text_style is
                    // null here.
                    ScaledTextStyle text_style = _TextStyle as ScaledTextStyle;
                    // Works on a clone so the stored text path keeps its creation-time geometry.
                    // Each paint rescales from that same starting point instead of compounding on
                    // the last paint's result.
                    GraphicsPath path = _TextGraphicsPath.Clone() as GraphicsPath;
                    // Fits the cloned text to the current view using the shape bounds saved when
                    // the path was built.
                    text_style.MatchCurrentExtent(context, _FixedTextAlignmentExtent, path);
                    _TextStyle.InvokePaint(context, path);
                    path.Dispose();

                    // Setup the clipping so that the previously selected color and
                    // background are not overrendered by adjacent rendering.
                    if (_TextGraphicsPath.GetBounds().Height > context.MinimumProjectedTextSize.Height)
                        context.Graphics.SetClip(_TextGraphicsPath, CombineMode.Exclude);
                }
                else
                {
                    Style.InvokePaint(context, GraphicsPath);

                    ScaledTextStyle text_style = _TextStyle as ScaledTextStyle;
                    // Each paint clones the path again, so the stored text path is never rescaled
                    // in place.
                    GraphicsPath path = _TextGraphicsPath.Clone() as GraphicsPath;

                    // Adjust the path for the scaled text style and invoke its paint
                    // operation using the adjusted path.
                    text_style.MatchCurrentExtent(context, _FixedTextAlignmentExtent, path);
                    _TextStyle.InvokePaint(context, path);
                    path.Dispose();
                }
            }
        }

        /// <summary>
        /// Every constructor ends by setting _Text and _TextStyle. Overloads without a text style
        /// fall back to the shared static _DefaultTextStyle.
        /// </summary>
        public LabeledPolygon()
            : this(Projection.Default)
        {
        }

        public LabeledPolygon(params Position[] locations)
            : this(null, _DefaultTextStyle, DefaultStyle, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// This overload and the parameterless one start with the shared default text style until
        /// the TextStyle property is set.
        /// </summary>
        public LabeledPolygon(Projection projection)
            : base(projection)
        {
            _TextStyle = _DefaultTextStyle;
        }

        public LabeledPolygon(IEnumerable<Position> locations)
            : this(null, _DefaultTextStyle, DefaultStyle, DefaultSmoothing, locations)
        {
        }

        public LabeledPolygon(List<Position> locations)
            : this(null, _DefaultTextStyle, DefaultStyle, DefaultSmoothing, locations)
        {
        }

        /// <summary>
        /// This overload starts with an empty text. CalculateGraphicsPath turns blank text into
        /// null and paints the shape only.
        /// </summary>
        public LabeledPolygon(Style style, TextStyle textStyle)
            : this(Projection.Default, style, textStyle, String.Empty)
        {
        }

        public LabeledPolygon(Style style, params Position[] locations)
            : this(null, _DefaultTextStyle, style, DefaultSmoothing, locations)
        {
        }

        public LabeledPolygon(Style style, IEnumerable<Position> locations)
            : this(null, _DefaultTextStyle, style, DefaultSmoothing, locations)
        {
        }

        public LabeledPolygon(Projection projection, IEnumerable<Position> locations)
            : this(projection, null, _DefaultTextStyle, DefaultStyle, DefaultSmoothing, locations)
        {
        }

        public LabeledPolygon(Projection projection, List<Position> locations)
            : this(projection, null, _DefaultTextStyle, DefaultStyle, DefaultSmoothing, locations)
        {
        }

        public LabeledPolygon(Projection projection, XmlReader reader)
            : this(projection, null, _DefaultTextStyle, DefaultStyle, DefaultSmoothing, reader)
        {
        }

        public LabeledPolygon(Projection projection, params Position[] locations)
            : this(projection, null, _DefaultTextStyle, DefaultStyle, DefaultSmoothing, locations)
        {
        }

        public LabeledPolygon(Style style, Percent smoothing, params Position[] locations)
            : this(null, _DefaultTextStyle, style, smoothing, locations)
        {
        }

        public LabeledPolygon(Style style, Percent smoothing, IEnumerable<Position> locations)
            : this(null, _DefaultTextStyle, style, smoothing, locations)
        {
        }

        /// <summary>
        /// Same fields as the other overloads, assigned in the opposite order. The order has no
        /// effect because neither value is read here.
        /// </summary>
        public LabeledPolygon(Projection projection, Style style, TextStyle textStyle, string text)
            : base(projection, style)
        {
            _TextStyle = textStyle;
            _Text = text;
        }

        public LabeledPolygon(string text, Style style, Percent smoothing, params Position[] locations)
            : this(text, _DefaultTextStyle, style, smoothing, locations)
        {
        }

        public LabeledPolygon(string text, Style style, Percent smoothing, IEnumerable<Position> locations)
            : this(text, _DefaultTextStyle, style, smoothing, locations)
        {
        }

        public LabeledPolygon(string text, TextStyle textStyle, Style style, params Position[] locations)
            : base(style, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(string text, TextStyle textStyle, Style style, IEnumerable<Position> locations)
            : base(style, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(string text, TextStyle textStyle, Style style, XmlReader reader)
            : base(style, reader)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(Projection projection, Style style, TextStyle textStyle,
                              IEnumerable<Position> locations, string text)
            : base(projection, style, locations)
        {
            _TextStyle = textStyle;
            _Text = text;
        }

        public LabeledPolygon(Projection projection, Style style, TextStyle textStyle,
                              List<Position> locations, string text)
            : base(projection, style, locations)
        {
            _TextStyle = textStyle;
            _Text = text;
        }

        public LabeledPolygon(Projection projection, Style style, TextStyle textStyle,
                              XmlReader reader, string text)
            : base(projection, style, reader)
        {
            _TextStyle = textStyle;
            _Text = text;
        }

        public LabeledPolygon(Projection projection, string text, TextStyle textStyle, Style style,
                              IEnumerable<Position> locations)
            : base(projection, style, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(Projection projection, string text, TextStyle textStyle, Style style,
                              XmlReader reader)
            : base(projection, style, reader)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(Projection projection, string text, TextStyle textStyle, Style style,
                              params Position[] locations)
            : base(projection, style, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(string text, TextStyle textStyle, Style style,
                              Percent smoothing, IEnumerable<Position> locations)
            : base(style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(string text, TextStyle textStyle, Style style,
                              Percent smoothing, params Position[] locations)
            : base(style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(Projection projection, string text, TextStyle textStyle,
                              Style style, Percent smoothing, IEnumerable<Position> locations)
            : base(projection, style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(Projection projection, string text, TextStyle textStyle,
                              Style style, Percent smoothing, params Position[] locations)
            : base(projection, style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(Projection projection, string text, TextStyle textStyle,
                              Style style, Percent smoothing, List<Position> locations)
            : base(projection, style, smoothing, locations)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        public LabeledPolygon(Projection projection, string text, TextStyle textStyle,
                              Style style, Percent smoothing, XmlReader reader)
            : base(projection, style, smoothing, reader)
        {
            _Text = text;
            _TextStyle = textStyle;
        }

        /// Creates the graphics path to be rendered for the geographic object.
        protected override GraphicsPath CalculateGraphicsPath()
        {
            // Call the base implementation first.
            GraphicsPath graphics_path = base.CalculateGraphicsPath();

            // Save the fixed text projected extent so that the fixed extent
            // rendering can be performed properly if used.
            _FixedTextAlignmentExtent = graphics_path.GetBounds();

            // Perform the text rendering if not empty or null.
            if (_Text == null || _Text.Trim().Length == 0)
            {
                // When the text goes blank, an old label path is dropped and the projected extent
                // is marked for recalculation, so it no longer includes the label's area.
                if (_TextGraphicsPath != null)
                {
                    _TextGraphicsPath.Dispose();
                    _TextGraphicsPath = null;
                    IsProjectedExtentNeeded = true;
                }

                // Wireup the paint method for the projected extent only.
                PaintMethod = PaintExistingPath;

                // Set text to null to ensure a match when the default
                // text style is selected.
                _Text = null;
                return graphics_path;
            }

            // Render the text path for the Text.
            if (_TextGraphicsPath == null)
                _TextGraphicsPath = new GraphicsPath();
            else
                _TextGraphicsPath.Reset();

            // The string is laid out at the origin at the font's size. It is moved into place by
            // the transforms that follow.
            _TextGraphicsPath.AddString(_Text, _TextStyle.Font.FontFamily,
                                        (int)_TextStyle.Font.Style, _TextStyle.Font.Size,
                                        PointF.Empty, DefaultStringFormat);

            // Adjust the extent to fit within the projected extent of the
            // geographic shape if necessary.
            RectangleF text_graphics_path_extent = _TextGraphicsPath.GetBounds();

            // Handle resizing defaults for centralized and normal
            // (not-precise, meaning fairly close) text styles.  Does not
            // handle fixed text sizing.
            Matrix transformation_matrix = new Matrix();

            // Only non-scaled styles with a non-zero precision are shrunk here. Scaled styles are
            // fitted to the view at paint time instead.
            if (_TextStyle.AlignmentPrecision != 0
                && !(_TextStyle is IScaledTextStyle))
            {
                // Shrinks the text only when it is larger than the shape in at least one
                // direction.
                if (text_graphics_path_extent.Width > ProjectedExtent.Width
                    || text_graphics_path_extent.Height > ProjectedExtent.Height)
                {
                    // The smaller ratio is applied to both axes, so the text keeps its aspect
                    // ratio. Example: a 200x20 label in a 100x50 shape gives factors 0.5 and 2.5,
                    // so it is scaled by 0.5 to 100x10.
                    float x_factor = ProjectedExtent.Width / text_graphics_path_extent.Width;
                    float y_factor = ProjectedExtent.Height / text_graphics_path_extent.Height;

                    if (x_factor < y_factor)
                        transformation_matrix.Scale(x_factor, x_factor);
                    else
                        transformation_matrix.Scale(y_factor, y_factor);

                    _TextGraphicsPath.Transform(transformation_matrix);

                    // The bounds are read again after scaling because the translation below needs
                    // the new top-left corner. The matrix is then cleared so the scale is not
                    // applied twice.
                    text_graphics_path_extent = _TextGraphicsPath.GetBounds();
                    transformation_matrix.Reset();
                }
            }

            // Translate the text path's extent first and then align it
            // to match the TextStyle Alignment mode.
            transformation_matrix.Translate(-text_graphics_path_extent.Left,
                                            -text_graphics_path_extent.Top,
                                            MatrixOrder.Append);

            // Adjusts the shape's text graphics path for Alignment settings
            // other than for the Centroid or ShrinkToFit.
            switch (_TextStyle.Alignment)
            {
                // For the nine box alignments the text style positions the path inside the saved
                // shape bounds itself. The origin translation set up above is not applied on this
                // path.
                case LabelAlignment.TopLeft:
                case LabelAlignment.TopCenter:
                case LabelAlignment.TopRight:
                case LabelAlignment.MiddleLeft:
                case LabelAlignment.MiddleCenter:
                case LabelAlignment.MiddleRight:
                case LabelAlignment.BottomLeft:
                case LabelAlignment.BottomCenter:
                case LabelAlignment.BottomRight:
                    // Align the extent to the proper location.
                    text_graphics_path_extent = _TextStyle.MatchCurrentExtent(_FixedTextAlignmentExtent, _TextGraphicsPath);
                    break;

                // Centers the label's bounding box on the projected centroid. The label can still
                // extend past the edge of a concave or thin shape.
                case LabelAlignment.Centroid:
                {
                    // Define the anchor point as the centroid anchor point of the polygon
                    // using the projection defined at the time of object creation.
                    PointF anchor_point = Projection.ToPointF(Centroid);

                    // Translate the geographic path to match the offset between its top
                    // left corner and the anchor point to add it's offset.
                    transformation_matrix.Translate(anchor_point.X - (text_graphics_path_extent.Width * 0.5f),
                                                    anchor_point.Y - (text_graphics_path_extent.Height * 0.5f),
                                                    MatrixOrder.Append);

                    //Apply the transformation and get the extent of the new path shaped.
                    _TextGraphicsPath.Transform(transformation_matrix);
                    text_graphics_path_extent = _TextGraphicsPath.GetBounds();
                    break;
                }

                // Centers the text on the centroid first, then shrinks it step by step until its
                // corners fall inside the shape's outline.
                case LabelAlignment.ShrinkToFit:
                {
                    // This sizing algorithm only works for centralized spatial
                    // styles meaning that the shape must have been relatively
                    // small in order for the centralized labels to be effective.
                    // Because we can't always predict which style the user will
                    // apply, it is best to check for large deviations in the
                    // shape before adjusting labels in these cases.

                    // First center the text in the center of the shape.

                    // Define the anchor point as the centroid anchor point of the polygon
                    // using the projection defined at the time of object creation.
                    PointF anchor_point = Projection.ToPointF(Centroid);

                    // Translate the geographic path to match the offset between its top
                    // left corner and the anchor point to add it's offset.
                    transformation_matrix.Translate(anchor_point.X - (text_graphics_path_extent.Width * 0.5f),
                                                    anchor_point.Y - (text_graphics_path_extent.Height * 0.5f),
                                                    MatrixOrder.Append);

                    //Apply the transformation and get the extent of the new path shaped.
                    _TextGraphicsPath.Transform(transformation_matrix);
                    text_graphics_path_extent = _TextGraphicsPath.GetBounds();

                    //Then determine if the text's corners fall inside the currently
                    //generated path.
                    PointF top_left = new PointF(text_graphics_path_extent.Left, text_graphics_path_extent.Top);
                    PointF top_right = new PointF(text_graphics_path_extent.Right, text_graphics_path_extent.Top);
                    PointF bottom_left = new PointF(text_graphics_path_extent.Left, text_graphics_path_extent.Bottom);
                    PointF bottom_right = new PointF(text_graphics_path_extent.Right, text_graphics_path_extent.Bottom);

                    //If the corners are not visible then shrink the font size of the text
                    //until the text can be properly aligned.
                    if (_TextStyle.AlignmentPrecision == LabelAlignmentPrecision.Medium
                        || !graphics_path.IsVisible(top_left)
                        || (_TextStyle.AlignmentPrecision == LabelAlignmentPrecision.High
                            && (!graphics_path.IsVisible(top_left)
                                || !graphics_path.IsVisible(top_right)
                                || !graphics_path.IsVisible(bottom_left)
                                || !graphics_path.IsVisible(bottom_right))))
                    {
                        //Declares how much the graphics path is sized by at each iteration
                        //as a percentage of the extent.
                        float x_percentage_adjustment = 0.01f;
                        // Each step moves an edge by 1% of the text size, while the final scale
                        // uses 2% per quarter point collected in scale_percentage.
                        float y_percentage_adjustment = x_percentage_adjustment * 2.0f;

                        // This will determine the number of times to iterate until
                        // the shape has been resized enough.
                        int number_of_iterations = (int)Math.Round(1.0f / y_percentage_adjustment) - 1;

                        // Declare the total amount of inflation to apply to the width
                        // and height of the graphics extent.
                        float horizontal_inflation = 0.0f;
                        float vertical_inflation = 0.0f;

                        // Declare the total percentage by which to shrink the text extent.
                        float scale_percentage = 0.0f;

                        // Declare the adjustment amount for the text offset.
                        float offet_tranform_x_adjustment = 0.0f;
                        float offet_tranform_y_adjustment = 0.0f;

                        // Finally declare the amount of offset transform for the path.
                        PointF offset = new PointF(text_graphics_path_extent.Left, text_graphics_path_extent.Top);

                        // Reset the transformation matrix that is presently aligning the
                        // text to match the Alignment setting.
                        transformation_matrix.Reset();

                        // Translate the text path's extent first and then align it
                        // to match the TextStyle Alignment mode.
                        transformation_matrix.Translate(-text_graphics_path_extent.Left,
                                                        -text_graphics_path_extent.Top,
                                                        MatrixOrder.Append);

                        // Moves the path back to the origin so the final scale does not also shift
                        // it. The corner points below still hold centroid-relative coordinates.
                        _TextGraphicsPath.Transform(transformation_matrix);

                        // Example: for 80x12 text the edges move by 0.8 and 0.12 per step.
                        offet_tranform_x_adjustment = text_graphics_path_extent.Width * x_percentage_adjustment;
                        offet_tranform_y_adjustment = text_graphics_path_extent.Height * x_percentage_adjustment;

                        horizontal_inflation = -(text_graphics_path_extent.Width * x_percentage_adjustment);
                        vertical_inflation = -(text_graphics_path_extent.Height * x_percentage_adjustment);

                        // Each step works only on the rectangle and its corners. The text path is
                        // scaled once, when the corners fit.
                        for (int number_iterations_performed = 0; number_iterations_performed <= number_of_iterations; number_iterations_performed++)
                        {
                            if (_TextStyle.AlignmentPrecision == LabelAlignmentPrecision.Medium
                                || (_TextStyle.AlignmentPrecision == LabelAlignmentPrecision.High
                                    && (!graphics_path.IsVisible(top_left)
                                        || !graphics_path.IsVisible(top_right)
                                        || !graphics_path.IsVisible(bottom_left)
                                        || !graphics_path.IsVisible(bottom_right))))
                            {
                                // Perform the inflation for the medium precision setting.
                                if (_TextStyle.AlignmentPrecision == LabelAlignmentPrecision.Medium)
                                {
                                    // Medium shrinks the rectangle evenly on all four sides at
                                    // each step.
                                    text_graphics_path_extent.Inflate(horizontal_inflation, vertical_inflation);
                                    scale_percentage = scale_percentage + 1.0f;
                                }
                                else if (_TextStyle.AlignmentPrecision == LabelAlignmentPrecision.High)
                                {
                                    // Perform the inflation for the high precision setting.
                                    if (!graphics_path.IsVisible(top_left)
                                        || !graphics_path.IsVisible(bottom_left))
                                    {
                                        // High moves only the edges that have a corner outside the
                                        // shape, adding 0.25 to the scale for each edge it moves.
                                        text_graphics_path_extent.X = text_graphics_path_extent.X + offet_tranform_x_adjustment;
                                        text_graphics_path_extent.Width = text_graphics_path_extent.Width - offet_tranform_x_adjustment;
                                        scale_percentage = scale_percentage + 0.25f;
                                    }

                                    //Update the top left and bottom left to check their visibility.
                                    top_left = new PointF(text_graphics_path_extent.Left, text_graphics_path_extent.Top);
                                    bottom_left = new PointF(text_graphics_path_extent.Left, text_graphics_path_extent.Bottom);

                                    if (!graphics_path.IsVisible(top_left)
                                        || !graphics_path.IsVisible(top_right))
                                    {
                                        text_graphics_path_extent.Y = text_graphics_path_extent.Y + offet_tranform_y_adjustment;
                                        text_graphics_path_extent.Height = text_graphics_path_extent.Height - offet_tranform_y_adjustment;
                                        scale_percentage = scale_percentage + 0.25f;
                                    }

                                    //Update the top left and top right to check their visibility.
                                    top_left = new PointF(text_graphics_path_extent.Left, text_graphics_path_extent.Top);
                                    top_right = new PointF(text_graphics_path_extent.Right, text_graphics_path_extent.Top);

                                    if (!graphics_path.IsVisible(bottom_left)
                                        || !graphics_path.IsVisible(bottom_right))
                                    {
                                        // vertical_inflation is negative, so adding it raises the
                                        // bottom edge.
                                        text_graphics_path_extent.Height = text_graphics_path_extent.Height + vertical_inflation;
                                        scale_percentage = scale_percentage + 0.25f;
                                    }

                                    //Update the bottom left and bottom right to check their visibility.
                                    bottom_left = new PointF(text_graphics_path_extent.Left, text_graphics_path_extent.Bottom);
                                    bottom_right = new PointF(text_graphics_path_extent.Right, text_graphics_path_extent.Bottom);

                                    if (!graphics_path.IsVisible(top_right)
                                        || !graphics_path.IsVisible(bottom_right))
                                    {
                                        // horizontal_inflation is negative, so adding it pulls in
                                        // the right edge.
                                        text_graphics_path_extent.Width = text_graphics_path_extent.Width + horizontal_inflation;
                                        scale_percentage = scale_percentage + 0.25f;
                                    }
                                }
                            }

                            //Update the coordinates for the corners.
                            top_left = new PointF(text_graphics_path_extent.Left, text_graphics_path_extent.Top);
                            top_right = new PointF(text_graphics_path_extent.Right, text_graphics_path_extent.Top);
                            bottom_left = new PointF(text_graphics_path_extent.Left, text_graphics_path_extent.Bottom);
                            bottom_right = new PointF(text_graphics_path_extent.Right, text_graphics_path_extent.Bottom);
                            // The rectangle's current top-left corner becomes the place the text
                            // is moved to after the loop.
                            offset = top_left;

                            // && binds tighter than ||, so this reads as (Medium and top-left
                            // inside) or (High and all four corners inside).
                            if (_TextStyle.AlignmentPrecision == LabelAlignmentPrecision.Medium
                                && graphics_path.IsVisible(top_left)
                                || (_TextStyle.AlignmentPrecision == LabelAlignmentPrecision.High
                                    && graphics_path.IsVisible(top_left)
                                    && graphics_path.IsVisible(top_right)
                                    && graphics_path.IsVisible(bottom_left)
                                    && graphics_path.IsVisible(bottom_right)))
                            {
                                transformation_matrix.Reset();

                                // Resize the text graphics path to fit inside the shape.
                                transformation_matrix.Scale(1.0f - (scale_percentage * y_percentage_adjustment),
                                                            1.0f - (scale_percentage * y_percentage_adjustment));

                                _TextGraphicsPath.Transform(transformation_matrix);

                                // Break out of the loop, the size has been matched.
                                break;
                            }
                        }

                        // Perform a final translation on the location of the text for the
                        // correct offset.
                        transformation_matrix.Reset();
                        // Places the text, scaled while at the origin, at the top-left corner of
                        // the fitted rectangle.
                        transformation_matrix.Translate(offset.X, offset.Y, MatrixOrder.Append);

                        // Transform the path.
                        _TextGraphicsPath.Transform(transformation_matrix);

                        // Get the bounds.
                        text_graphics_path_extent = _TextGraphicsPath.GetBounds();
                    }
                    break;
                }
            }

            // Clean up used resources.
            transformation_matrix.Dispose();

            // Wireup the specialized paint method for ScaledTextStyles
            // for fixed/constant-sized text within polygon shapes.
            if (_TextStyle is IScaledTextStyle)
                PaintMethod = PaintPathWithFixedText;
            else
                PaintMethod = PaintPathWithText;

            // Update the projected extent used for tiled layering and custom rendering
            // to ensure the enntire polygon is rendered instead of just the polygon
            // boundaries.
            OverrideProjectedExtent(RectangleF.Union(_FixedTextAlignmentExtent, text_graphics_path_extent));

            return graphics_path;
        }

        /// Disposes or finalizes the GeographicObject instance.
        protected override void Dispose(bool disposing)
        {
            // Dispose of the _TextGraphicsPath if it exists.
            if (_TextGraphicsPath != null)
            {
                // Any exception from disposing the text path is swallowed, and the field is still
                // cleared so the path is never disposed twice.
                try
                {
                    _TextGraphicsPath.Dispose();
                }
                catch
                {
                }
                finally
                {
                    _TextGraphicsPath = null;
                }
            }

            // Dispose of anything else attached to the class instance.
            if (disposing)
                _TextStyle = null;

            // Finally, call the base objects' dispose operation (especially
            // in regards to the GraphicsPath).
            base.Dispose(disposing);
        }

        /// For custom serialization.  Reads from the specified XmlReader.
        protected override void OnReadXml(XmlReader reader)
        {
            // A GML name element fills the label text. Every other element is handled by the base
            // polygon reader.
            if (reader.LocalName.Equals(GmlFile.ElementName, StringComparison.Ordinal))
            {
                _Text = reader.ReadElementContentAsString();
                return;
            }

            base.OnReadXml(reader);
        }

        /// Raises the TextChanged event.
        protected virtual void OnTextChanged()
        {
            if (TextChanged != null)
                TextChanged(this, EventArgs.Empty);
        }

        /// Raises the TextStyleChanged event.
        protected virtual void OnTextStyleChanged()
        {
            if (TextStyleChanged != null)
                TextStyleChanged(this, EventArgs.Empty);
        }

        /// Searches the geographic object for occurences of the specified text.
        public override void Search(string text, bool exactMatch, List<GeographicObject> results)
        {
            // Adds nothing once the shared result list has reached MaximumSearchResults. Objects
            // that are hidden, not searchable or unlabeled are skipped too.
            if (IsSearchable && _Text != null && results.Count < GeographicObject.MaximumSearchResults && Visible)
            {
                if (exactMatch)
                {
                    // An exact match is ordinal and case-sensitive. A partial match ignores case
                    // using the current culture.
                    if (text.Equals(_Text, StringComparison.Ordinal))
                        results.Add(this);
                }
                else if (_Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    results.Add(this);
                }
            }
        }

        /// Returns the text associated with the object instance.
        public override string ToString()
        {
            if (_Text != null)
                return _Text;
            return base.ToString();
        }

        /// For custom serialization, writes to the specified Streamthe XML representation of the object.
        public override void WriteXml(XmlWriter writer)
        {
            // The type name of the object instance.
            string type_name = GetType().ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // The type name has been lower-cased and is compared with "labeledpolygon", so a
            // wrapper element is written for derived types only.
            type_name = type_name.Substring(type_name.LastIndexOf(".") + 1);

            // Write the type element if necessary.
            if (!type_name.Equals("labeledpolygon"))
                writer.WriteStartElement("Dradetro.TorveLin.", type_name, TorveLinXmlNamespace);

            // Write start feature.
            writer.WriteStartElement(GmlXmlPrefix, "featureMember", GmlXmlNamespace);

            // Write the name element if necessary.
            if (_Text != null)
            {
                writer.WriteStartElement(GmlXmlPrefix, "name", GmlXmlNamespace);
                writer.WriteString(_Text);
                writer.WriteEndElement(); // Close the name element
            }

            // Write the extent when IsExtentSerialized is true...
            if (GeographicObject.IsExtentSerialized)
            {
                writer.WriteStartElement(GmlXmlPrefix, "boundedBy", GmlXmlNamespace);

                // Write the extent.
                Extent.GeographicRectangle.WriteXml(writer);

                // Close the boundedBy element.
                writer.WriteEndElement();
            }

            // Gml specific details (NOT "TorveLin-specific"). Start polygon.
            writer.WriteStartElement(GmlXmlPrefix, "Polygon", GmlXmlNamespace);

            // Exterior ring element.
            writer.WriteStartElement(GmlXmlPrefix, "exterior", GmlXmlNamespace);

            // Write the Positions for the polygon.
            WriteXmlPositionList(writer);

            // Close the exterior ring element.
            writer.WriteEndElement();

            // Write the positions for any holes in the polygon.
            if (Holes != null && Holes.Count > 0)
            {
                // Each hole is written as its own GML interior ring, after the exterior ring.
                for (int i = 0; i < Holes.Count; i++)
                {
                    // Write the polygon hole start element.
                    writer.WriteStartElement(GmlXmlPrefix, "interior", GmlXmlNamespace);

                    // Write the hole.
                    Holes[i].WriteXmlPositionList(writer);

                    // Close the interior hole element.
                    writer.WriteEndElement();
                }
            }

            // Close the polygon element.
            writer.WriteEndElement();

            // Close the featureMember element.
            writer.WriteEndElement();

            // Write the end element for the type if necessary.
            if (!type_name.Equals("labeledpolygon"))
            {
                // Close the type element.
                writer.WriteEndElement();
            }
        }

        /// The default style for text that is rendered within a LabeledPolygon.
        public static TextStyle DefaultTextStyle
        {
            get { return _DefaultTextStyle; }
            set
            {
                // Null is refused because constructors hand this style to new polygons and paint
                // code reads it without null checks.
                if (value == null)
                    throw new ArgumentNullException("value", "The default text style for Polygons cannot be null.  Use a value of NullStyle.Empty instead.");
                _DefaultTextStyle = value;
            }
        }

        /// Gets the GraphicsPath for the textual characters of the geographic object.
        GraphicsPath ILabeledGeographicObject.TextGraphicsPath
        {
            get { return _TextGraphicsPath; }
        }

        /// Whether or not text label clipping is enabled.  When enabled the text will have its
        /// surrounding color matched to the fill color if the style used is a filled style.
        /// When false this is void and ignored.
        public static bool IsTextClippingEnabled
        {
            get { return _IsTextClippingEnabled; }
            set { _IsTextClippingEnabled = value; }
        }

        /// Gets or sets the text displayed for the geographic polygon.  Can be empty or null if choose to.
        public string Text
        {
            get { return _Text; }
            set
            {
                // The outer check is true whenever the current text is null. The inner check then
                // skips the update when it would go from null to null or to an empty string.
                if (_Text == null || !_Text.Equals(value))
                {
                    if (_Text != null || !String.IsNullOrEmpty(value))
                    {
                        // An empty or null value clears the text to null, so the label and its
                        // path are dropped on the next recalculation.
                        if (_Text != null && String.IsNullOrEmpty(value))
                            _Text = null;
                        else
                            _Text = value;
                        OnTextChanged();
                        // The changed event is raised before the path is marked stale, so a
                        // handler still sees the old label geometry.
                        IsGraphicsPathNeeded = true;
                    }
                }
            }
        }

        /// Accessible by derived types for accessing the internal _TextGraphicsPath.
        protected GraphicsPath TextGraphicsPath
        {
            get { return _TextGraphicsPath; }
        }

        /// The TextStyle applied to the geographic polygon's text.
        public TextStyle TextStyle
        {
            get { return _TextStyle; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value", "The text style of a labeled polygon cannot be null.");

                // Both the extent and the path are marked stale, because a new font or alignment
                // changes both the label's size and its position.
                if (_TextStyle == null || !_TextStyle.Equals(value))
                {
                    _TextStyle = value;
                    IsProjectedExtentNeeded = true;
                    IsGraphicsPathNeeded = true;
                    OnTextStyleChanged();
                    Refresh();
                }
            }
        }
    }
}
