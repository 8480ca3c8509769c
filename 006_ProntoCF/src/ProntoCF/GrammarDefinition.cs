using System;
using System.Collections.Generic;
using System.Xml;

namespace ProntoCF
{
    /// <summary>
    /// The class grammar of a CF image, read from a grammar file (Grammar.xml beside this
    /// assembly):
    /// <code>
    /// &lt;grammar&gt;
    ///   &lt;class id="151" name="cfUserRoot" base="cfObject"&gt;
    ///     &lt;attrib type="Pointer" name="cfActivities" /&gt;
    ///     &lt;attrib type="Pointer" name="cfLibraries" mask="2" /&gt;
    ///   &lt;/class&gt;
    /// &lt;/grammar&gt;
    /// </code>
    /// An attrib's type is one of the AttribDefinition type names, or the name of another class,
    /// which is then laid out inline (Composition); count repeats it and mask names the instance
    /// mask bits that must be set for it to be present. A class's base is laid out first
    /// (Ancestor). array="true" marks array classes. A class without an id can only be used as a
    /// base or a composition.
    /// </summary>
    class GrammarDefinition
    {
        private Dictionary<ushort, ClassDefinition> classesById = new Dictionary<ushort, ClassDefinition>();
        private Dictionary<string, ClassDefinition> classesByName = new Dictionary<string, ClassDefinition>();

        public GrammarDefinition(string fileName)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(fileName);
            XmlNodeList classNodes = xml.SelectNodes("/grammar/class");

            // All classes are named first, so an attrib may refer to a class defined further down.
            foreach (XmlElement classNode in classNodes)
            {
                string idText = classNode.GetAttribute("id");
                ushort classId = idText.Length > 0 ? ushort.Parse(idText) : (ushort)0;
                ClassDefinition.ClassType type = classNode.GetAttribute("array") == "true"
                    ? ClassDefinition.ClassType.Array : ClassDefinition.ClassType.FromGrammarFile;
                ClassDefinition classDef = new ClassDefinition(classNode.GetAttribute("name"), classId, type);
                classesByName.Add(classDef.Name, classDef);
                if (idText.Length > 0)
                {
                    classesById.Add(classId, classDef);
                }
            }

            foreach (XmlElement classNode in classNodes)
            {
                ClassDefinition classDef = classesByName[classNode.GetAttribute("name")];
                string baseName = classNode.GetAttribute("base");
                if (baseName.Length > 0)
                {
                    classDef.Add(new AttribDefinition(AttribDefinition.AttribTypes.Ancestor, baseName, FindClass(baseName), 1, 0));
                }
                foreach (XmlElement attribNode in classNode.SelectNodes("attrib"))
                {
                    string typeName = attribNode.GetAttribute("type");
                    AttribDefinition.AttribTypes attribType = AttribDefinition.FindType(typeName);
                    ClassDefinition refType = attribType == AttribDefinition.AttribTypes.Composition ? FindClass(typeName) : null;
                    string countText = attribNode.GetAttribute("count");
                    string maskText = attribNode.GetAttribute("mask");
                    byte mask = maskText.Length > 0 ? byte.Parse(maskText) : (byte)0;
                    classDef.Add(new AttribDefinition(attribType, attribNode.GetAttribute("name"), refType,
                        countText.Length > 0 ? int.Parse(countText) : 1, mask));
                    classDef.maxMask |= mask;
                }
            }
        }

        private ClassDefinition FindClass(string name)
        {
            ClassDefinition classDef;
            if (!classesByName.TryGetValue(name, out classDef))
            {
                throw new ApplicationException("Unknown class " + name + " in grammar");
            }
            return classDef;
        }

        /// <summary>
        /// The class with the given id, or null when the grammar has none.
        /// </summary>
        public ClassDefinition GetClass(ushort classId)
        {
            ClassDefinition classDef = null;
            classesById.TryGetValue(classId, out classDef);
            return classDef;
        }
    }
}
