/*
 * Connects the Help command, bound to F1 by default, to a compiled help file through two attached
 * properties, Filename and Keyword. Elements set these directly or both together with SetGLHelp.
 * The static constructor registers both properties and a class-wide command binding for every
 * FrameworkElement, so no element needs its own binding. When the command is queried or run, the
 * values are looked up on the element and then on its visual ancestors, so a value set on a window
 * covers its child controls. ShowGLHelp opens the start topic without any element.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Forms;

namespace LanvoLor.GUI.Help
{
    public static class GLHelp 
    {
        public static readonly DependencyProperty FilenameProperty;
        public static string GetFilename(DependencyObject d)
        {
            return (string)d.GetValue(FilenameProperty);
        }
        public static void SetFilename(DependencyObject d, string value)
        {
            d.SetValue(FilenameProperty, value);
        }
        public static readonly DependencyProperty KeywordProperty;
        public static string GetKeyword(DependencyObject d)
        {
            return (string)d.GetValue(KeywordProperty);
        }
        public static void SetKeyword(DependencyObject d, string value)
        {
            d.SetValue(KeywordProperty, value);
        }
        /// <summary>
        /// Sets the file to the fixed path and the keyword to the page's topic name; for example,
        /// PageType.Nodes gives Keyword "Nodes.html".
        /// </summary>
        public static void SetGLHelp(DependencyObject d, PageType pageType)
        {
            d.SetValue(FilenameProperty, _helpFileName);
            d.SetValue(KeywordProperty, getPageTypeString(pageType));
        }

        #region Static Constructor

        /// <summary>
        /// A relative path, passed unchanged to ShowHelp by both SetGLHelp and ShowGLHelp.
        /// </summary>
        const string _helpFileName = "Help\\GLHelp.chm";

        public enum PageType
        {
            DRADETROPresentation,
            Start,
            Algorithms,
            CrewTravelTimes,
            VehicleDuties,
            DriverDuties,
            DriverDutyTypes,
            DynamicParameters,
            DynamicParametersMetrics,
            GeoMap,
            GlobalParameters,
            LinePaths,
            Lines,
            InformationPoints,
            UsedBy,
            Options,
            Nodes,
            Paths,
            Trips,
            VehicleTypes,
            WorkBlocks
        }

        /// <summary>
        /// The properties are registered without metadata, so their default is null, which the Find
        /// methods treat as not set. The class binding covers FrameworkElement and every subclass.
        /// </summary>
        static GLHelp()
        {
            FilenameProperty =
                DependencyProperty.RegisterAttached("Filename", typeof(string), typeof(GLHelp));
            KeywordProperty =
                DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(GLHelp));
            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement),
                new CommandBinding(
                    ApplicationCommands.Help,
                    new ExecutedRoutedEventHandler(Executed),
                    new CanExecuteRoutedEventHandler(CanExecute)));
        }

        #endregion

        #region CanExecute

        /// <summary>
        /// Enables Help only when a Filename is found on the handling element or one of its
        /// ancestors; otherwise CanExecute keeps its false default. Unlike Executed, this starts
        /// from sender, not from the original source.
        /// </summary>
        private static void CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem != null)
            {
                string fileName = FindFilename(elem);
                if (!string.IsNullOrEmpty(fileName))
                {
                    args.CanExecute = true;
                }
            }
        }

        #endregion

        #region Executed

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // The keyword and the file name are both searched upward from the source itself.
            DependencyObject source = args.OriginalSource as DependencyObject;
            var keyword = FindKeyword(source);
            if (!string.IsNullOrEmpty(keyword))
            {
                // The keyword names a topic page inside the help file, such as "Trips.html".
                System.Windows.Forms.Help.ShowHelp(null, FindFilename(source), keyword );
            }
            else
            {
                // Without a keyword, the help file opens at its default page.
                System.Windows.Forms.Help.ShowHelp(null, FindFilename(source));
            }
        }

        #endregion

        #region Utility Functions

        private static string FindFilename(DependencyObject sender)
        {
            return FindUpward(sender, GetFilename);
        }

        private static string FindKeyword(DependencyObject sender)
        {
            return FindUpward(sender, GetKeyword);
        }

        /// <summary>
        /// Walks the visual tree upward and returns the nearest non-empty value, or null at the
        /// root. Elements outside the visual tree stop the search.
        /// </summary>
        private static string FindUpward(DependencyObject sender, System.Func<DependencyObject, string> getValue)
        {
            if (sender != null)
            {
                string value = getValue(sender);
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
                // The element's own value is read before this check, so a non-visual element that
                // carries the value itself still returns it.
                if (!(sender is Visual || sender is System.Windows.Media.Media3D.Visual3D))
                {
                    return null;
                }
                // Recurses once per visual parent, so the depth equals the element's depth in the
                // tree. A Button inside a Window that has Filename set returns the Window's value
                // after passing every element in between.
                return FindUpward(VisualTreeHelper.GetParent(sender), getValue);
            }
  
            return null;
        }

        #endregion

        #region GLHelpResource

        /// <summary>
        /// Maps a page type to its topic in the help file. Types not listed here, such as
        /// DRADETROPresentation or GeoMap, fall back to the presentation page.
        /// </summary>
        private static string getPageTypeString(PageType pageType)
        {
            // DynamicParametersMetrics is one of the three enum members with no case here, so it
            // also opens the presentation page.
            switch (pageType)
            {
                case PageType.Start:
                    return "Presentation.html";
                case PageType.Algorithms:
                    return "Algorithms.html";
                case PageType.CrewTravelTimes:
                    return "CrewTravelTimes.html";
                case PageType.DriverDuties:
                    return "DriverDuties.html";
                case PageType.VehicleDuties:
                    return "VehicleDuties.html";
                case PageType.DriverDutyTypes:
                    return "DriverDutyTypes.html";
                case PageType.DynamicParameters:
                    return "DynamicParameters.html";
                case PageType.GlobalParameters:
                    return "GlobalParameters.html";
                case PageType.LinePaths:
                    return "LinePaths.html";
                case PageType.Lines:
                    return "Lines.html";
                case PageType.InformationPoints:
                    return "InformationPoints.html";
                case PageType.Nodes:
                    return "Nodes.html";
                case PageType.UsedBy:
                    return "UsedBy.html";
                case PageType.Options:
                    return "Options.html";
                case PageType.Paths:
                    return "Paths.html";
                case PageType.Trips:
                    return "Trips.html";
                case PageType.VehicleTypes:
                    return "VehicleTypes.html";
                case PageType.WorkBlocks:
                    return "WorkBlocks.html";
                default :
                    return "Presentation.html";
            }       
        }
        /// <summary>
        /// Opens the start topic directly, independent of any element or attached property.
        /// </summary>
        public static void ShowGLHelp()
        {
            System.Windows.Forms.Help.ShowHelp(null, _helpFileName, getPageTypeString(PageType.Start) );   
        }

        #endregion
    }
}
