using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dradetro.TorveLin.Drawing;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Layer that keeps only unmovable objects and paints them from a cached bitmap larger than the
    /// view, so pans, zooms and rotations inside that bitmap can be drawn without repainting every
    /// object.
    /// </summary>
    public class Cache : Layer
    {
        private Angle _CachedRotation;
        /// <summary>
        /// Fraction of extra width and height added around the view when a cache bitmap is built;
        /// 1.3 inflates each side by 65%, so a 100-unit-wide view caches 230 units.
        /// </summary>
        private static Percent _ExcessPercent = new Percent(1.3f);
        private GraphicsContext _CacheGraphicsContext;
        /// <summary>
        /// Projected extent covered by the cached bitmap; a new paint can reuse the bitmap only
        /// while the view stays inside it.
        /// </summary>
        private RectangleF _OverrunExtent;
        /// <summary>
        /// View extent at the time the cache was built; zooming in below this size forces a rebuild
        /// so the bitmap is never stretched up.
        /// </summary>
        private RectangleF _ProjectedExtentAtCaching;
        private Bitmap _RotatedCacheImage;

        // only the following PaintReasons can use or produce a Bitmap
        private static PaintReason _SupportedBitmapReusePaintReasons = PaintReason.PanDown | PaintReason.PanLeft |
                                                                       PaintReason.PanRight | PaintReason.PanUp;

        /// <summary>
        /// Guards PaintMethod and the cached context, which invalidation handlers and paint methods
        /// can change.
        /// </summary>
        private readonly object SyncRoot;

        public Cache() : base(128)
        {
            SyncRoot = new object();
        }

        public Cache(IEnumerable<GeographicObject> objects) : base(objects)
        {
            SyncRoot = new object();
        }

        public Cache(Layer layer) : base(layer)
        {
            SyncRoot = new object();
        }

        public Cache(List<GeographicObject> objects) : base(objects)
        {
            SyncRoot = new object();
        }

        public Cache(int capacity) : base(capacity)
        {
            SyncRoot = new object();
        }

        public Cache(params GeographicObject[] objects) : base(objects)
        {
            SyncRoot = new object();
        }

        public Cache(Projections.Projection projection, IEnumerable<GeographicObject> objects)
            : base(projection, objects)
        {
            SyncRoot = new object();
        }

        public Cache(Projections.Projection projection, List<GeographicObject> objects) : base(projection, objects)
        {
            SyncRoot = new object();
        }

        public Cache(Projections.Projection projection, params GeographicObject[] objects)
            : base(projection, objects)
        {
            SyncRoot = new object();
        }

        public Cache(Projections.Projection projection, int capacity) : base(projection, capacity)
        {
            SyncRoot = new object();
        }

        /// <summary>
        /// One of the following the following things needs to happen:
        /// 1. PaintMethod is set to PaintExistingUnrotatedBitmap
        /// 2. PaintMethod is set to PaintExistingRotatedBitmap
        /// 3. PaintMethod is set to PaintNewUnrotatedBitmap
        /// 4. PaintMethod is set to PaintNewRotatedBitmap
        /// Whatever we do, we can't permananetly disable painting
        /// </summary>
        public override bool CanPaint(GraphicsContext context)
        {
            // The result depends only on visibility and overlap; the branches below only choose
            // how to paint, so painting is never disabled here.
            bool canPaint = Visible && ProjectedExtent.IntersectsWith(context.ProjectedExtent);

            // With no chosen method or no cached bitmap, a new bitmap must be built, rotated or
            // not to match the view.
            if (PaintMethod == null || _CacheGraphicsContext == null)
            {
                if (context.Rotation.IsEmpty)
                {
                    PaintMethod = PaintNewUnrotatedBitmap;
                }
                else
                {
                    PaintMethod = PaintNewRotatedBitmap;
                }

                return canPaint;
            }

            // we have a cached GraphicsContext so check to see if we can use it

            // Option #1
            if (_OverrunExtent.Contains(context.ProjectedExtent) == true &&
                context.ProjectedExtent.Width >= _ProjectedExtentAtCaching.Width &&
                context.ProjectedExtent.Height >= _ProjectedExtentAtCaching.Height &&
                _CacheGraphicsContext.Settings.Equals(context.Settings))
            {
                if (context.Rotation.IsEmpty)
                {
                    PaintMethod = PaintExistingUnrotatedBitmap;
                }
                else
                {
                    // Corners of the cached extent, mapped through the current rotated transform
                    // to check whether the rotated bitmap still covers the whole control.
                    PointF[] unrotatedExtentCorners = new PointF[4];
                    unrotatedExtentCorners[0] = new PointF(_OverrunExtent.Left, _OverrunExtent.Top);
                    unrotatedExtentCorners[1] = new PointF(_OverrunExtent.Right, _OverrunExtent.Top);
                    unrotatedExtentCorners[2] = new PointF(_OverrunExtent.Right, _OverrunExtent.Bottom);
                    unrotatedExtentCorners[3] = new PointF(_OverrunExtent.Left, _OverrunExtent.Bottom);

                    // unrotatedExtentCorners in this case is really the corners of the new needed extent
                    context.Transform.TransformPoints(unrotatedExtentCorners);

                    PointF[] unrotatedPixelCorners = new PointF[4];
                    unrotatedPixelCorners[0] = PointF.Empty;
                    unrotatedPixelCorners[1] = new PointF(context.PixelExtent.Right, 0);
                    unrotatedPixelCorners[2] = new PointF(context.PixelExtent.Right, context.PixelExtent.Bottom);
                    unrotatedPixelCorners[3] = new PointF(0, context.PixelExtent.Bottom);

                    // if the area of the unrotatedExtentCorners is inside the unrotatedRectangleCorners then 
                    // we don't need a new bitmap because a cached bitmap can be used.  However, if part of the 
                    // unrotatedExtentCorners area is outside of the unrotatedPixelCorners area then we need to
                    // make a new bitmap

                    if (PolyMath.IsIntersecting(unrotatedPixelCorners, true, unrotatedExtentCorners, true))
                    {
                        // Option #2
                        PaintMethod = PaintNewRotatedBitmap;
                    }
                    else
                    {
                        PaintMethod = PaintExistingRotatedBitmap;
                    }
                }

                return canPaint;
            }

            // Option #3
            if (context.Rotation.IsEmpty)
            {
                PaintMethod = PaintNewUnrotatedBitmap;
            }
            else
            {
                PaintMethod = PaintNewRotatedBitmap;
            }

            return canPaint;
        }

        protected override void Dispose(bool disposing)
        {
            if (_CacheGraphicsContext != null)
            {
                try
                {
                    _CacheGraphicsContext.ProjectedImage.Dispose();
                    _CacheGraphicsContext.Dispose();
                }
                catch
                {
                }

                _CacheGraphicsContext = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Grows the extent by ExcessPercent split over both sides; a 200 x 100 extent with 1.3
        /// becomes 460 x 230, keeping the same center.
        /// </summary>
        private RectangleF InflateToOverrunExtent(RectangleF currentExtent)
        {
            RectangleF projectedExtent = currentExtent;
            projectedExtent.Inflate((projectedExtent.Width * _ExcessPercent.Value) * 0.5f,
                                    (projectedExtent.Height * _ExcessPercent.Value) * 0.5f);
            return projectedExtent;
        }

        protected override void OnInvalidated(GeographicObject item)
        {
            base.OnInvalidated(item);

            // Any change to a contained object makes the whole bitmap stale, so it is released and
            // the next CanPaint builds a new one.
            lock (SyncRoot)
            {
                PaintMethod = null;

                if (_CacheGraphicsContext != null)
                {
                    _CacheGraphicsContext.Dispose();
                    _CacheGraphicsContext = null;
                }
            }
        }

        protected override void OnItemAdded(GeographicObject item)
        {
            // Movable objects would leave old positions baked into the cached bitmap, so they are
            // rejected before the base class adds them.
            if (item.IsMovable)
            {
                throw new ArgumentException("item", "Only permanent (unmovable) objects are allowed inside a Cache." +
                                                    "  Consider adding movable objects to a Layer or directly to a " +
                                                    "Map control.");
            }

            base.OnItemAdded(item);

            lock (SyncRoot)
            {
                PaintMethod = null;
            }
        }

        protected override void OnLoaded(GeographicObject item)
        {
            base.OnLoaded(item);

            lock (SyncRoot)
            {
                PaintMethod = null;

                if (_CacheGraphicsContext != null)
                {
                    _CacheGraphicsContext.Dispose();
                    _CacheGraphicsContext = null;
                }
            }
        }

        protected override void OnPaint(GraphicsContext context)
        {
            // CanPaint must have set PaintMethod first; if it is null this call throws.
            PaintMethod(context);
        }

        protected override void OnProjectedExtentNeeded()
        {
            base.OnProjectedExtentNeeded();

            lock (SyncRoot)
            {
                PaintMethod = null;
            }
        }

        protected override void OnProjectionChanged(Projections.Projection previous, Projections.Projection current)
        {
            base.OnProjectionChanged(previous, current);

            // Cached pixels were drawn with the previous projection and cannot be reused.
            lock (SyncRoot)
            {
                PaintMethod = null;

                if (_CacheGraphicsContext != null)
                {
                    _CacheGraphicsContext.Dispose();
                    _CacheGraphicsContext = null;
                }
            }
        }

        private void PaintExistingRotatedBitmap(GraphicsContext context)
        {
            // The rotated copy is rebuilt only when the angle changes; panning at a fixed angle
            // reuses it.
            if (_CachedRotation.Equals(context.Rotation) == false)
            {
                _CachedRotation = context.Rotation;

                if (_RotatedCacheImage != null)
                {
                    _RotatedCacheImage.Dispose();
                }

                _RotatedCacheImage = (Bitmap) _CacheGraphicsContext.ProjectedImage.Clone();

                Graphics g = Graphics.FromImage(_RotatedCacheImage);
                _CacheGraphicsContext.Settings.Apply(g);

                g.Clear(context.BackColor);
                g.CompositingMode = CompositingMode.SourceCopy;

                // Rotates about the bitmap center so the rotated image stays centered on the
                // cached extent.
                Matrix m = new Matrix();
                m.RotateAt((float) context.Rotation.DecimalDegrees,
                           new PointF(_CacheGraphicsContext.PixelExtent.Width*0.5f,
                                      _CacheGraphicsContext.PixelExtent.Height*0.5f),
                           MatrixOrder.Append);

                g.Transform = m;
                g.DrawImage(_CacheGraphicsContext.ProjectedImage, Point.Empty);

                g.Dispose();

                _CacheGraphicsContext.Rotate(context.Rotation);
            }

            // Source rectangle is the unrotated view size in cache pixels, centered on the pixel
            // under the current view center, so the rotated image lines up with the view.
            RectangleF projectedExtent = _CacheGraphicsContext.ToPixelUnrotated(context.UnrotatedProjectedExtent);
            PointF centerPixel = _CacheGraphicsContext.ToPixel(RectangleFHelper.Center(context.ProjectedExtent));
            projectedExtent = RectangleFHelper.CenterOn(projectedExtent, centerPixel);

            // The rotated bitmap is drawn with the unrotated transform, since rotation is already
            // in its pixels; the rotated transform is restored afterwards for later drawing.
            context.Graphics.Transform = context.UnrotatedTransform;
            context.Graphics.DrawImage(_RotatedCacheImage, context.UnrotatedProjectedExtent, projectedExtent,
                                       GraphicsUnit.Pixel);
            context.Graphics.Transform = context.Transform;
        }

        private void PaintExistingUnrotatedBitmap(GraphicsContext context)
        {
            context.Graphics.DrawImage(_CacheGraphicsContext.ProjectedImage, context.ProjectedExtent,
                                       _CacheGraphicsContext.ToPixelUnrotated(context.ProjectedExtent),
                                       GraphicsUnit.Pixel);
        }

        private void PaintNewRotatedBitmap(GraphicsContext context)
        {
            lock (SyncRoot)
            {
                // generate a bitmap that is larger the the current drawing extent so that the cache can be reused
                // for further rotation and panning.  
                //
                // the paint methods to display the cached bitmap will expect ProjectedExtent to be within the cached
                // _ProjectedExtent.  Normally this is not the case when the MapControl is panned becuase we are storing
                // unrotated and projected bitmaps so it may seem normal for the map to be panned and then require a
                // new bitmap.  However, we're not storing an unrotated bitmap but a rotated bitmap.  

                RectangleF newProjectedExtent = InflateToOverrunExtent(context.ProjectedExtent);

                // we need the bitmap to still have a "healthy" square size (not too long or too wide) so that transformations
                // to unrotated (bitmap matrix) and rotated (controll matrix) still look good (overrun the display area).  So,
                // we'll compute the pixel size needed first, and compute the projected extent necessary for that pixel size.
                Rectangle projectedPixels =
                    Rectangle.Round(context.ToPixelUnrotated(newProjectedExtent)); // calculate the desired pixels size
                newProjectedExtent =
                    context.ToProjectedUnrotated(projectedPixels); // calculate the necessary projected extent

                GraphicsContext cachedGraphicsContext = new GraphicsContext(context.Projection, context.Settings,
                                                                            newProjectedExtent, projectedPixels,
                                                                            context.BackColor, new Angle(float.Epsilon),
                                                                            context.PaintReason, false);
                GraphicsContext.InvokePaintStarted(cachedGraphicsContext);
                base.OnPaint(cachedGraphicsContext);

                if (_CacheGraphicsContext != null)
                {
                    _CacheGraphicsContext.Dispose();
                }

                _CacheGraphicsContext = cachedGraphicsContext;
                _OverrunExtent = newProjectedExtent;
                _ProjectedExtentAtCaching = context.ProjectedExtent;
                _CachedRotation = Angle.Empty;

                PaintMethod = PaintExistingRotatedBitmap;
                // Paints right away so this frame is drawn from the new cache rather than left
                // blank.
                PaintMethod(context); // call the alteranate paiint method right now so the control looks good already
            }
        }

        // this paint method assumes that the Transform has already been set for the draw object
        // it is also assumed that the graphicsContext has a Transform without any rotation
        //
        // the general idea is to use rectangles to calculate what areas need painting, but to actually store
        // those areas as a region.  The combination of the rectangle and a region approach compliment each other.  Using
        // regions alone provides imprecise results that is a source for line artifacts.  Making the cache larger than
        // then display region allows an occasional new map to be drawed but icnreases artifacts.  Based on a display size
        // of let's say 1000 x 1000 pixels (XGA monitors) we would need a 1750 x 1750 bitmap cached without using regions
        //
        // by using regions, the cache can try to be only 1x larger than the display 2400 (30% larger) and yet provide reasonable bitmap
        // buffer reuse when panning and zooming
        private void PaintNewUnrotatedBitmap(GraphicsContext context)
        {
            lock (SyncRoot)
            {
                RectangleF newProjectedExtent = InflateToOverrunExtent(context.ProjectedExtent);

                // we need the bitmap to still have a "healthy" square bitmap size (not too long or too wide) so that transformations
                // to unrotated (bitmap matrix) and rotated (controll matrix) still look good (overrun the display area).  So,
                // we'll compute the pixel size needed first, and compute the projected extent necessary for that pixel size.
                Rectangle projectedPixels =
                    Rectangle.Round(context.ToPixelUnrotated(newProjectedExtent)); // calculate the desired pixels size
                newProjectedExtent =
                    context.ToProjectedUnrotated(projectedPixels); // calculate the necessary projected extent

                GraphicsContext newGraphicsContext = new GraphicsContext(context.Projection, context.Settings,
                                                                         newProjectedExtent, projectedPixels,
                                                                         context.BackColor, Angle.Empty,
                                                                         context.PaintReason, false);
                // SourceCopy makes reused and newly drawn areas overwrite pixels instead of
                // blending at their seams.
                newGraphicsContext.Graphics.CompositingMode = CompositingMode.SourceCopy;
                GraphicsContext.InvokePaintStarted(newGraphicsContext);
                newGraphicsContext.Graphics.Clear(context.BackColor);

                // Starts with the whole bitmap to draw; replaced by only the uncovered strips when
                // the old bitmap can be reused.
                RectangleF[] drawAreas = new RectangleF[] { new RectangleF(0, 0, projectedPixels.Width,
                                                                           projectedPixels.Height) }; // starting default

                // we probably have the some cached GraphicsContext we can take advantage of so that the MapControl
                // can be panned "behind the scenes" (without new paint requests).  Then we dont' have to drawn everything
                if (_CacheGraphicsContext != null && _CacheGraphicsContext.Settings.Equals(context.Settings))
                {
                    // a pan is happening so we're halfway to reusing the existing bitmap

                    if ((_SupportedBitmapReusePaintReasons & context.PaintReason) != 0)
                    {
                        if (newProjectedExtent.IntersectsWith(_OverrunExtent) == true)
                        {
                            // see how the newProjectedExtent mismatches the uncalculated _OverrunExtent

                            Region intersection = new Region(newProjectedExtent);

                            // lik the extent and bitmap already created, we get the opposite for the rectangle to draw.
                            // newProjectedBounds - _OverrunExtent
                            intersection.Exclude(_OverrunExtent);

                            // this region represents the areas which we need to draw into the new bitmap.  
                            drawAreas = intersection.GetRegionScans(newGraphicsContext.UnrotatedTransform);

                            intersection.Dispose();

                            // this is the area of the new bitmap that will remain during the transition to a new bitmap, yet will
                            // still be within the new _OverrunExtent.
                            _OverrunExtent.Intersect(newProjectedExtent); // just in case the newProjectedExtent is larger than that tiny bit needed to the edge, or an odd angle

                            // convert to bitmap pixels and re-convert back to projected to
                            // ensure the extent has integer edges so that the existing image redraw
                            // within the new graphicsContext doesn't produce artifacts
                            Rectangle r = Rectangle.Round(_CacheGraphicsContext.ToPixelUnrotated(_OverrunExtent));
                            // Snaps the reused area to whole cache pixels so the copied image
                            // lands on exact pixel boundaries.
                            _OverrunExtent = _CacheGraphicsContext.ToProjectedUnrotated(r);

                            // originally I was using DrawImageUnscaledAndClipped but it produced rectangular artifacts
                            // on the edges of the existing bitmap when drawing to the other bitmap.  The clipping worked fine
                            // but for some reason the result on the display was not definitive

                            // also this should only happen during specific transition

                            // the clipping approach would be less intensive and as long as the image on the screen looked exactly
                            // the same we would be ok

                            newGraphicsContext.Graphics.DrawImage(_CacheGraphicsContext.ProjectedImage, _OverrunExtent,
                                                                  r, GraphicsUnit.Pixel);
                        }
                    }
                }

                int count = drawAreas.Length;

                // Each uncovered strip is painted into its own small context at its own pixel
                // size, then copied into place in the new bitmap.
                for (int i = 0; i < count; i++)
                {
                    RectangleF drawArea = drawAreas[i];
                    Rectangle drawRectangle = Rectangle.Round(drawArea);

                    GraphicsContext drawGC = new GraphicsContext(newGraphicsContext.Projection,
                                                                 newGraphicsContext.Settings,
                                                                 newGraphicsContext.ToProjected(drawArea),
                                                                 new Rectangle(0, 0, drawRectangle.Width,
                                                                               drawRectangle.Height),
                                                                 newGraphicsContext.BackColor, Angle.Empty,
                                                                 newGraphicsContext.PaintReason, false);
                    GraphicsContext.InvokePaintStarted(drawGC);
                    base.OnPaint(drawGC);
                    Rectangle projected =
                        Rectangle.Round(newGraphicsContext.ToPixelUnrotated(drawGC.ProjectedExtent));
                    // The copy target is already in pixels, so the transform is cleared before
                    // drawing.
                    newGraphicsContext.Graphics.ResetTransform();
                    newGraphicsContext.Graphics.DrawImage(drawGC.ProjectedImage, projected, drawGC.PixelExtent,
                                                          GraphicsUnit.Pixel);
                    drawGC.Dispose();
                }

                // The old bitmap is released only after its pixels were copied into the new one.
                if (_CacheGraphicsContext != null)
                {
                    _CacheGraphicsContext.Dispose();
                }

                _CacheGraphicsContext = newGraphicsContext;
                _OverrunExtent = newProjectedExtent;
                _ProjectedExtentAtCaching = context.ProjectedExtent;

                PaintMethod = PaintExistingUnrotatedBitmap;

                _CachedRotation = Angle.Empty; //reset this
                PaintMethod(context); // call the alteranate paiint method right now so the control looks good already
            }
        }

        public override string ToString()
        {
            if (Count == 0)
            {
                return "Cached Layer (Empty)";
            }

            if (_CacheGraphicsContext == null)
            {
                return "Cached Layer (" + Count.ToString() + " items) (Disabled)";
            }
            return "Cached Layer (" + Count.ToString() + " items) (Enabled)";
        }

        /// <summary>
        /// Gets or sets the percent of additional area needed to be painted.
        /// </summary>
        /// <remarks>
        /// When "First" rendered, caches take this additional area into mind.
        /// </remarks>
        public static Percent ExcessPercent
        {
            get { return _ExcessPercent; }
            set
            {
                // Allowed range is 0.10 to 2.50; values outside it throw and leave the setting
                // unchanged.
                if (value.Value < 0.10 || value.Value > 2.50)
                {
                    throw new ArgumentOutOfRangeException("ExcessPercent", "The amount of additional area for a cache" +
                                                                           " cannot be more than 250% the size of the" +
                                                                           " area to paint.  Use a value between 10%" +
                                                                           " and 250%.  The recommended value is between" +
                                                                           " 100% and 200%.");
                }
                _ExcessPercent = value;
            }
        }
    }
}
