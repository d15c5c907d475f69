/*
 * Holds one drawable item of the designer: its key, the WPF element that shows it, the model
 * object behind it, its group name and kind, and flags for selection, visibility and position
 * refresh.
 */
using System.Windows;

namespace Dradetro.GraphicElements.Controls
{
  public class DesignerElement : DependencyObject
  {
    #region Properties
    
    public string Key { get; set; }
    public UIElement UiElement { get; set; }
    public object DomainData { get; set; }
    public string GroupName { get; set; }
    public DesignerElementType DesignerElementType { get; set; }

    #endregion Properties

    #region Dependency Properties

    /// <summary>
    /// IsSelected is the only dependency property here and defaults to false, so only it can take
    /// part in WPF binding and change notification; the two properties below are plain CLR
    /// properties.
    /// </summary>
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DesignerElement), new FrameworkPropertyMetadata(false));

    public bool IsSelected
    {
      get { return (bool)GetValue(IsSelectedProperty); }
      set { SetValue(IsSelectedProperty, value); }
    }

    public bool IsVisible { get; set; }
    public bool IsNecessaryUpdatePosition { get; set; }
    #endregion // Dependency Properties
  }
}
