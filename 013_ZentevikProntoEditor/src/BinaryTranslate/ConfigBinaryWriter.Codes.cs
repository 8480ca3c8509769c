namespace Zentevik.Pronto.Editor.BinaryTranslate
{
    public partial class ConfigBinaryWriter
    {
        /// <summary>
        /// Class codes of the CF objects, written in S_CFOBJECT.ObjectType and, for arrays, in
        /// S_CFARRAY.TypeOfData. The codes the writer also uses as plain numbers (100 strings,
        /// 105 action lists, 108 files, 151 the root, 175/176 keys, 202 PNG bitmaps, 403 pages,
        /// 404-406 activities, 407 devices, 501 buttons) are the same here. The writer names one
        /// code in several ways (TYPE_, CF_, CF_DT_, OBJECT_, RESOURCE_TYPE_): each name is here.
        /// </summary>
        public enum S_CFOBJECTTYPE
        {
            RESOURCE_TYPE_STRING = 100,
            CF_Array = 101,
            OBJECT_COMMENT = 104,
            TYPE_ACTIONLIST = 105,
            CF_FONT = 108,
            OBJECT_WIFI_TUNING = 111,
            TYPE_HARDKEY = 175,
            CF_DT_HARD_KEY = 175,
            TYPE_FIRMKEY = 176,
            OBJECT_BITMAP = 201,
            OBJECT_PNG_BITMAP = 202,
            CF_BITMAP = 202,
            CF_DT_BITMAP = 202,
            CF_DT_PAGE = 403,
            TYPE_MODULE = 404,
            CF_MODULE = 404,
            RESOURCE_TYPE_MEDIA_SERVER = 405,
            RESOURCE_TYPE_LIGHTING_LUTRON = 406,
            RESOURCE_TYPE_POWERSENSE = 356,
            CF_DEVICE = 407,
            TYPE_EXTENDER = 409,
            CF_EXTENDER = 409,
            OBJECT_PORT = 410,
            CF_PORT = 410,
            CF_DT_ITEM = 500,
            TYPE_BUTTON = 501
        }

        /// <summary>Codes of the special actions (S_CFSPECIALACTION.SpecialAction).</summary>
        public enum SpecialAction : uint
        {
            PageUp = 1,
            PageDown = 2,
            BrowseBackward = 3,
            BrowseForward = 4,
            ActivityHome = 5
        }

        /// <summary>Codes the power sense action writes, and the settings-dialog special action.</summary>
        public static class GlobalDefines
        {
            public const ushort CF_DT_ACT_POWERSENSEON = 356;
            public const ushort CF_DT_POWER_SENSE_ON = 357;
            public const uint ACTION_COMMAND_SETTING_DIALOG = 6;
        }

        /// <summary>Wi-Fi channels as the settings hold them (the channel number).</summary>
        public enum Channel
        {
            Channel1 = 1,
            Channel6 = 6,
            Channel11 = 11
        }

        /// <summary>Channel codes of a managed (infrastructure) network in the settings record.</summary>
        public enum NetworkSettingsChannel
        {
            NetworkChannel1 = 1,
            NetworkChannel6 = 2,
            NetworkChannel11 = 3
        }

        /// <summary>Kind of Wi-Fi secret in the settings record; 0 means none.</summary>
        public enum EncryptionType
        {
            TypeKey = 1,
            TypePhrase = 2
        }

        /// <summary>The dhcp byte of an IP configuration record.</summary>
        public enum IPConfigurationDhcp
        {
            SelectDhcp = 1
        }

        /// <summary>Extender subtype: the basic extender is written as Nexus, every other as Onyx.</summary>
        public enum S_EXTENDFLAGS : byte
        {
            EX_NEXUS = 0,
            EX_ONYX = 1
        }
    }
}
