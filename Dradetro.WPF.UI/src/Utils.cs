/*
 * Walks the WPF visual tree with VisualTreeHelper. One method collects descendants of a type going
 * down, and the other climbs from an element to its first ancestor of a type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Dradetro.WPF.UI
{
    public class Utils
    {
        /// <summary>
        /// Searches depth-first in child order and returns an empty list for a null parent. A match
        /// is added but not searched further, so a T nested inside another T is not returned.
        /// Children that are not UIElements are skipped along with their subtrees.
        /// </summary>
        public static List<T> FindAllChild<T>(DependencyObject parent) where T : UIElement
        {
            List<T> childs = new List<T>();
            if (parent != null)
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    UIElement v = VisualTreeHelper.GetChild(parent, i) as UIElement;
                    if (v != null)
                    {
                        T child = v as T;
                        if (child != null)
                            childs.Add(child);
                        else
                            childs.AddRange(FindAllChild<T>(v));
                    }
                }
            }
            return childs;
        }
        public static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            // The start element is tested first, so it is returned when it is already a T. The
            // climb returns null once a parent is missing or is not a UIElement.
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }
    }
}
