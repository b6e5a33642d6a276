/*
 * Computes an id of this machine that stays the same across starts: a SHA-256 hash over the
 * operating system's machine id (where one exists), the machine name, the processor count and the
 * OS architecture, written as a 36-character GUID.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace TorleLix.Utilities;

public static class HWID
{
    public static string getHWID()
    {
        var parts = new[]
        {
            getMachineId(),
            Environment.MachineName,
            Environment.ProcessorCount.ToString(),
            RuntimeInformation.OSArchitecture.ToString()
        };
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("|", parts)));
        return new Guid(hash.AsSpan(0, 16)).ToString();
    }

    /// <summary>
    /// The id the operating system keeps for this installation, or "" where none can be read.
    /// </summary>
    private static string getMachineId()
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
                return key?.GetValue("MachineGuid")?.ToString() ?? "";
            }

            foreach (var file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                if (File.Exists(file))
                    return File.ReadAllText(file).Trim();
            }
        }
        catch (Exception)
        {
            // Unreadable: the remaining properties still give a stable id.
        }
        return "";
    }
}
