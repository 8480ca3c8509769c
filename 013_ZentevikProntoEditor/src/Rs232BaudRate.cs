/*
 * Serial baud rates whose values equal the rate, so (int)BaudRate9600 is 9600; Invalid is -1.
 */
namespace Zentevik.Pronto.Editor
{
    public enum Rs232BaudRate
    {
        Invalid = -1,
        BaudRate2400 = 2400,
        BaudRate4800 = 4800,
        BaudRate9600 = 9600,
        BaudRate14400 = 14400,
        BaudRate19200 = 19200,
        BaudRate28800 = 28800,
        BaudRate31250 = 31250,
        BaudRate38400 = 38400,
        BaudRate57600 = 57600,
        BaudRate115200 = 115200
    }
}
