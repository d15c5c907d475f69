/*
 * Keeps one visual on a DrawingCanvas together with its key, group, element type and attached
 * data, and keeps the canvas in step with a visibility flag. IsSelected and IsChanged are
 * dependency properties, so they can be bound or styled and both default to false. The other
 * members are plain properties.
 */
using System.Windows;
using System.Windows.Media;

namespace Dradetro.GraphicElements.Controls
{
    public class DesignerElementVisualLayer : DependencyObject
    {

        public DrawingCanvas Canvas { get; set; }
        public string Key { get; set; }
        public Visual UiElement { get; set; }
        public object DomainData { get; set; }
        public string GroupName { get; set; }
        public DesignerElementType DesignerElementType { get; set; }

        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }

        public bool IsChanged
        {
            get { return (bool)this.GetValue(IsChangedProperty); }
            set { this.SetValue(IsChangedProperty, value); }
        }

        public bool IsVisible { get; set; }

        /// <summary>
        /// Acts only when the state changes: visible to hidden removes UiElement from Canvas, and
        /// hidden to visible adds it back. A repeated call with the same value leaves the canvas
        /// alone, so the visual is not added twice. Canvas must be set before any real change.
        /// </summary>
        public void UpdateVisibility(bool isVisible)
        {
            if (this.IsVisible && !isVisible)
            {
                this.Canvas.RemoveVisual(this.UiElement);
            }
            else if (!this.IsVisible)
            {
                if (isVisible)
                {
                    this.Canvas.AddVisual(this.UiElement);
                }
            }

            this.IsVisible = isVisible;
        }

        public bool IsNecessaryUpdatePosition { get; set; }

        public DesignerElementVisualLayer()
        {
            // Because the flag starts as true, UpdateVisibility(true) does nothing until the layer
            // has been hidden once.
            this.IsVisible = true;
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DesignerElementVisualLayer), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsChangedProperty = DependencyProperty.Register("IsChanged", typeof(bool), typeof(DesignerElementVisualLayer), new FrameworkPropertyMetadata(false));
    }
}
