/*
 * Answers platform questions from Environment.OSVersion and from whether the Mono.Runtime type can
 * be found. Each property is evaluated again on every read, and nothing is cached.
 */
using System;

namespace TorleLix.Utilities;

public static class Platform
{
    /// <summary>
    /// determines if advanced graphical elements (i.e. icons) can be drawn
    /// </summary>
    public static bool GdiPlusSupport => Environment.OSVersion.Platform == PlatformID.Win32NT;

    /// <summary>
    /// determines if TorleLix is running on Mono
    /// </summary>
    public static bool RunningOnMono => Type.GetType("Mono.Runtime") != null;

    /// <summary>
    /// determines if Application can be redrawn
    /// </summary>
    public static bool ApplicationSkinSupport => !RunningOnMono;

    /// <summary>
    /// determines if Application can use the SAPI
    /// </summary>
    public static bool TextToSpeechSupport => !RunningOnMono;

    /// <summary>
    /// determines if the platform is recent enough (non-Windows or Windows newer than Vista)
    /// </summary>
    public static bool RecentPlatform
    {
        get
        {
            // Every non-Windows platform counts as recent.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return true;
            }

            var windows = Environment.OSVersion;
            // Major 6 covers Vista at 6.0, which gives false, while 6.1 and later give true; major
            // 10 passes the next check.
            if (windows.Version.Major == 6)
            {
                return windows.Version.Minor > 0;
            }

            return windows.Version.Major > 6;
        }
    }

    /// <summary>
    /// determines if Platform Support for Jumplist to heroimg in the taskbar
    /// </summary>
    public static bool JumplistSupport
    {
        get
        {
            // Same version test as RecentPlatform, except that non-Windows platforms always give
            // false.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }

            var windows = Environment.OSVersion;
            if (windows.Version.Major == 6)
            {
                return windows.Version.Minor > 0;
            }

            return windows.Version.Major > 6;
        }
    }

    /// <summary>
    /// True on every non-Windows platform and on Windows with major version 6 or higher.
    /// </summary>
    public static bool HttpsSupport =>
        Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major >= 6;

    /// <summary>
    /// Unlike HttpsSupport, this is false on every non-Windows platform.
    /// </summary>
    public static bool HttpsSupportForSFServers =>
        Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
}
