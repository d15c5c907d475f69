/*
 * Helpers shared by the adapter. They format second counts as hh:mm:ss and merge the adapter's
 * culture dictionary into the application resources only once. They also load the image
 * dictionary, turn field names into error text and sort trips by start time in place. The rest
 * convert objects to and from XML strings and DataContract byte arrays. The methods keep no state
 * of their own; SetResources changes Application.Current.Resources, so it needs a running WPF
 * application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using MathNet.Numerics.LinearAlgebra;
using Dradetro.PlanningAlgorithmAdapter.GL.UI;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain;
using Dradetro.WPF.UI.Controls;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    /// <summary>
    /// Contains common utilities methods
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Enum GenTMsgCodes.
        /// </summary>
        public enum GenTMsgCodes
        {
            /// <summary>
            /// The generate all solutions
            /// </summary>
            GenerateAllSolutions = 1,
            /// <summary>
            /// The generate initial population
            /// </summary>
            GenerateInitialPopulation = 2,
            /// <summary>
            /// The iterate
            /// </summary>
            Iterate = 3,
            /// <summary>
            /// The final population determined
            /// </summary>
            FinalPopulationDetermined = 4,
            /// <summary>
            /// The no solutions possible
            /// </summary>
            NoSolutionsPossible = 5,
            /// <summary>
            /// The getting problem data
            /// </summary>
            GettingProblemData = 6
        }

        /// <summary>
        /// Converts the int to time.
        /// </summary>
        /// <param name="intTime">The int time.</param>
        /// <returns>System.String.</returns>
        public static string ConvertIntToTime(int? intTime)
        {
            // Null or negative input gives a single dash instead of a time.
            if (intTime == null || intTime < 0)
                return "-";

            // The value is a count of seconds. For example, 3725 gives seg 5 and hour 1, then min
            // = 62 - 60 = 2, which prints "01:02:05".
            int seg = intTime.Value%60;
            int hour = intTime.Value/(60*60);

            int min = intTime.Value/60 - (hour*60);

            // "d2" sets a minimum of two digits, so hours are not capped: 360000 seconds prints
            // "100:00:00".
            return string.Format("{0}:{1}:{2}", hour.ToString("d2"), min.ToString("d2"), seg.ToString("d2"));
        }

        /// <summary>
        /// Sets the resources.
        /// </summary>
        internal static void SetResources()
        {
            ResourceDictionary res = Application.Current.Resources;
            // The dictionary's Source doubles as its identity in the duplicate check below.
            var algorithmResourcesAdapter = new ResourceDictionary
            {
                Source =
                    new Uri(
                    "/Dradetro.PlanningAlgorithmAdapter.GL;component/Culture/Resources.xaml",
                    UriKind.Relative)
            };

            bool isLoaded = false;
            // The whole merged list is scanned by URI, so repeated calls (one per adapter
            // constructed) add the dictionary only once.
            foreach (ResourceDictionary dic in Application.Current.Resources.MergedDictionaries)
            {
                if (dic.Source == algorithmResourcesAdapter.Source)
                {
                    isLoaded = true;
                }
            }
            if (!isLoaded)
            {
                Application.Current.Resources.MergedDictionaries.Add(algorithmResourcesAdapter);
            }
        }

        /// <summary>
        /// Gets the image resources.
        /// </summary>
        /// <returns>ResourceDictionary.</returns>
        internal static ResourceDictionary GetImageResources()
        {
            // Each call loads a fresh dictionary from the URI; nothing is cached between calls.
            return new ResourceDictionary
            {
                Source =
                    new Uri(
                    "/Dradetro.PlanningAlgorithmAdapter.GL;component/Resources/ImagesResource.xaml",
                    UriKind.Relative)
            };
        }

        /// <summary>
        /// Defines the color.
        /// </summary>
        /// <param name="k">The k.</param>
        /// <returns>SolidColorBrush.</returns>
        public static SolidColorBrush DefineColor(int k)
        {
            // Wraps the next color from the controls library's GetNewColor in a new brush.
            return new SolidColorBrush(Dradetro.WPF.UI.Controls.Utils.GetNewColor());
        }

        /// <summary>
        /// Gets the fields error message.
        /// </summary>
        /// <param name="fieldsWithError">The fields with error.</param>
        /// <param name="resources">The resources.</param>
        /// <returns>String.</returns>
        internal static string GetFieldsErrorMessage(List<string> fieldsWithError, ResourceDictionary resources)
        {
            string message = string.Empty;
            foreach (string field in fieldsWithError)
            {
                 
                // The resource lookup is tried first, and the raw field name is the fallback.
                string resourceName = string.Empty;
                try
                {
                    // The ResourceDictionary indexer returns null for a missing key, so ToString
                    // throws. The catch then uses the field name itself.
                    resourceName = resources[field].ToString();
                }
                catch (Exception)
                {
                    resourceName = field;
                }
                // Each entry is prefixed with a newline, so the result starts with "\n", and an
                // empty list gives an empty string.
                message += "\n" + resourceName;
            }
            return message;
        }

        /// <summary>
        /// Swaps the trip in list.
        /// </summary>
        /// <param name="i">The i.</param>
        /// <param name="j">The j.</param>
        /// <param name="tripList">The trip list.</param>
        private static void SwapTripInList(int i, int j, List<VDATrip> tripList)
        {
            VDATrip tmp = tripList[i];
            tripList[i] = tripList[j];
            tripList[j] = tmp;
        }

        /// <summary>
        /// Orders the trips.
        /// </summary>
        /// <param name="tripList">The trip list.</param>
        public static void OrderTrips(List<VDATrip> tripList)
        {
            // Lists with zero or one trip are already ordered, and the stack setup below needs at
            // least one index.
            if (tripList.Count < 2)
                return;
            int i, j, k;
            // An explicit stack of pending index ranges replaces recursion. Slot 0 is never
            // written, because the pointer starts at 1, so a pointer of 0 means no ranges are
            // left.
            var stack_left = new int[tripList.Count];
            var stack_right = new int[tripList.Count];
            double pivot;
            int stack_pointer = 1;
            int left = 0;
            int right = tripList.Count - 1;
            // The whole list is pushed as the first range to sort.
            stack_left[stack_pointer] = left;
            stack_right[1] = right;
            bool Continue = true;
            // Example with start times [5,3,8,1]: the pivot is 3, and swapping indices 0 and 3
            // gives [1,3,8,5]. Range 2..3 is pushed and sorted with pivot 8, which gives
            // [1,3,5,8], and the stack is then empty.
            while (Continue)
            {
                // Pops a range: i and right keep its bounds while j and k scan inward from them.
                j = i = stack_left[stack_pointer];
                k = right = stack_right[stack_pointer--];
                // The pivot is the StartTime of the middle element; for range 0..4 that is index
                // 2.
                pivot = tripList[(j + k) / 2].StartTime;
                do
                {
                    // Both scans stop at the pivot value, which lies inside the range, so they
                    // cannot run past its ends.
                    while (tripList[j].StartTime < pivot)
                        j++;
                    while (tripList[k].StartTime > pivot)
                        k--;
                    // Elements equal to the pivot are swapped as well, and both indices step past
                    // the swapped pair, so every pass makes progress.
                    if (j <= k)
                    {
                        SwapTripInList(j, k, tripList);
                        j++;
                        k--;
                    }
                }
                while (j <= k);
                // After partitioning, i..k holds start times no greater than the pivot and
                // j..right holds none smaller. Only parts with more than one element are pushed.
                if (i < k)
                {
                    stack_left[++stack_pointer] = i;
                    stack_right[stack_pointer] = k;
                }
                if (right > j)
                {
                    stack_left[++stack_pointer] = j;
                    stack_right[stack_pointer] = right;
                }
                // Sorting ends once every pushed range has been popped. The order among equal
                // start times is not preserved.
                if (stack_pointer == 0)
                    Continue = false;
                else
                    Continue = true;
            }
        }


        /// <summary>
        /// Serializes to string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="algorithmParameters">The algorithm parameters.</param>
        /// <param name="elementRootName">Name of the element root.</param>
        /// <returns>System.String.</returns>
        public static string SerializeToString<T>(object algorithmParameters, string elementRootName)
        {
            // The cast throws InvalidCastException when the object is not a T.
            var tmpAlgorithmParameters = (T)algorithmParameters;
            // The caller chooses the root element name; IsNullable marks a null root with xsi:nil
            // instead of omitting it.
            var xmlRoot = new XmlRootAttribute { ElementName = elementRootName, IsNullable = true };
            var x = new XmlSerializer(typeof(T), xmlRoot);
            var writer = new StringWriter();
            x.Serialize(writer, tmpAlgorithmParameters);
            return writer.ToString();
        }

        /// <summary>
        /// Deserializes from string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="algorithmParameters">The algorithm parameters.</param>
        /// <returns>T.</returns>
        public static T DeserializeFromString<T>(string algorithmParameters)
        {
            // The serializer is built for VehicleDutiesBasicAlgorithmParameters whatever T is, so
            // the XML must describe that type and T must accept the result of the cast.
            var configXmlSerializer =
                new XmlSerializer(typeof(VehicleDutiesBasicAlgorithmParameters));

            // Line feeds and the standard xsi/xsd namespace declarations are stripped before
            // reading. The second Replace only matches that exact attribute text.
            algorithmParameters = algorithmParameters.Replace("\n", string.Empty);
            algorithmParameters = algorithmParameters.Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", string.Empty);
            var configStringReader = new StringReader(algorithmParameters);
            return (T)configXmlSerializer.Deserialize(configStringReader);
        }
        
        /// <summary>
        /// Binaries the serialize.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectToSerialize">the object to serialize.</param>
        /// <returns>byte[].</returns>
        public static byte[] BinarySerialize<T>(T objectToSerialize)
        {
            // DataContractSerializer writes XML, so the bytes are an encoded XML document.
            var serializer = new DataContractSerializer(typeof(T));
            var ms = new MemoryStream();
            serializer.WriteObject(ms, objectToSerialize);
            ms.Close();
            // MemoryStream.ToArray still returns the contents after Close, so closing first does
            // not lose the data.
            return ms.ToArray();
        }

        /// <summary>
        /// Binaries the deserialize.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="theByteArray">The byte[].</param>
        /// <returns>T.</returns>
        public static T BinaryDeserialize<T>(byte[] theByteArray)
        {
            // The bytes must be data that DataContractSerializer wrote for the same T, such as the
            // output of BinarySerialize<T>.
            using (var ms = new MemoryStream(theByteArray))
            {
                var serializer = new DataContractSerializer(typeof(T));
                var uiElement = (T)serializer.ReadObject(ms);
                ms.Close();
                return uiElement;
            }
        }
    }
}
