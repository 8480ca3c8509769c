/*
 * Writes parsed CF objects as XML. writeItem dispatches on item type. Objects become one element
 * named after their class, with one child element per field in field order; data items produce no
 * output. ItemAsString runs the same path into an in-memory string for display.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;

namespace ProntoCF
{
	/// <summary>
	/// write out a cf object according to its class def
	/// </summary>
	class CFXExporter
	{
		public static void writeCFObject(CFObjectItem cfObject, string itemTag, XmlWriter xmlWriter)
		{
			string className = cfObject.ClassInfo.Name;

			// The element name is the class name, so class names must be valid XML names or the
			// writer throws.
			xmlWriter.WriteStartElement(className);
            xmlWriter.WriteAttributeString("id", itemTag);

			foreach (CFObjectField cfField in cfObject.Fields)
			{
				xmlWriter.WriteStartElement(cfField.AttribInfo.Name);
				switch (cfField.AttribInfo.AttribType)
				{
					// Pointer-like fields write their Xref as an attribute before the text, since
					// XmlWriter accepts attributes only before element content. A field with no
					// value becomes an empty element.
					case AttribDefinition.AttribTypes.Pointer:
                        if (cfField.Xref != null)
                        {
                            xmlWriter.WriteAttributeString("xref", cfField.Xref);
                        }
                        if (cfField.Value != null)
                        {
                            xmlWriter.WriteString(cfField.ValueText);
                        }
						break;

                    case AttribDefinition.AttribTypes.DataPointer:
                        if (cfField.Xref != null)
                        {
                            xmlWriter.WriteAttributeString("dataXref", cfField.Xref);
                        }
                        if (cfField.Value != null)
                        {
                            xmlWriter.WriteString(cfField.ValueText);
                        }
                        break;

                    case AttribDefinition.AttribTypes.DataLenU16:
                    case AttribDefinition.AttribTypes.DataLenU32:
                        if (cfField.Xref != null)
                        {
                            xmlWriter.WriteAttributeString("dataXrefLen", cfField.Xref);
                        }
                        if (cfField.Value != null)
                        {
                            xmlWriter.WriteString(cfField.ValueText);
                        }
                        break;

                    // Composition fields get an empty element.
                    case AttribDefinition.AttribTypes.Composition:
                        break;

					// Other types always write ValueText, which is "(empty)" when the field has no
					// bytes.
					default:
						xmlWriter.WriteString(cfField.ValueText);
						break;
				}
				xmlWriter.WriteEndElement();
			}
			xmlWriter.WriteEndElement();


}

        public static void writeItem(CFItem cfItem, XmlWriter xmlWriter)
        {
            switch(cfItem.ItemType)
            {
                case CFItemType.Object:
                    writeCFObject((CFObjectItem)cfItem, cfItem.ItemTag, xmlWriter);
                    break;

                case CFItemType.Junk:
                    xmlWriter.WriteComment("Junk item");
                    break;

                case CFItemType.Gap:
                    xmlWriter.WriteComment("Gap");
                    break;

                    
                // Data items are skipped here.
                case CFItemType.Data:
                    break;


                // Any item type not listed above throws.
                default:
                    throw new ApplicationException("Unknown item type");
            }
        }

        public static string ItemAsString(CFItem cfItem)
        {
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = false;
            settings.NewLineOnAttributes = false;
            settings.Encoding = Encoding.UTF8;
            XmlWriter writer = XmlWriter.Create(builder, settings);
            writeItem(cfItem, writer);
            // Flush pushes buffered output into the StringBuilder before it is read.
            writer.Flush();
            return builder.ToString();
        }

		public CFXExporter()
		{
		}
	}
}
