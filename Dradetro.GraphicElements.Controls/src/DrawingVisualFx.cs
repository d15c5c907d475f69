/*
 * Lets a DrawingVisual take an Effect through a dependency property. The change callback copies
 * each new value into the visual's protected VisualEffect, so setting Effect, binding it or
 * styling it all reach the rendered visual. A Visibility property reads and writes the UIElement
 * visibility property on this object, and nothing else in this class uses that value.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Dradetro.GraphicElements.Controls {
    /// <summary>
    /// This class works as simple wrapper around DrawingVisual allowing DrawingVisual
    /// to have a VisualEffect applied.  
    /// </summary>
    public class DrawingVisualFx : DrawingVisual {
        
        public static readonly DependencyProperty EffectProperty =
            DependencyProperty.Register("Effect",
                                        typeof (Effect),
                                        typeof (DrawingVisualFx),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnEffectChanged)
            );
        
        public Effect Effect {
            get { return (Effect) GetValue(EffectProperty); }
            set { SetValue(EffectProperty, value); }
        }

        public Visibility Visibility {
            get { return (Visibility)GetValue(UIElement.VisibilityProperty); }
            // The value is stored under UIElement.VisibilityProperty even though this class is a
            // DrawingVisual.
            set { SetValue(UIElement.VisibilityProperty, value); }
        }
        private static void OnEffectChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            DrawingVisualFx visual = o as DrawingVisualFx;
            if (visual != null)
                visual.setMyProtectedVisualEffect((Effect)e.NewValue);
        }
        private void setMyProtectedVisualEffect(Effect effect) {
            // A null effect passes straight through, clearing VisualEffect.
            VisualEffect = effect;
        }
    }
}
