/*
 * Extension methods that look up field labels in a ResourceDictionary. A value stored under the
 * field's LabelKey is used first; when the lookup yields null or throws, GetLabel falls back to
 * the field's Label and GetLabels to its LabelKey.
 */
using System.Collections.Generic;
using System.Windows;
using Dradetro.FieldValues.Base;
namespace Dradetro.FieldValues.Gui
{
    public static class ResourcesManager
    {
        public static string GetLabel(this ResourceDictionary resourceDictionary, IField field)
        {
            try
            {
                object resourceValue = resourceDictionary[field.LabelKey];
                // A key that is absent or mapped to null falls back to field.Label.
                return resourceValue != null ? resourceValue.ToString() : field.Label;
            }
            catch
            {
                return field.Label;
            }
        }
        internal static Dictionary<string, Field> GetLabels(this ResourceDictionary resourceDictionary, Dictionary<string, IField>.ValueCollection valueCollection)
        {
            Dictionary<string, Field> resultDic = new Dictionary<string, Field>();
            foreach (Field f in valueCollection)
            {
                try
                {
                    // Keys the result by localized label; a missing resource makes ToString throw,
                    // and so does a duplicate label make Add throw, and in both cases the catch
                    // adds the field under its LabelKey instead.
                    resultDic.Add(resourceDictionary[f.LabelKey].ToString(), f);
                }
                catch
                {
                    resultDic.Add(f.LabelKey, f);
                }
            }
            return resultDic;
        }
    }
}
