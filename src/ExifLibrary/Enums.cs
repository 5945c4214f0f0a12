/*
 * Declares ushort-backed enums that give names to the numeric codes for color space, compression,
 * contrast and custom rendering.
 */
namespace ExifLibrary
{
    public enum ColorSpace : ushort
    {
        sRGB = 1,
        Uncalibrated = 4095
    }

    public enum Compression : ushort
    {
        Uncompressed = 1,
        JPEGCompression = 6
    }

    public enum Contrast : ushort
    {
        Normal = 0, Soft = 1, Hard = 2
    }

    public enum CustomRendered : ushort
    {
        NormalProcess = 0, CustomProcess = 1
    }
}
