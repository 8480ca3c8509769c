/*
 * Contract for control panel settings: project name, time, language, volumes, display and
 * backlight timing, key behaviour and scroll area, with the Wi-Fi and Ethernet settings reached
 * through out parameters. Because it extends IXmlSerializable, an implementation supplies its own
 * ReadXml, WriteXml and GetSchema, and XmlSerializer calls that code instead of reflecting over
 * these properties.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Text;

namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfControlPanelSettings : IXmlSerializable
    {
        bool isProjectNameSet();
        string ProjectName { get; set; }
        ControlPanelTimeFormat TimeFormat { get; set; }
        ControlPanelTimeZone TimeZone { get; set; }
        bool DayLightSaving { get; set; }
        void GetWifiSettings(out ICfWifiSettings cfWifiSettings);
        void GetEthernetSettings(out ICfEthernetSettings cfEthernetSettings);
        ControlPanelLanguage Language { get; set; }
        bool PickupSensorState { get; set; }
        AnimationMode AnimationMode { get; set; }
        ControlPanelVolume GeneralVolume { get; set; }
        ControlPanelVolume ButtonVolume { get; set; }
        uint LCDTimeout { get; set; }
        byte LCDAutoDim { get; set; }
        ControlPanelBrightness LCDBrightness { get; set; }
        uint KeyBacklightTimeout { get; set; }
        KeyBehaviour FirmKeyBehaviour { get; set; }
        KeyBehaviour CursorKeyBehaviour { get; set; }
        Point ScrollAreaTop { get; set; }
        Point ScrollAreaBottom { get; set; }
    }
}
