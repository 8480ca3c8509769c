/*
 * Builds an activity node from its object's fields. It resolves the array objects behind
 * cfHardKeys and cfPages into DocHardKey and DocPage children. It also decodes its script name,
 * script text and title label through the document. The document must therefore already hold every
 * item these pointers reach. Home and system flags are set after construction and take precedence
 * in TypeLabel.
 */
using System;
using System.Collections.Generic;

namespace ProntoCF
{
    class DocActivity : DocNode
    {
        public enum ActivityType
        {
            Plain,
            Special,
            Escient,
            Lutron,
            Imerge,
            MCE
        }

		/// <summary>
		/// Set only through the HomeActivity and SystemActivity setters; both default to false.
		/// </summary>
		private bool homeActivity;
		private bool systemActivity;
		private string titleLabel;
		private string scriptName;
		private string script;
		private List<DocPage> pages;
		private List<DocHardKey> hardKeys;

		/// <summary>
		/// A zero element pointer yields null, which the caller skips.
		/// </summary>
		private DocPage CreateChildPage(CFDocument doc, CFObjectField cfPointer)
		{
			DocPage page = null;
			uint pageAddress = cfPointer.U32Value;
			if (pageAddress != 0)
			{
				page = new DocPage(doc, (CFObjectItem)doc.Item(pageAddress));
			}
			return page;
		}

        private DocHardKey CreateChildHardKey(CFDocument doc, CFObjectField cfPointer)
		{
            DocHardKey hardKey = null;
			uint pageAddress = cfPointer.U32Value;
			if (pageAddress != 0)
			{
				hardKey = new DocHardKey(doc, (CFObjectItem)doc.Item(pageAddress));
			}
            return hardKey;
		}

        public DocActivity(CFDocument doc, CFObjectItem objectItem)
            : base(doc, objectItem)
        {
            pages = new List<DocPage>();
			hardKeys = new List<DocHardKey>();
			foreach (CFObjectField field in objectItem.Fields)
			{
				string fieldName = field.AttribInfo.Name;
				// cfHardKeys and cfPages point to array objects; only their "element" fields are
				// followed, each pointing to one child object.
				if (fieldName.Equals("cfHardKeys"))
				{
					uint hardKeysAddress = field.U32Value;
					if (hardKeysAddress != 0)
					{
						// A nonzero array pointer must resolve to an object item in the document
						// for this cast and the field scan to work.
						CFObjectItem cfHardKeyElements = (CFObjectItem)doc.Item(hardKeysAddress);
						foreach (CFObjectField cfElement in cfHardKeyElements.Fields)
						{
							if (cfElement.AttribInfo.Name.Equals("element"))
							{
								DocHardKey cfHardKey = CreateChildHardKey(doc, cfElement);
								if (cfHardKey != null)
								{
									hardKeys.Add(cfHardKey);
								}
							}
						}
					}
				}
				else if (fieldName.Equals("cfPages"))
				{
					uint pagesAddress = field.U32Value;
					if (pagesAddress != 0)
					{
						CFObjectItem cfPagesElements = (CFObjectItem)doc.Item(pagesAddress);
						foreach (CFObjectField cfElement in cfPagesElements.Fields)
						{
							if (cfElement.AttribInfo.Name.Equals("element"))
							{
								DocPage cfPage = CreateChildPage(doc, cfElement);
								if (cfPage != null)
								{
									pages.Add(cfPage);
								}
							}
						}
					}
				}
				else if (fieldName.Equals("cfScriptName"))
				{
					// Script names and labels are stored as CF string objects, and scripts as CF
					// script objects with a length.
					scriptName = doc.GetCFString(field.U32Value);
				}
				else if (fieldName.Equals("cfScript"))
				{
					script = doc.GetCFScript(field.U32Value);
				}
				else if (fieldName.Equals("cfLabel"))
				{
					titleLabel = doc.GetCFString(field.U32Value);
				}
			}

		}

        public override string TypeLabel
		{
            get
            {
                // The home flag is checked first, so an activity flagged as both home and system
                // is labelled "Home Activity".
                if (homeActivity)
                    return "Home Activity";
                if (systemActivity)
                    return "System Activity";

                switch (Type)
                {
                    case ActivityType.Escient:
                        return "Escient Activity";
                    case ActivityType.Lutron:
                        return "Lutron Activity";
                    case ActivityType.Imerge:
                        return "Imerge Activity";
                    case ActivityType.MCE:
                        return "Media Center Activity";
                    case ActivityType.Plain:
                        return "Activity";
                    default:
                        return "Special Activity";
                }
            }
        }

		public List<DocPage> Pages
		{
			get
			{
				return pages;
			}
		}

		public List<DocHardKey> HardKeys
		{
			get
			{
				return hardKeys;
			}
		}

        public ActivityType Type
        {
            get
            {
                // Only class ids 404, 405 and 406 map to distinct types; every other id falls back
                // to Special.
                switch (ClassId)
                {
                    case 404:
                        return ActivityType.Plain;
                    case 405:
                        return ActivityType.Special;
                    case 406:
                        return ActivityType.Lutron;
                    default:
                        return ActivityType.Special;
                }
            }
        }

        internal bool HomeActivity
        {
            set
            {
                this.homeActivity = value;
            }
        }

        internal bool SystemActivity
        {
            set
            {
                this.systemActivity = value;
            }
        }

        public override string ScriptName
        {
            get
            {
                return scriptName;
            }
        }

        public override string Script
        {
            get
            {
                return script;
            }
        }

        public override string TitleLabel
        {
            get
            {
                return titleLabel;
            }
        }
    }
}
