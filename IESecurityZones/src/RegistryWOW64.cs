using System;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Opens a registry key in a chosen 32-bit or 64-bit view through RegistryKey.OpenBaseKey.
/// </summary>
internal class RegistryWOW64
{
    //reference: http://pinvoke.net/default.aspx/advapi32.RegOpenKeyEx
    [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
    private static extern int RegOpenKeyEx(
        IntPtr hKey,
        string subKey,
        int ulOptions,
        int samDesired,
        out IntPtr phkResult);

    public enum RegWow64Options
    {
        None = 0,
        KEY_WOW64_64KEY = 0x0100,
        KEY_WOW64_32KEY = 0x0200
    }

    enum RegistryRights
    {
        ReadKey = 131097,
        WriteKey = 131078
    }

    public static RegistryKey _openSubKey(RegistryKey parentKey, string subKeyName, bool writable, RegWow64Options options)
    {
        // A null parent gives null instead of throwing, so callers must check the result for null.
        if (parentKey == null)
            return null;

        int readOrWrite = (int)RegistryRights.ReadKey;
        if(writable) readOrWrite |= (int)RegistryRights.WriteKey;
        
        var os = Environment.OSVersion;
        // The WOW64 flag is dropped below major version 5 and on 5.0 (Windows 2000); from XP on it is
        // kept. Non-NT platforms keep the requested options.
        if (os.Platform == PlatformID.Win32NT)
        {
            if (os.Version.Major < 5) // Major 5 = XP OS
            {
                options = RegWow64Options.None;
            }
            else if (os.Version.Major == 5 && os.Version.Minor == 0) // 5.0 = Windows 2000.  WOW64-specific REG flags unavailable
            {
                options = RegWow64Options.None;
            }
        }

        // RegistryView has the same values as RegWow64Options. Opened for writing, a missing key is
        // created (Mono's registry starts without the Windows keys); opened to read, it comes back null.
        RegistryHive hive = parentKey.Name == Registry.LocalMachine.Name ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
        RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, (RegistryView)options);
        return writable ? baseKey.CreateSubKey(subKeyName) : baseKey.OpenSubKey(subKeyName);
    }

    static IntPtr _getRegistryKeyHandle(RegistryKey registryKey)
    {
        //has to be reflection, hkey is an internal field
        var k = typeof(RegistryKey);
        // This depends on the .NET Framework keeping the handle in a nonpublic field named hkey.
        // If there is no such field, f is null and GetValue throws.
        var f = k.GetField("hkey", BindingFlags.NonPublic | BindingFlags.Instance);
        var handle = (SafeHandle)f.GetValue(registryKey);
        var ip = handle.DangerousGetHandle();
        return ip;
    }

    static RegistryKey _pointerToRegistryKey(IntPtr hKey, bool writable, bool ownsHandle)
    {
        // Create a new Registry SafeHandles object using the 
        // Pointer that was just obtained
        const BindingFlags privCons = BindingFlags.Instance | BindingFlags.NonPublic;
        // Both nonpublic constructors must exist with exactly these parameter types. Otherwise
        // ctor or c is null and Invoke throws.
        Type safeRegistryHandleType = typeof(SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
        ConstructorInfo ctor = safeRegistryHandleType.GetConstructor(privCons, null,
            new[] { typeof(IntPtr), typeof(bool) }, null);
        var safeHandle = ctor.Invoke(new object[] { hKey, ownsHandle });

        // Create a new Registry Key using the Private Constructor     
        // with the Read/Write Subtree Access.
        var rk = typeof(RegistryKey);
        ConstructorInfo c = rk.GetConstructor(privCons, null, new[] { safeRegistryHandleType, typeof(bool) }, null);
        var registryKey = (RegistryKey)c.Invoke(new object[] { safeHandle, writable });
        return registryKey;
    }

}
