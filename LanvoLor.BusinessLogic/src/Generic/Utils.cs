using System.Windows;
using System;

namespace LanvoLor.BusinessLogic.Generic
{
    public class Utils
    {
        /// <summary>
        /// Setting Source loads the dictionary at once, so a bad path fails here.
        /// </summary>
        public static ResourceDictionary GetResources(string filePath, UriKind uriKind)
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();

            resourceDictionary.Source = new Uri(filePath, uriKind);
            
            return resourceDictionary;
        }
        
        /// <summary>
        /// Checks if the hour or min are the same between the time1 and time2, defined by the user
        /// </summary>
        /// <param name="time1"> The first time to check </param>
        /// <param name="time2"> The second time to check </param>
        public static bool IsSameHourMin(int time1, int time2)
        {
            int hour1 = time1 / 3600, hour2 = time2 / 3600;
            if (hour1 != hour2)
            {
                return false;
            }
            else
            {
                int min1 = (time1/60) - (hour1*60);
                if (time1 % 60 >= 30)
                {
                    min1++;
                }
                int min2 = (time2/60) - (hour2*60);
                if (time2 % 60 >= 30)
                {
                    min2++;
                }
                if (min1 != min2)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
