/*
 * Builds the top of the document tree from a user-root object by following its pointer fields. The
 * home and system fields each become one flagged activity. The activity and library fields lead to
 * array objects whose elements become activities or libraries. Children are added in the order the
 * fields appear in the item, and all of the work is done in the constructor.
 */
namespace ProntoCF
{
    /// <summary>
    /// The root of a user configuration (class 151): its children are the home activity, the
    /// system activity, the other activities and the script libraries, in that order.
    /// </summary>
    class DocUserRoot : DocNode
    {
        public DocUserRoot(CFDocument doc, CFObjectItem objectItem)
            : base(doc, objectItem)
        {
            foreach (CFObjectField field in objectItem.Fields)
            {
                string fieldName = field.AttribInfo.Name;
                // Only pointer fields with a non-zero value are followed, so an empty slot such as
                // a cfHome of 0 adds no child at all.
                if (field.AttribInfo.AttribType != AttribDefinition.AttribTypes.Pointer || field.U32Value == 0)
                {
                    continue;
                }
                // The cast assumes the pointer leads to an object item, because its fields are
                // read below.
                CFObjectItem target = (CFObjectItem)doc.Item(field.U32Value);
                if (fieldName.Equals("cfHome"))
                {
                    // Home and system are ordinary activities; only the flag set right after
                    // construction marks them.
                    DocActivity home = new DocActivity(doc, target);
                    home.HomeActivity = true;
                    Children.Add(home);
                }
                else if (fieldName.Equals("cfSystem"))
                {
                    DocActivity system = new DocActivity(doc, target);
                    system.SystemActivity = true;
                    Children.Add(system);
                }
                else if (fieldName.Equals("cfActivities") || fieldName.Equals("cfLibraries"))
                {
                    // An array object: its "element" fields point at the activities or libraries.
                    foreach (CFObjectField element in target.Fields)
                    {
                        // Only non-zero element fields count, so empty array slots are skipped
                        // without leaving a gap among the children.
                        if (element.AttribInfo.Name.Equals("element") && element.U32Value != 0)
                        {
                            CFObjectItem item = (CFObjectItem)doc.Item(element.U32Value);
                            // One loop serves both arrays; the name of the outer field, not the
                            // element, decides whether each element becomes a library or an
                            // activity.
                            if (fieldName.Equals("cfLibraries"))
                            {
                                Children.Add(new DocLibrary(doc, item));
                            }
                            else
                            {
                                Children.Add(new DocActivity(doc, item));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fixed label that the debugger tree shows before the node's own label.
        /// </summary>
        public override string TypeLabel
        {
            get { return "User Root"; }
        }
    }
}
