/*
 * Static helpers for field-editing screens: picking the fields of an entity view, saving a
 * MultiFilter tree to an XML file and reading it back, choosing a readable text colour for a
 * background, and sorting a collection's default view. Saving and loading are recursive walks over
 * nested filter groups and conditions, and the loader can pull in other filter files through an
 * include attribute. Both entry points store the resource dictionary in a static field. The
 * private helpers read it for error messages and for the localized words written as attribute
 * values, so a file must be read with resources giving the same words it was written with.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dradetro.WPF.UI.Controls;
using System.Collections;
using System.Windows;
using System.Windows.Data;
using System.Xml;
using wf = System.Windows.Forms;
using System.Drawing;
using Dradetro.FieldValues.Base;
using System.ComponentModel;
using Condition = Dradetro.FieldValues.Base.Condition;


namespace Dradetro.FieldValues.Gui
{
    public static class Utils
    {
        /// <summary>
        /// Shared by SaveFilter, OpenFilter and their helpers. Each public entry point assigns it
        /// before any helper reads it.
        /// </summary>
        private static ResourceDictionary _resources;

        public static Dictionary<string, IField> GetViewFields(EntityType entityType)
        {
            return Utils.GetViewFields(entityType, "default");
        }

        public static Dictionary<string, IField> GetViewFields(EntityType entityType, string viewName)
        {
            // Looks the view up by name on the entity type and passes its entries on.
            return Utils.GetViewFields(entityType, entityType.GetView(viewName));
        }

        public static Dictionary<string, IField> GetViewFields(EntityType entityType, IEnumerable viewNames)
        {
            Dictionary<string, IField> fields = new Dictionary<string, IField>();
            string fieldName = string.Empty;
            IField field;

            // Without a view, every field of the entity is returned, keyed by Name. Dictionary.Add
            // throws ArgumentException on a repeated key, so duplicate names in either branch stop
            // the call.
            if (viewNames == null)
            {
                foreach (Base.Field field2 in entityType.Fields)
                {
                    fields.Add(field2.Name, field2);
                }
            }
            else
            {
                foreach (string viewItem in viewNames)
                {
                    fieldName = string.Empty;

                    // An entry may carry a suffix after the configured separator. Everything from
                    // the separator's last occurrence onward is dropped, so a name followed by the
                    // separator and a suffix yields just the name.
                    if (viewItem.Contains(Properties.Settings.Default.ViewNameSeperator))
                    {
                        fieldName = viewItem.Substring(0, viewItem.LastIndexOf(Properties.Settings.Default.ViewNameSeperator));
                    }
                    else
                        fieldName = viewItem;

                    field = entityType.GetField(fieldName);
                    fields.Add(fieldName, field);
                }
            }

            return fields;
        }

        public static void SaveFilter(MultiFilter mainFilter, string toFile, ResourceDictionary resources)
        {
            _resources = resources;

            // A missing filter is reported with the localized filterMissedError text.
            if(mainFilter==null)
            {
                throw new Exception(_resources["filterMissedError"].ToString());
            }

            XmlDocument xmlDoc = new XmlDocument();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";
            settings.Encoding = System.Text.Encoding.UTF8;
            settings.ConformanceLevel=System.Xml.ConformanceLevel.Document;

            XmlWriter xmlWriter = System.Xml.XmlWriter.Create(toFile,settings);
            // The document is still empty, so this writes nothing. It serves only as the factory
            // for the elements built below, and the filter element is then written straight to the
            // writer as the root.
            xmlDoc.WriteContentTo(xmlWriter);
            XmlElement xmlfilter = WriteMultiFilter(xmlDoc, mainFilter);

            xmlfilter.WriteTo(xmlWriter);

            // Flush and Close commit the file, written as UTF-8 and indented with four spaces.
            xmlWriter.Flush();
            xmlWriter.Close();
        }

        /// <summary>
        /// Writes the group's negate and operator attributes, then appends one child element per
        /// condition or nested group, recursing into groups. Each child must derive from Filter for
        /// the cast. Children that are neither a Condition nor a MultiFilter are left out of the
        /// file.
        /// </summary>
        private static XmlElement WriteMultiFilter(XmlDocument document, MultiFilter mainFilter)
        {
            XmlElement xmlfilter;
            xmlfilter = document.CreateElement("filter");
            
            WriteFilterAtributtes(xmlfilter, mainFilter);
            Filter concreeteFilter;
            foreach (IFilter childFilter in mainFilter.Filters)
            {
                concreeteFilter = (Filter)childFilter;
                if (concreeteFilter is Condition)
                {
                    xmlfilter.AppendChild(WriteCondition(document, (Condition)childFilter));
                }

                if (concreeteFilter is MultiFilter)
                {
                    xmlfilter.AppendChild(WriteMultiFilter(document, (MultiFilter)concreeteFilter));
                }
            }

            return xmlfilter;
        }

        private static void WriteFilterAtributtes(XmlElement xmlFilter, MultiFilter mainFilter)
        {
            // The written words come from the resource dictionary, lowercased. The file therefore
            // holds whatever trueValue, falseValue and the operator labels say in the current
            // resources.
            if (mainFilter.IsNot)
            {
                xmlFilter.SetAttribute("negate", _resources["trueValue"].ToString().ToLower());
            }
            else
            {
                xmlFilter.SetAttribute("negate", _resources["falseValue"].ToString().ToLower());
            }

            if (mainFilter.IsOr)
            {
                xmlFilter.SetAttribute("operator", _resources["filterLogicOperatorOr"].ToString().ToLower());
            }
            else
            {
                xmlFilter.SetAttribute("operator", _resources["filterLogicOperatorAnd"].ToString().ToLower());
            }
        }

        private static XmlNode WriteCondition(XmlDocument document, Condition condition)
        {
            XmlElement xmlcondition;
            xmlcondition = document.CreateElement("condition");


            if (condition.IsNot)
            {
                xmlcondition.SetAttribute("negate", _resources["trueValue"].ToString().ToLower());
            }
            else
            {
                xmlcondition.SetAttribute("negate", _resources["falseValue"].ToString().ToLower());
            }

            // field is written before operator because ReadCondition handles attributes in
            // document order and needs the field name when it reaches the operator.
            xmlcondition.SetAttribute("field", condition.FieldName);
            xmlcondition.SetAttribute("operator", GetSymbolToGFX(condition.Operator.Symbol));


            // A value that names another field goes into valueField instead of value. That is how
            // ReadCondition restores ValueIsField.
            if (condition.ValueIsField) 
            {
                xmlcondition.SetAttribute("valueField", condition.Value.ToString());
            }
            else
            {
                xmlcondition.SetAttribute("value", condition.Value.ToString());
            }




            return xmlcondition;
        }

        //Obviusly to save properly  I need to change the symbold to corresponding gfx.
        private static string GetSymbolToGFX(string symbol)
        {
            // Replaces the angle brackets of known operators with entity-like text. The XmlWriter
            // escapes the ampersands again when writing and the parser undoes that on load, so
            // GetGFXToSymbol receives these exact strings. Each case here has its reverse there;
            // e.g. "<=" is saved as "&lt;=" and read back as "<=". Symbols not listed pass through
            // unchanged both ways.
            switch (symbol)
            {
                case "<>":
                    return "&lt&gt";
                case "<":
                    return "&lt";
                case ">":
                    return "&gt";
                case "<=":
                    return "&lt;=";
                case ">=":
                    return "&gt;=";
                case ">>":
                    return "&gt;&gt;";
                case ">><<":
                    return "&gt;&gt;&lt;&lt";
                default:
                    return symbol;
            }
        }

        private static string GetGFXToSymbol(string value)
        {
            // Inverse of GetSymbolToGFX. Each string must match that method's output character for
            // character, including the places where a semicolon is absent.
            switch (value)
            {
                case "&lt&gt":
                    return "<>";
                case "&lt":
                    return "<";
                case "&gt":
                    return ">";
                case "&lt;=":
                    return "<=";
                case "&gt;=":
                    return ">=";
                case "&gt;&gt;":
                    return ">>";
                case "&gt;&gt;&lt;&lt":
                    return ">><<";
                default:
                    return value;
            }
        }

        public static MultiFilter OpenFilter(string fromFile, EntityType entityType, ResourceDictionary resources)
        {
            _resources = resources;
            XmlReader rdr;
            XmlDocument xmldoc = new XmlDocument();

            XmlReaderSettings settings = new XmlReaderSettings();
            // Whitespace and comments are skipped, so only element nodes and their attributes
            // reach the readers.
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.CheckCharacters = true;
            settings.ValidationType = System.Xml.ValidationType.None;            
            
            rdr = System.Xml.XmlReader.Create(fromFile, settings);

            // Any failure while parsing, including malformed XML, is replaced by the localized
            // filterFileError message.
            try
            {
                xmldoc.Load(rdr);
            }
            catch
            {                                
                throw new Exception(_resources["filterFileError"].ToString());
            }

            
            MultiFilter filter=null;

            // Only element nodes are parsed. A well-formed document has a single root element,
            // which becomes the returned group. With no element the result stays null, which an
            // include treats as an error.
            foreach (XmlNode node in xmldoc.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    filter = ReadMultiFilter(node,entityType, resources);
                }
            }

            if (rdr != null) rdr.Close();

            return filter;
        }

        private static MultiFilter ReadMultiFilter(XmlNode nodeChildRoot, EntityType entityType, ResourceDictionary resources)
        {
            MultiFilter filter = new MultiFilter();
            // Attributes are applied first, so an include on this element adds the included tree
            // before any child of the element is read.
            ReadFilterAtributtes(nodeChildRoot.Attributes, filter, entityType, resources);

            foreach (XmlNode node in nodeChildRoot.ChildNodes)
            {
                // Child elements named other than condition or filter are ignored.
                if (node.Name == "condition")
                {
                    filter.AddFilter(ReadCondition(node, entityType, resources));
                }


                if (node.Name == "filter")
                {
                    // A nested empty filter element that only includes another file merges its
                    // attributes into the parent filter; any other filter element becomes a child group.
                    if (node.ChildNodes.Count > 0 || node.Attributes["include"] == null)
                    {
                        filter.AddFilter(ReadMultiFilter(node, entityType, resources));
                    }
                    else
                    {
                        ReadFilterAtributtes(node.Attributes, filter, entityType, resources);
                    }
                }
            }
            return filter;
        }

        private static void ReadFilterAtributtes(XmlAttributeCollection xmlAttributeCollection, MultiFilter filter, EntityType entityType, ResourceDictionary resources)
        {
            Filter filterInclude;
            foreach (XmlAttribute attribute in xmlAttributeCollection)
            {
                switch (attribute.Name)
                {
                    case "negate":
                        // The comparison ignores case on both sides. Any value other than the
                        // localized true or false words stops the load with filterAttributeError.
                        if (attribute.Value.ToLower() == _resources["trueValue"].ToString().ToLower())
                        {
                            filter.IsNot = true;
                        }
                        else if (attribute.Value.ToLower() == _resources["falseValue"].ToString().ToLower())
                        {
                            filter.IsNot = false;
                        }
                        else
                        {
                            throw new Exception(_resources["filterAttributeError"].ToString());
                        }
                        break;
                    case "operator":

                        if (attribute.Value.ToLower() == _resources["filterLogicOperatorOr"].ToString().ToLower())
                        {
                            filter.IsOr = true;
                        }
                        else if (attribute.Value.ToLower() == _resources["filterLogicOperatorAnd"].ToString().ToLower())
                        {
                            filter.IsOr = false;
                        }
                        else
                        {
                            throw new Exception(_resources["filterAttributeError"].ToString());
                        }

                        break;

                    case "include":
                        // The attribute names a file without its extension, resolved like any
                        // relative path; e.g. include="common" opens common.gfx. OpenFilter reads
                        // that file in full, including its own includes, and the result is added
                        // to this group as a child.
                        filterInclude = OpenFilter(attribute.Value + ".gfx", entityType, _resources);

                        if (filterInclude != null)
                        {
                            filter.AddFilter(filterInclude);
                        }
                        else
                            throw new Exception(_resources["filterIncludeFileError"].ToString());
                        break;

                    // Unknown attribute names are ignored.
                    default:
                        break;
                }
            }
        }

        private static Condition ReadCondition(XmlNode node, EntityType entityType, ResourceDictionary resources)
        {
            string fieldName = string.Empty;
            ConditionOperator conditionOperator = null;
            bool negate = false;
            bool valueIsField = false;
            Object value = null;

            // Attributes are handled in document order, so field must come before operator. An
            // operator met first is checked against the starting name rather than the condition's
            // field.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                switch (attribute.Name)
                {
                    case "negate":
                        if (attribute.Value.ToLower() == _resources["trueValue"].ToString().ToLower())
                        {
                            negate = true;
                        }
                        else if (attribute.Value.ToLower() == _resources["falseValue"].ToString().ToLower())
                        {
                            negate = false;
                        }
                        else
                        {
                            throw new Exception(_resources["filterAttributeError"].ToString());
                        }
                        break;
                    case "field":
                        fieldName = attribute.Value;
                        break;
                    case "operator":

                        if (EntityTypeContains(fieldName, entityType))
                        {
                            // The operator is resolved from the restored symbol together with the
                            // type name of the field.
                            conditionOperator = FilterManager.GetConditionOperator(GetGFXToSymbol(attribute.Value), entityType.GetField(fieldName).FieldType.Name, _resources);
                        }
                        else
                        {
                            throw new Exception(_resources["filterReadingError"].ToString());
                        }

                        break;
                    case "value":
                        // Values stay strings here; nothing converts them to the field's type
                        // while reading.
                        value = attribute.Value;
                        break;
                    case "valueField":
                        valueIsField = true;
                        value = attribute.Value;
                        break;
                    default:
                        break;
                }
            }

            // GetField throws NotSupportedException when no field has this Binding. negate stays
            // false when the attribute is absent.
            return new Condition(fieldName, ResourcesManager.GetLabel(Application.Current.Resources, GetField(fieldName, entityType)), conditionOperator, value, valueIsField) { IsNot = negate };
        }

        private static bool EntityTypeContains(string fieldName, EntityType entityType)
        {
            // Matches on each field's Binding, the same key GetField uses, rather than the Name
            // that GetViewFields uses.
            foreach (Base.Field field in entityType.Fields)
            {
                if (field.Binding == fieldName)
                {
                    return true;
                }
            }

            return false;
        }

        public static Dradetro.FieldValues.Base.Field GetField(string fieldName, EntityType entityType)
        {
            // Linear search by Binding. It returns the first match and throws
            // NotSupportedException when none matches.
            foreach (Base.Field field in entityType.Fields)
            {
                if (field.Binding == fieldName)
                {
                    return field;
                }
            }

            throw new NotSupportedException();

        }

        public static Color ConvertColorType(System.Windows.Media.Color selectedColor)
        {
            Color col;
            col = new Color();            
            // Copies the four channels of a WPF colour into a System.Drawing Color, whose
            // GetBrightness the next method needs.
            col = Color.FromArgb(selectedColor.A, selectedColor.R, selectedColor.G, selectedColor.B);
            return col;
        }

        public static System.Windows.Media.SolidColorBrush GetSolidColorBrushByBrightness(System.Windows.Media.Color selectedColor)
        {
            // GetBrightness is the HSL lightness, (max + min) / 2 of the RGB channels on a 0 to 1
            // scale, and alpha is ignored. Dark gray 64,64,64 gives about 0.25 and gets white
            // text; pure blue 0,0,255 gives exactly 0.5 and gets black.
            if (Utils.ConvertColorType(selectedColor).GetBrightness() < 0.5)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            }

            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black); 
        }

        public static void SortElements(IEnumerable elements, string propertyName)
        {
            
            // Works on the shared default view of the collection, so every control bound to that
            // view sees the change.
            System.ComponentModel.ICollectionView cv = CollectionViewSource.GetDefaultView(elements);
            
            if (cv != null)
            {
                // Clearing the filter first means the sorted view shows all items. Each call
                // appends another ascending description, so a property sorted earlier stays the
                // primary key. For example, sorting by Name and then by Date orders by Name and
                // uses Date only to break ties.
                cv.Filter = null;//sort without filter
                cv.SortDescriptions.Add(new System.ComponentModel.SortDescription(propertyName, ListSortDirection.Ascending));
            }
        }
    }
}
