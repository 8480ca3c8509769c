/*
 * Wraps a hard-key object and reads its KeyID byte and script pointer from the fields. ScriptName
 * maps the id to a fixed key name. DocNode.Label shows that name when the id has one, and
 * otherwise falls back to the type label "Hard Key".
 */
using System;

namespace ProntoCF
{
    /// <summary>
    /// A hard key
    /// </summary>
    class DocHardKey : DocNode
    {
        /// <summary>
        /// Stays 0 if no KeyID field is present, which maps to no script name.
        /// </summary>
        private byte keyId;
        private string script;

        public DocHardKey(CFDocument doc, CFObjectItem objectItem)
            : base(doc, objectItem)
        {
			foreach (CFObjectField field in objectItem.Fields)
			{
				string fieldName = field.AttribInfo.Name;
				if (fieldName.Equals("KeyID"))
				{
					keyId = field.U8Value;
				}
				else if (fieldName.Equals("cfScript"))
				{
					script = doc.GetCFScript(field.U32Value);
				}
			}

        }

        public override string TypeLabel
        {
            get
            {
                return "Hard Key";
            }
        }

        public override string ScriptName
        {
            get
            {
                // Example: KeyID 16 gives "PS_OK". Ids 0, 18–24, 26–29 and anything above 35 have
                // no name, so Label falls back to "Hard Key".
                switch (keyId)
                {
                    case 0:
                        return null;
                    case 1:
                        return "PS_BACKLIGHT";
                    case 2:
                        return "PS_PAGE_UP";
                    case 3:
                        return "PS_PAGE_DOWN";
                    case 4:
                        return "PS_FIRM1";
                    case 5:
                        return "PS_FIRM2";
                    case 6:
                        return "PS_FIRM3";
                    case 7:
                        return "PS_FIRM4";
                    case 8:
                        return "PS_VOLUME_UP";
                    case 9:
                        return "PS_VOLUME_DOWN";
                    case 10:
                        return "PS_CHANNEL_UP";
                    case 11:
                        return "PS_CHANNEL_DOWN";
                    case 12:
                        return "PS_CURSOR_UP";
                    case 13:
                        return "PS_CURSOR_DOWN";
                    case 14:
                        return "PS_CURSOR_LEFT";
                    case 15:
                        return "PS_CURSOR_RIGHT";
                    case 16:
                        return "PS_OK";
                    case 17:
                        return "PS_MUTE";
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                        return null;
                    case 25:
                        return "PS_HOME";
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                        return null;
                    case 30:
                        return "PS_FIRM5";
                    case 31:
                        return "PS_MENU";
                    case 32:
                        return "PS_GUIDE";
                    case 33:
                        return "PS_POWER";
                    case 34:
                        return "PS_INFO";
                    case 35:
                        return "PS_BACK";
                    default:
                        return null;
                }
            }
        }
        
		public override string Script
		{
			get
			{
				return script;
			}
		}
    }
}
