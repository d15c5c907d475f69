// Stand-in for the WPF Ribbon controls library: each control is .NET's own ribbon control of the same name.
namespace Microsoft.Windows.Controls.Ribbon
{
    public class RibbonWindow : System.Windows.Controls.Ribbon.RibbonWindow
    {
    }

    public class Ribbon : System.Windows.Controls.Ribbon.Ribbon
    {
    }

    public class RibbonTab : System.Windows.Controls.Ribbon.RibbonTab
    {
    }

    public class RibbonGroup : System.Windows.Controls.Ribbon.RibbonGroup
    {
        /// <summary>The group's size definitions, as the library's own collection type.</summary>
        public new RibbonGroupSizeDefinitionBaseCollection GroupSizeDefinitions
        {
            // Gives null whenever the group holds .NET's own collection type rather than this stub
            // subclass; the library's property returns the group's collection.
            get { return base.GroupSizeDefinitions as RibbonGroupSizeDefinitionBaseCollection; }
            set { base.GroupSizeDefinitions = value; }
        }
    }

    public class RibbonButton : System.Windows.Controls.Ribbon.RibbonButton
    {
    }

    public class RibbonToggleButton : System.Windows.Controls.Ribbon.RibbonToggleButton
    {
    }

    public class RibbonCheckBox : System.Windows.Controls.Ribbon.RibbonCheckBox
    {
    }

    public class RibbonMenuButton : System.Windows.Controls.Ribbon.RibbonMenuButton
    {
    }

    public class RibbonSplitButton : System.Windows.Controls.Ribbon.RibbonSplitButton
    {
    }

    public class RibbonMenuItem : System.Windows.Controls.Ribbon.RibbonMenuItem
    {
    }

    public class RibbonApplicationMenu : System.Windows.Controls.Ribbon.RibbonApplicationMenu
    {
    }

    public class RibbonApplicationMenuItem : System.Windows.Controls.Ribbon.RibbonApplicationMenuItem
    {
    }

    public class RibbonGallery : System.Windows.Controls.Ribbon.RibbonGallery
    {
    }

    public class RibbonGalleryCategory : System.Windows.Controls.Ribbon.RibbonGalleryCategory
    {
    }

    public class RibbonQuickAccessToolBar : System.Windows.Controls.Ribbon.RibbonQuickAccessToolBar
    {
    }

    public class RibbonGroupSizeDefinitionBaseCollection : System.Windows.Controls.Ribbon.RibbonGroupSizeDefinitionBaseCollection
    {
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new RibbonGroupSizeDefinitionBaseCollection();
        }
    }

    public class RibbonGroupSizeDefinition : System.Windows.Controls.Ribbon.RibbonGroupSizeDefinition
    {
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new RibbonGroupSizeDefinition();
        }
    }

    public class RibbonControlSizeDefinition : System.Windows.Controls.Ribbon.RibbonControlSizeDefinition
    {
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new RibbonControlSizeDefinition();
        }
    }

    /// <summary>The library's image sizes, handed on to .NET's own.</summary>
    public static class RibbonImageSize
    {
        public const System.Windows.Controls.Ribbon.RibbonImageSize Collapsed = System.Windows.Controls.Ribbon.RibbonImageSize.Collapsed;
        public const System.Windows.Controls.Ribbon.RibbonImageSize Small = System.Windows.Controls.Ribbon.RibbonImageSize.Small;
        public const System.Windows.Controls.Ribbon.RibbonImageSize Large = System.Windows.Controls.Ribbon.RibbonImageSize.Large;
    }
}
