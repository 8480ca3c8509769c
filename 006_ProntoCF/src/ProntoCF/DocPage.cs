/*
 * Builds a page node from a CF object item: the constructor reads the page's label, script name
 * and script out of the item's fields once, and the DocNode overrides below return those stored
 * values.
 */
namespace ProntoCF
{
    /// <summary>
    /// A page of an activity, with its label and its script.
    /// </summary>
    class DocPage : DocNode
    {
        private string titleLabel;
        private string scriptName;
        private string script;

        public DocPage(CFDocument doc, CFObjectItem objectItem)
            : base(doc, objectItem)
        {
            // Fields are matched by their grammar name and any other field is ignored; a field
            // that is missing leaves its value null, and a repeated field overwrites the earlier
            // one.
            foreach (CFObjectField field in objectItem.Fields)
            {
                string fieldName = field.AttribInfo.Name;
                if (fieldName.Equals("cfLabel"))
                {
                    // The field's 32-bit value is not the text itself; the document resolves it to
                    // the string.
                    titleLabel = doc.GetCFString(field.U32Value);
                }
                else if (fieldName.Equals("cfScriptName"))
                {
                    scriptName = doc.GetCFString(field.U32Value);
                }
                else if (fieldName.Equals("cfScript"))
                {
                    // The script goes through GetCFScript rather than GetCFString.
                    script = doc.GetCFScript(field.U32Value);
                }
            }
        }

        public override string TypeLabel
        {
            get { return "Page"; }
        }

        public override string TitleLabel
        {
            get { return titleLabel; }
        }

        public override string ScriptName
        {
            get { return scriptName; }
        }

        public override string Script
        {
            get { return script; }
        }
    }
}
