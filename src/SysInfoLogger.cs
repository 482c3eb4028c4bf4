/*
 * Gathers hardware, graphics and device details from Unity's SystemInfo into one multi-line text
 * and logs it through the GlobalLogger singleton. It then logs a second message listing each mode
 * in Screen.resolutions. Nothing is stored, so each call reads the current values anew.
 */
using UnityEngine;

public static class SysInfoLogger
{
    public static void LogSysInfo()
    {
        // Placeholders {0} to {27} match the 28 arguments below by position, so adding or removing
        // a property means editing both the label line and the argument at the same index. An
        // argument list shorter than the highest placeholder makes string.Format throw a
        // FormatException.
        string sInfo = string.Format(
            "SystemInfo: " + "\n" +
            "operatingSystem = {0} " + "\n" +
            "processorType = {1} " + "\n" +
            "processorCount = {2} " + "\n" +
            "systemMemorySize = {3} " + "\n" +
            "graphicsMemorySize = {4} " + "\n" +
            "graphicsDeviceName = {5} " + "\n" +
            "graphicsDeviceVendor = {6} " + "\n" +
            "graphicsDeviceID = {7} " + "\n" +
            "graphicsDeviceVendorID = {8} " + "\n" +
            "graphicsDeviceVersion = {9} " + "\n" +
            "graphicsShaderLevel = {10} " + "\n" +
            "graphicsPixelFillrate = {11} " + "\n" +
            "supportsShadows = {12} " + "\n" +
            "supportsRenderTextures = {13} " + "\n" +
            "supportsImageEffects = {14} " + "\n" +
            "supports3DTextures = {15} " + "\n" +
            "supportsComputeShaders = {16} " + "\n" +
            "supportsInstancing = {17} " + "\n" +
            "supportedRenderTargetCount = {18} " + "\n" +
            "npotSupport = {19} " + "\n" +
            "deviceUniqueIdentifier = {20} " + "\n" +
            "deviceName = {21} " + "\n" +
            "deviceModel = {22} " + "\n" +
            "supportsAccelerometer = {23} " + "\n" +
            "supportsGyroscope = {24} " + "\n" +
            "supportsLocationService = {25} " + "\n" +
            "supportsVibration = {26} " + "\n" +
            "deviceType = {27} " + "\n",

            SystemInfo.operatingSystem,
            SystemInfo.processorType,
            SystemInfo.processorCount,
            SystemInfo.systemMemorySize,
            SystemInfo.graphicsMemorySize,
            SystemInfo.graphicsDeviceName,
            SystemInfo.graphicsDeviceVendor,
            SystemInfo.graphicsDeviceID,
            SystemInfo.graphicsDeviceVendorID,
            SystemInfo.graphicsDeviceVersion,
            SystemInfo.graphicsShaderLevel,
            SystemInfo.graphicsPixelFillrate,
            SystemInfo.supportsShadows,
            SystemInfo.supportsRenderTextures,
            SystemInfo.supportsImageEffects,
            SystemInfo.supports3DTextures,
            SystemInfo.supportsComputeShaders,
            SystemInfo.supportsInstancing,
            SystemInfo.supportedRenderTargetCount,
            SystemInfo.npotSupport,
            SystemInfo.deviceUniqueIdentifier,
            SystemInfo.deviceName,
            SystemInfo.deviceModel,
            SystemInfo.supportsAccelerometer,
            SystemInfo.supportsGyroscope,
            SystemInfo.supportsLocationService,
            SystemInfo.supportsVibration,
            SystemInfo.deviceType);

        LoggerSingleton<GlobalLogger>.Info(sInfo);

        string resString = "Resolutions:\n";

        // Each mode is appended as [width x height @ refresh] with no separator between entries,
        // e.g. two modes give "Resolutions:\n[1920x1080@60][1280x720@60]". An empty array leaves
        // only the header.
        foreach (Resolution r in Screen.resolutions)
        {
            resString += "[" + r.width + "x" + r.height + "@" + r.refreshRate + "]";
        }

        // The whole list goes out as one log entry, separate from the SystemInfo entry above.
        LoggerSingleton<GlobalLogger>.Info(resString);
    }
}
