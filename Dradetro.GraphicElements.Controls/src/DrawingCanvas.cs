/*
 * Extends Canvas with its own ordered Visuals list, which backs VisualChildrenCount and
 * GetVisualChild, so WPF draws and hit-tests children in that list's order. The Visual overloads
 * attach bare visuals with AddVisualChild and AddLogicalChild, while the UIElement overloads go
 * through Children and also record the element in Visuals. BringToFront and SendBack reorder by
 * removing an element and adding it again at the end or at the start. The hit-test helpers gather
 * what lies under a point, either by sampling a grid around it or by collecting every hit at the
 * exact point.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Dradetro.GraphicElements.Controls
{
    public class DrawingCanvas : Canvas
    {
        /// <summary>
        /// GetVisuals samples offsets from minus to plus these margins on each axis, so 3 and 3
        /// give 7 × 7 = 49 points.
        /// </summary>
        internal int XClickMargin = 3;
        internal int YClickMargin = 3;
        /// <summary>
        /// Filled by MyHitTestResult during GetAllVisualsInPoint and replaced by a new list at the
        /// start of each call.
        /// </summary>
        private ArrayList _hitResultsList = new ArrayList();

        public DrawingCanvas()
        {
            Visuals = new List<Visual>();
            IsMouseOverWorkBlock = false;
        }

        public bool IsMouseOverWorkBlock { get; set; }
        /// <summary>
        /// Counting Visuals instead of the Panel's own children means an element in Children but
        /// not in Visuals is not enumerated as a visual child.
        /// </summary>
        protected override int VisualChildrenCount => Visuals.Count;

        public List<Visual> Visuals { get; private set; }

        public void AddVisual(Visual visual)
        {
            // The tag must be non-null with a non-empty string form; otherwise the method throws
            // before either list changes.
            if ((visual.GetValue(FrameworkElement.TagProperty) == null) ||
                (visual.GetValue(FrameworkElement.TagProperty).ToString() == string.Empty))
            {
                throw new Exception("Empty tag visual");
            }

            Visuals.Add(visual);
            AddVisualChild(visual);
            AddLogicalChild(visual);
        }

        internal void AddVisual(int index, UIElement element)
        {
            // The same index is used for both lists, so positions match only while they hold the
            // same elements in the same order.
            Visuals.Insert(index, element);
            Children.Insert(index, element);
        }

        public void AddVisual(UIElement element)
        {
            Visuals.Add(element);
            Children.Add(element);
        }

        public void BringToFront(UIElement uiElement)
        {
            // Re-adding appends to Visuals, which gives the element the highest child index, so it
            // draws on top.
            RemoveVisual(uiElement);
            AddVisual(uiElement);
        }

        public void BringToFront(Visual visual)
        {
            RemoveVisual(visual);
            AddVisual(visual);
        }

        public void SendBack(UIElement uiElement)
        {
            RemoveVisual(uiElement);
            // Inserting at index 0 makes it the first child drawn, beneath all others.
            AddVisual(0, uiElement);
        }

        /// <summary>
        /// This will remove all elements. Except for First one (A Dummy"-Rectangle to get the
        /// visual representation you want). Remove visuals too
        /// </summary>
        public void ClearChildrenFast()
        {
            // The loop stops above index 0, so Children[0] stays, but ClearVisuals then empties
            // Visuals completely, including that child's entry.
            for (var count = Children.Count - 1; count > 0; count--)
            {
                Children.RemoveAt(count);
            }
            ClearVisuals();
        }

        public void ClearChildren()
        {
            // Copied to a list first because removing from Children while enumerating it would
            // break the enumeration.
            var toRemove = Children.Cast<UIElement>().ToList();

            foreach (var element in toRemove)
            {
                Children.Remove(element);
                Visuals.Remove(element);
            }

            // Also detaches bare visuals added through AddVisual(Visual), which never entered
            // Children.
            ClearVisuals();
            toRemove.Clear();
        }

        public void RemoveChild(Visual element)
        {
            // The cast throws if the element is not a UIElement. The element is also dropped from Visuals.
            Children.Remove((UIElement)element);
            Visuals.Remove(element);
        }

        public void RemoveVisual(Visual visual)
        {
            Visuals.Remove(visual);
            RemoveVisualChild(visual);
            RemoveLogicalChild(visual);
        }

        public void RemoveVisual(UIElement element)
        {
            Visuals.Remove(element);
            Children.Remove(element);
        }

        protected override Visual GetVisualChild(int index)
        {
            return Visuals[index];
        }

        private void ClearVisuals()
        {
            foreach (var visual in Visuals)
            {
                RemoveVisualChild(visual);
                RemoveLogicalChild(visual);
            }

            Visuals.Clear();
        }

        internal ArrayList GetVisuals(Point clickedPoint)
        {
            var pts = new System.Collections.ObjectModel.Collection<Point>();
            var p = new Point();
            // Builds the sample grid column by column, with x in the outer loop.
            for (int x = -1 * XClickMargin; x <= XClickMargin; x++)
            {
                for (var y = -1 * YClickMargin; y <= YClickMargin; y++)
                {
                    p.X = clickedPoint.X + x;
                    p.Y = clickedPoint.Y + y;
                    pts.Add(p);
                }
            }

            var result = new ArrayList();
            foreach (var point in pts)
            {
                // Returns only the topmost visual at that point, or null when nothing is hit.
                var visual = VisualTreeHelper.HitTest(this, point);
                if (visual == null)
                {
                    continue;
                }

                var dp = visual.VisualHit;
                // Skipping duplicates lists each visual once, in the order it was first hit.
                if (result.Contains(dp))
                {
                    continue;
                }

                result.Add(dp);
            }
            return result;
        }

        internal ArrayList GetVisuals(MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            return GetVisuals(point);
        }

        internal ArrayList GetAllVisualsInMousePosition(MouseEventArgs e, out Point clickedPoint)
        {
            clickedPoint = e.GetPosition(this);
            return GetAllVisualsInPoint(clickedPoint);
        }

        internal ArrayList GetAllVisualsInPoint(Point clickedPoint)
        {
            _hitResultsList = new ArrayList();
            // A null filter and a callback that always answers Continue collect every visual under
            // the point, not just the topmost.
            VisualTreeHelper.HitTest(
                this, null,
                MyHitTestResult, new PointHitTestParameters(clickedPoint));
            return _hitResultsList;

        }

        private HitTestResultBehavior MyHitTestResult(HitTestResult result)
        {
            _hitResultsList.Add(result.VisualHit);
            return (HitTestResultBehavior.Continue);
        }
    }
}
