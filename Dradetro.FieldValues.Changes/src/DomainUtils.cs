/*
 * Saves a domain world to XML and loads it back, raising the static ProgressChanged event once for
 * each node read. Saving writes a root element named after the model that holds every persistent
 * element of the persistent home types. Each element becomes a tag named after its type with a key
 * attribute; scalar fields are stored as attributes, multi-line strings and child collections as
 * nested tags, and non-child references as keys. Loading parses the whole document and then walks
 * it twice: the first pass creates elements with their scalar values and nested children, and the
 * second resolves references by key once every element exists. The world's changes are confirmed
 * at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media;
using System.Xml;
using Dradetro.Collections;
using Dradetro.FieldValues.Base;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using Color = System.Drawing.Color;

namespace Dradetro.FieldValues.Changes
{
	public static class DomainUtils
	{
		/// <summary>
		/// Used to report the progress when we are opening or exporting the xml domain file
		/// </summary>
		public static event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Export the domain interface to xml file
		/// </summary>
		/// <param name="fromWorld"></param>
		/// <param name="toFile"></param>
		public static void SaveXML(IDomainWorld fromWorld, string toFile)
		{
			// Writes straight to the named file; in this mode the returned buffer is null and is
			// discarded.
			SaveXML(fromWorld, toFile, true);
		}

		/// <summary>
		/// Builds the same XML in memory and returns its bytes; no file name is needed because
		/// isSaveFile is false.
		/// </summary>
		public static byte[] SaveXMLToMemoryStream(IDomainWorld fromWorld) {
			return SaveXML(fromWorld, string.Empty, false);
		}

		/// <summary>
		/// Shared by both public save paths: isSaveFile selects the file or the memory stream as
		/// the target, and bytes are returned only in memory mode.
		/// </summary>
		private static byte[] SaveXML(IDomainWorld fromWorld, string toFile, bool isSaveFile)
		{
			if (fromWorld == null)
			{
				// A null world is rejected before any writer is created, so no file is touched.
				throw new FVException(Resource.NoWorldToSave);
			}

			var document = new XmlDocument();

			XmlWriterSettings settings = new XmlWriterSettings {Indent = true, IndentChars = "    ", Encoding = System.Text.Encoding.UTF8, ConformanceLevel = ConformanceLevel.Document};

			var memoryStream = new MemoryStream();
			// When saving to a file, memoryStream stays unused and empty.
			XmlWriter writer = isSaveFile ? XmlWriter.Create(toFile, settings) : XmlWriter.Create(memoryStream, settings);
			
			document.WriteContentTo(writer);

			//Create the root element 
			IDomainModel model = fromWorld.Model;
			// Only types that are both home types and persistent seed the output; elements of
			// other types are written only as children nested inside these.
			var homeTypes = model.ElementTypes.Where(elementType => elementType.IsHomeType && elementType.IsPersistent).ToList();

			// The root tag takes the model name, and its version attribute records the model
			// version.
			var rootElement = document.CreateElement(model.Name);

			rootElement.SetAttribute("version", model.Version);

			foreach (var homeType in homeTypes)
			{
				var homeElements = fromWorld.GetElements(homeType.Name);

				foreach (IDomainElement element in homeElements)
				{
					// Null entries and non-persistent elements are skipped, so they are not
					// present when the file is loaded again.
					if (element != null && element.IsPersistent)
                    {
                        rootElement.AppendChild(XmlWriteElement(document, element));                        
					}
				}
			}

			// The root is built with the XmlDocument but written directly to the writer; it is
			// never appended to the document itself.
			rootElement.WriteTo(writer);
			writer.Flush();
			// Closing flushes all output into the target, which must happen before ToArray below
			// reads the stream; with a file target it also releases the file.
			writer.Close();

		    if (isSaveFile)
		        return null;

		    return memoryStream.ToArray();
		}

        /// <summary>
        /// Parses the text written on save, for example "RGB(12,34,56)": characters before '(' are
        /// ignored, the first comma switches from red to green, the second from green to blue, and
        /// ')' stops collecting, which gives r "12", g "34" and b "56".
        /// </summary>
        private static Color ConvertToColor(IEnumerable<char> color)
        {
            string r = string.Empty;
            string g = string.Empty;
            string b = string.Empty;

            bool addToR = false;
            bool addToG = false;
            bool addToB = false;

            foreach (char ch in color)
            {
                if (ch == '(')
                {
                    addToR = true;
                }
                else if (addToR && ch == ',')
                {
                    addToR = false;
                    addToG = true;
                }
                else if (addToG && ch == ',')
                {
                    addToG = false;
                    addToB = true;
                }
                else if (ch == ')')
                {
                    addToB = false;
                }
                else
                {
                    if (addToR)
                    {
                        r += ch;
                    }

                    if (addToG)
                    {
                        g += ch;
                    }

                    if (addToB)
                    {
                        b += ch;
                    }
                }
            }

            // The three-argument FromArgb leaves alpha at 255; an empty or non-numeric component
            // makes Convert.ToInt32 throw, and a value outside 0 to 255 makes FromArgb throw.
            return Color.FromArgb(Convert.ToInt32(r), Convert.ToInt32(g), Convert.ToInt32(b));
        }

        /// <summary>
        /// Reuses the RGB parsing and copies the channels, alpha included, into a WPF brush colour.
        /// </summary>
        private static SolidColorBrush ConvertToSolidColorBrush(IEnumerable<char> color)
        {
            Color c = ConvertToColor(color);

            return new SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));
        }

		/// <summary>
		/// Read the attributes of the xml element and write the values to the appropriate fields of the element.
		/// </summary>
		/// <param name="element"></param>
		/// <param name="attributeCollection"></param>
		private static void XmlReadAttributes( IElement element, XmlAttributeCollection attributeCollection)
		{
			// First-pass reader for scalar values: each attribute other than key is looked up as a
			// field of the element's type, and only stateful non-reference fields are assigned,
			// with the conversion chosen by the field type name.
			IEntityType elementType = element.ElementType;
			foreach (XmlAttribute attribute in attributeCollection)
			{
				// The key attribute is the element's identity and was already used when the
				// element was created.
				if( attribute.Name != "key")
				{
					IField field = elementType.GetField( attribute.Name);
					// Reference fields also sit in attributes, as keys; they are left for
					// XmlReadAttributesRef in the second pass, when every target exists.
					if( field.IsStatefull && !field.FieldType.IsReference)
					{
						switch( field.FieldType.Name)
						{
							case "int" :
								element.Set( field.Name, (Convert.ToInt32 (attribute.Value)));
								break;
							case "int?" : 
								if(attribute.Value == null)
									element.Set( field.Name, (attribute.Value));
								else
									element.Set( field.Name, (Convert.ToInt32(attribute.Value)));									
								break;								
							case "decimal":
								if(attribute.Value == null) 								
									continue;								
								// Commas become dots so that either decimal mark parses under the
								// invariant culture; for example "3,5" and "3.5" both give 3.5.
								element.Set( field.Name, (decimal.Parse((attribute.Value.Replace(",",".")), CultureInfo.InvariantCulture))); 
								break;		
							case "decimal?" :
								if(attribute.Value == null)
									element.Set(field.Name,(attribute.Value));									
								else
									element.Set(field.Name,(decimal.Parse((attribute.Value.Replace(",",".")), CultureInfo.InvariantCulture)));
								break;															
							case "double":
								if(attribute.Value == null) 
									continue;																		
								element.Set( field.Name, (double.Parse((attribute.Value.Replace(",",".")), CultureInfo.InvariantCulture))); 
								break;
							case "double?" :
								if(attribute.Value == null)
									element.Set(field.Name, (attribute.Value));
								else
									element.Set(field.Name, (double.Parse((attribute.Value.Replace(",",".")), CultureInfo.InvariantCulture))); 
								break;															
							case "float" :									
								if(attribute.Value == null) 								
									continue;								
								element.Set( field.Name, float.Parse(attribute.Value.Replace(",","."), CultureInfo.InvariantCulture)); 
								break;
							case "intTime" : 
								element.Set( field.Name, (Convert.ToInt32 (attribute.Value)));
								break;
							case "string" :	
								element.Set( field.Name, attribute.Value); 
								break;
                            case "color":
							    // Colours and brushes are read from the RGB(r,g,b) text that
							    // XmlWriteFieldValue writes.
							    element.Set(field.Name, ConvertToColor(attribute.Value));
								break;
                            case "solidColorBrush":
                                element.Set(field.Name, ConvertToSolidColorBrush(attribute.Value));
							    break;
							case "date" : 
								// Parsed with the current culture from the yyyy/MM/dd text (with a
								// 24-hour time for dateTime) written on save.
							case "dateTime" :
								element.Set( field.Name, (Convert.ToDateTime (attribute.Value))); 
								break;
							case "bool":
								element.Set( field.Name, (Convert.ToBoolean (attribute.Value))); 
								break;
							default:
								if( field.IsStatefull && field.FieldType.IsEnum)
								{
									var en = (IEnum) field.FieldType;

									// Enums are stored by item name; the value of the matching
									// item is assigned, and a name with no match leaves the field
									// unchanged.
									foreach( IEnumItem eleman in en.EnumItems)
									{
										if( eleman.Name == attribute.Value)
										{
											element.Set<object>( field.Name, (eleman.Value));	
										}
									}
								}
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Read the attributes of the xml element and write the values to the appropriate fields of the element.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="element"></param>
		/// <param name="attributeCollection"></param>
		private static void XmlReadAttributesRef(IDomainWorld world, IElement element, XmlAttributeCollection attributeCollection)
		{
			// Second-pass reader: it uses only attributes of single-element, non-child reference
			// fields, resolving each value as a key through world.GetElement; all other attributes
			// were handled in the first pass.
			IElementType typeOfElement = element.ElementType;

			foreach (XmlAttribute attribute in attributeCollection)
			{
				if( attribute.Name != "key")
				{
					IField field = typeOfElement.GetField(attribute.Name);
					if (field.FieldType.IsReference && ((IReference)field.FieldType).IsElement && !((IReference)field.FieldType).IsChild)					
						element.Set( field.Name, world.GetElement(attribute.Value));
				}
			}
		}

		/// <summary>
		/// Read collection element from xml element.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="element"></param>
		/// <param name="nodeLocalRoot"></param>
	    /// <param name="isReadingOldModel"></param>
		private static void XmlReadCollection(IDomainWorld world, IElement element, XmlNode nodeLocalRoot, bool isReadingOldModel)
		{				
			// First-pass reader for a child field: each child node becomes a new element created
			// from its key and filled recursively, then it is either added to the collection or
			// stored as the value of a single-element reference.
			String key;
			IDomainElement childElement;

			foreach (XmlNode node in nodeLocalRoot)
			{
                // Each node reports a step of 1, and DoEvents lets a UI thread process pending
                // messages during long loads.
                if (ProgressChanged != null)
                {
                    ProgressChanged(null, new ProgressChangedEventArgs(1, null));
                    Application.DoEvents();
				}

                // Non-element nodes such as text have null Attributes and are skipped.
                if (node.Attributes != null)
                {
                    // The key is taken from the first attribute, which matches XmlWriteElement
                    // writing key before any field.
                    key = node.Attributes[0].Value;
                    childElement = world.CreateElement(key, isReadingOldModel);
                    XmlReadElement(world, childElement, node, isReadingOldModel);

					// The field named by the wrapper tag decides where the element goes:
					// collections and lists get AddElement, while a single-element reference is
					// set to the element looked up by the same key.
					if (!((IReference)element.ElementType.GetField(nodeLocalRoot.Name).FieldType).IsElement)
						element.AddElement(nodeLocalRoot.Name, childElement);
					else
						element.Set(nodeLocalRoot.Name,world.GetElement(key));
                }
			}
		}


		/// <summary>
		/// Read collection element reference from the xml element.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="element"></param>
		/// <param name="field"></param>
		/// <param name="nodeLocalRoot"></param>
		/// <param name="isChild"></param>
        /// <param name="isReadingOldModel"></param>
		private static void XmlReadCollectionRef(IDomainWorld world, IElement element, IField field, XmlNode nodeLocalRoot, bool isChild, bool isReadingOldModel)
		{				
			// Second-pass reader for a collection-like field: for non-child fields, the key of
			// each ref node is resolved and added; for child fields the elements already exist, so
			// their own references are resolved recursively instead.
			if (!isChild)
			{
				foreach (XmlNode node in nodeLocalRoot)
				{
                    if (ProgressChanged != null)
                    {
                        ProgressChanged(null, new ProgressChangedEventArgs(1, null));
                        Application.DoEvents();
                    }

                    if (node.Attributes != null)
                    {
                        // References are appended in file order, which is the order in which
                        // XmlWriteCollection wrote them.
                        element.AddElement(field.Name, world.GetElement(node.Attributes[0].Value));
                    }
				}
			}
			else
			{
				foreach (XmlNode node in nodeLocalRoot)
				{
                    if (ProgressChanged != null)
                    {
                        ProgressChanged(null, new ProgressChangedEventArgs(1, null));
                        Application.DoEvents();
                    }

                    if (node.Attributes != null)
                    {
                        string key = node.Attributes[0].Value;
                        // The child was created under this key in the first pass, so the lookup
                        // reaches the same element.
                        XmlReadElementRef(world, world.GetElement(key), node, isReadingOldModel);
                    }
				}
			}
		}


		/// <summary>
		/// 	Set the attributes of the element.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="element"></param>
		/// <param name="nodeLocalRoot"></param>
	    /// <param name="isReadingOldModel"></param>
		private static void XmlReadElement(IDomainWorld world, IElement element, XmlNode nodeLocalRoot, bool isReadingOldModel)
		{
			// First-pass element reader: it reads scalar attributes first, then each child tag,
			// whose name is a field name. Only multi-line strings and child collections or
			// references are handled here; everything else waits for the reference pass.
			IEntityType elementType = element.ElementType;

            if (nodeLocalRoot.Attributes != null)
            {
                XmlReadAttributes(element, nodeLocalRoot.Attributes);
            }

			foreach (XmlNode node in nodeLocalRoot.ChildNodes)
			{
                if (ProgressChanged != null)
                {
                    ProgressChanged(null, new ProgressChangedEventArgs(1, null));
                    Application.DoEvents();
                }

				var field = elementType.GetField(node.Name);
				switch (field.FieldType.Name)
				{
					case ("string"):
					{
						// Single-line strings were already read from attributes, so a tag with the
						// same name is ignored.
						if (((Dradetro.FieldValues.Base.FTString)field.FieldType).IsMultiLine == false)
						{
							continue;
						}
						// The tag's text becomes the value; if there are several text nodes, the
						// last one wins.
						foreach (XmlText xmlText in node)
						{
							element.Set<object>(node.Name, xmlText.Value);
						}
						break;
					}
					case ("collection"):
					{
						// Non-child collections hold only ref keys, which are resolved in the
						// second pass.
						if (((IReference)field.FieldType).IsChild == false)
						{
							continue;
						}
						XmlReadCollection(world, element, node,  isReadingOldModel);							
						break;
					}
					case ("list"):
					{
						if (((IReference)field.FieldType).IsChild == false)
						{
							continue;
						}
						XmlReadCollection(world, element, node, isReadingOldModel);							
						break;
					}
					case ("arrayList"):
					{
						if (((IReference)field.FieldType).IsChild == false)
							continue;							

						XmlReadCollection(world, element, node, isReadingOldModel);							
						break;
					}
					case ("reference"):
					{
						if (((IReference)field.FieldType).IsChild == true)
						{
							// A child reference is written as a wrapper tag holding one nested
							// element, so the collection reader handles it.
							XmlReadCollection(world, element, node, isReadingOldModel);
						}
						break;
					}
				}				
			}
		}

		/// <summary>
		/// Set the references for the element using the references in xml node.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="element"></param>
		/// <param name="nodeLocalRoot"></param>
	    /// <param name="isReadingOldModel"></param>
		private static void XmlReadElementRef(IDomainWorld world, IElement element, XmlNode nodeLocalRoot, bool isReadingOldModel)
		{
			// Mirrors XmlReadElement for the second pass: it reads reference attributes, then
			// every collection-like tag, child or not, so references inside nested children are
			// also reached.
			IEntityType elementType = element.ElementType;

            if (nodeLocalRoot.Attributes != null)
            {
                XmlReadAttributesRef(world, element, nodeLocalRoot.Attributes);
            }

			foreach (XmlNode node in nodeLocalRoot.ChildNodes)
			{
                if (ProgressChanged != null)
                {
                    ProgressChanged(null, new ProgressChangedEventArgs(1, null));
                    Application.DoEvents();
                }

				var field = elementType.GetField(node.Name);
				switch (field.FieldType.Name)
				{
					case ("collection"):
					{
						XmlReadCollectionRef(world, element, field, node, ((IReference)field.FieldType).IsChild, isReadingOldModel);
						break;
					}
					case ("list"):
					{
						XmlReadCollectionRef(world, element, field, node, ((IReference)field.FieldType).IsChild, isReadingOldModel);
						break;
					}
					case ("arrayList"):
					{
						XmlReadCollectionRef(world, element, field, node, ((IReference)field.FieldType).IsChild, isReadingOldModel);
						break;
					}
					case ("reference"):
					{
						if (((IReference)field.FieldType).IsChild == true)
						{
							XmlReadCollectionRef(world, element, field, node, true, isReadingOldModel);
						}
						break;
					}
				}
			}
		}


		/// <summary>
		/// Reads and sets the value of the elements that host most of the elements of the domain interface.
		/// </summary>
		/// <param name="world"></param>
		/// <param name="nodeLocalRoot"></param>
		/// <param name="readRef"></param>
	    /// <param name="isReadingOldModel"></param>
		private static void XmlReadHomeTypes(IDomainWorld world, XmlNode nodeLocalRoot, bool readRef, bool isReadingOldModel)
		{
			// Walks the root's direct children, the home elements. The readRef false pass creates
			// and fills each one from its key; the readRef true pass looks up the same keys and
			// resolves references.
			foreach (XmlNode node in nodeLocalRoot.ChildNodes)
			{
				if (readRef == false)
				{
				    if (node.Attributes != null)
				    {
				        String key = node.Attributes[0].Value;
				        var element = world.CreateElement(key, isReadingOldModel);
				        XmlReadElement(world, element, node, isReadingOldModel);
				    }
				}
				else
				{
                    if (node.Attributes != null)
                    {
                        String key = node.Attributes[0].Value;
                        // This relies on the first pass having created an element for every key.
                        IDomainElement element = world.GetElement(key);
                        XmlReadElementRef(world, element, node, isReadingOldModel);
                    }
				}
			}
		}

		/// <summary>
		/// Returns the node that represents all the children of a field.
		/// </summary>
		/// <param name="document"></param>
		/// <param name="element"></param>
		/// <param name="field"></param>
		/// <returns></returns>
		private static XmlNode XmlWriteCollection(XmlDocument document, IElement element, IField field)
		{
			// Produces a tag named after the field: child elements are written in full so they are
			// recreated on load, while non-child members are written only as empty ref tags with a
			// key attribute, resolved on load.
			var elemento = document.CreateElement(field.Name);

			var reference = (IReference) field.FieldType;

			foreach (IDomainElement el in element.GetElements(field.Name))
			{
				// The field's child flag, not the element, decides whether each member is nested
				// or referenced.
				if (reference.IsChild)
				{
					elemento.AppendChild(XmlWriteElement(document, el));
				}
				else
				{
					var refe = document.CreateElement("ref");
					refe.SetAttribute("key", el.GetKey());
					elemento.AppendChild(refe);
				}
			}
			return elemento;
		}

		/// <summary>
		/// Returns the xml node wiht the values of the element.
		/// </summary>
		/// <param name="document"></param>
		/// <param name="element"></param>
		/// <returns></returns>
		private static XmlNode XmlWriteElement(XmlDocument document, IDomainElement element)
		{
			// The key attribute is set before any field so readers can take it as the first
			// attribute; only fields that are both persistent and writable are saved.
			var elementNode = document.CreateElement(element.ElementType.Name);
			elementNode.SetAttribute("key", element.GetKey());

			foreach (IField field in element.ElementType.Fields)
			{
				if (field.IsPersistent && field.AllowWrite)
					XmlWriteFieldValue(document, elementNode, element, field);
			}
			return elementNode;
		}

		/// <summary>
		/// Sets the value of the field corresponding to an element child in xml document.
		/// </summary>
		/// <param name="document"></param>
		/// <param name="elementXML"></param>
		/// <param name="element"></param>
		/// <param name="field"></param>
		private static void XmlWriteFieldValue(XmlDocument document, XmlElement elementXML, IElement element, IField field)
		{
			// Chooses by field type name how a value is stored: scalar values set escalar and go
			// into one attribute at the end, while multi-line strings and collections become child
			// tags. A null value leaves valorS empty and empty text is never written, so on load
			// such a field is never assigned.
			var valor = element.Get<Object>(field.Name);

			var escalar = false;
			var valorS = string.Empty;
		    if (valor == null)
		    {
		        valorS = string.Empty;
		    }

		    switch (field.FieldType.Name)
			{
				case ("string"):
				{
					if (valor != null)
						valorS = (String)valor;

					// Single-line strings become attributes, and multi-line ones a child tag
					// holding the text.
					if (((Dradetro.FieldValues.Base.FTString)field.FieldType).IsMultiLine == false)
					{
						escalar = true;
						break;
					}
					if (valorS != string.Empty)
					{
						var xmlElement = document.CreateElement(field.Name);
						xmlElement.AppendChild(document.CreateTextNode(valorS));
						elementXML.AppendChild(xmlElement);
					}
					break;
				}
				case ("int"):
				case ("int?"):
				case ("intTime"):
				{
					escalar = true;
                    if (valor != null)
						valorS = valor.ToString();
					break;
				}
				case ("double"):
				case ("double?"):
				case ("decimal"):
				case ("decimal?"):
				case ("float"):
				{
					escalar = true;
                    // Commas become dots so the stored text does not depend on the culture; for
                    // example, 3.5 formatted as "3,5" under a comma culture is stored as "3.5".
                    if (valor != null)
						valorS = valor.ToString().Replace(',', '.');
					break;
				}
				case ("bool"):
				{
					escalar = true;
                    if (valor != null)
						valorS = valor.ToString();
					break;
				}
				case ("date"):
				{
					escalar = true;
					if (valor != null)
                    {
						var fecha = ((DateTime)valor);
						// In a custom format the slash stands for the current culture's date
						// separator, so the stored separator follows that culture.
						valorS = fecha.ToString("yyyy/MM/dd");
					}
					break;
				}
				case ("dateTime"):
				{
					escalar = true;
					if (valor != null)
					{
						var fecha = ((DateTime)valor);
						// "HH" is a 24-hour clock, so afternoon times keep their hour.
						valorS = fecha.ToString("yyyy/MM/dd HH:mm:ss");
					}
					break;
				}
				case ("color"):
				{
					escalar = true;
					if (valor != null)
					{
						Color c = ((Color)valor);
						// Only R, G and B are stored, so alpha is lost and reads back as 255.
						valorS = string.Format("RGB({0},{1},{2})", c.R, c.G, c.B);
					}
					break;
				}
				case ("solidColorBrush"):
				{
					escalar = true;
					if (valor != null)
					{
                        SolidColorBrush s = ((SolidColorBrush)valor);
                        valorS = string.Format("RGB({0},{1},{2})", s.Color.R, s.Color.G, s.Color.B);
					}
					break;
				}
				case ("reference"):
				{
					// A non-child reference stores only the target key as an attribute; a child
					// reference nests the full element through XmlWriteCollection.
					if (((IReference)field.FieldType).IsChild == false)
					{
						escalar = true;
						if (valor != null)
							valorS = ((IDomainElement)valor).GetKey();
                        break;
					}
					elementXML.AppendChild(XmlWriteCollection(document, element, field));					
					break;
				}
				case ("arrayList"):
				{
					elementXML.AppendChild(XmlWriteCollection(document, element, field));						
					break;
				}
				case ("collection"):
				{
					elementXML.AppendChild(XmlWriteCollection(document, element, field));
					break;
				}
				case ("list"):
				{
					elementXML.AppendChild(XmlWriteCollection(document, element, field));
					break;
				}
				default:
				{
					if (field.FieldType.IsEnum)
					{
						escalar = true;
						// Enums are stored by the name of the item found for the integer value.
						var en = (IEnum)field.FieldType;
						if (valor != null)
							valorS = en.GetItem((int)valor).Name;
						break;
					}
					// Any other type name has no XML form and stops the save.
					throw new FVException(Resource.UnknownFieldType);
				}
			}
			// Because empty text is skipped, null values and empty single-line strings produce no
			// attribute.
			if (escalar && valorS != string.Empty)
			{
				elementXML.SetAttribute(field.Name, valorS);
			}
		}

		/// <summary>
		/// Open the xml domain file
		/// </summary>
		/// <param name="toWorld">The world where the elements are created</param>
		/// <param name="fromFile">Full path name of the file to open</param>
		public static void OpenXML(IDomainWorld toWorld, string fromFile)
        {
			// Reads from the named file; a null buffer selects file mode.
			OpenXML(toWorld, fromFile, null);
        }

	    public static void OpenXML(IDomainWorld toWorld, byte[] buffer)                
        {
            // Reads from the bytes; the empty file name is ignored because the buffer is not null.
            OpenXML(toWorld, string.Empty, buffer);
        }

		/// <summary>
		/// Open the xml domain file
		/// </summary>
		/// <param name="toWorld">The world where the elements are created</param>
		/// <param name="fromFile">Full path name of the file to open</param>
		/// <param name="buffer">Buffer to open in place of the file specified in fromFile</param>
		public static void OpenXML(IDomainWorld toWorld, string fromFile, byte[] buffer)
		{
			// Reads without the old-model flag.
			OpenXML(toWorld, fromFile, buffer, false);
		}

        /// <summary>
        /// The full loader: elements are created in toWorld, and isReadingOldModel is passed on to
        /// every CreateElement call made while reading.
        /// </summary>
        public static void OpenXML(IDomainWorld toWorld, string fromFile, byte[] buffer, bool isReadingOldModel)
        {
            XmlReader reader = null;

		    try
		    {
		        var document = new XmlDocument();
				
                XmlReaderSettings settings = new XmlReaderSettings {IgnoreWhitespace = true, IgnoreComments = true, CheckCharacters = true, ValidationType = ValidationType.None};

                if (buffer == null)
                {
                    reader = XmlReader.Create(fromFile, settings);
                }
                else
                {
                    var memoryStream = new MemoryStream(buffer);
                    reader = XmlReader.Create(memoryStream, settings);
                }

				try
				{
                    // Any failure while parsing, including malformed XML, surfaces as an
                    // FVException with the invalid-format message.
                    document.Load(reader);
				}
                    // ReSharper disable EmptyGeneralCatchClause
				catch
                    // ReSharper restore EmptyGeneralCatchClause
				{
					throw new FVException(Resource.FileNotValidFormat);
				}

                // Only element nodes are processed, so the XML declaration and similar nodes are
                // skipped.
                foreach (XmlNode node in document.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        // Both passes cover the whole root because references may point to
                        // elements that appear later in the file; they can be resolved only after
                        // every element has been created.
                        XmlReadHomeTypes(toWorld, node, false, isReadingOldModel);
                        XmlReadHomeTypes(toWorld, node, true, isReadingOldModel);
                    }
                }

                // Reached only after both passes have succeeded.
                toWorld.ConfirmChanges(false);
            }
            catch (FVException)
		    {
		        // FVExceptions, including the invalid-format one from Load, pass through
		        // unchanged; any other failure is replaced by a generic Exception with a fixed
		        // message.
		        throw;
		    }
		    catch (Exception)
		    {
                throw new Exception("Cannot read the file.");
		    }
		    finally
		    {
		        // The reader is closed on success and failure alike; it is null only if it was
		        // never created.
		        if (reader != null) 
			        reader.Close();			
		    }
    }
	}
}
