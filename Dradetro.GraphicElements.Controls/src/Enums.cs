/*
 * Maps a color-scheme name to the relative pack URI of the matching theme resource dictionary in
 * this assembly.
 */
namespace Dradetro.GraphicElements.Controls
{
    public class Enums
    {
    }

    public static class ColorSchemeUtils
    {
        public static System.Uri GetURIForColorScheme(string colorScheme)
        {
            // Matching is exact and case-sensitive, so any other name, including null, falls back
            // to the Blue theme.
            switch (colorScheme)
            {
                case "Blue": return new System.Uri("/Dradetro.GraphicElements.Controls;component/Resources/ThemeBlue.xaml", System.UriKind.Relative);
                case "Silver": return new System.Uri("/Dradetro.GraphicElements.Controls;component/Resources/ThemeSilver.xaml", System.UriKind.Relative);
                case "Black": return new System.Uri("/Dradetro.GraphicElements.Controls;component/Resources/ThemeBlack.xaml", System.UriKind.Relative);
                default: return new System.Uri("/Dradetro.GraphicElements.Controls;component/Resources/ThemeBlue.xaml", System.UriKind.Relative);
            }
        }
    }
}
