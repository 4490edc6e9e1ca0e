using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// The files a test changes, in the host's folder (where the code looks: beside the running
/// program, which under dotnet test is the test host) or beside BelvaVik.dll. Disposing puts each
/// back as it was found, and deletes the ones that were not there.
/// </summary>
public sealed class HostFiles : IDisposable
{
    public static readonly string HostDir = Path.GetDirectoryName(Application.ExecutablePath);
    public static readonly string LibraryDir = Path.GetDirectoryName(typeof(BelvaVik.MainClass).Assembly.Location);

    private readonly Dictionary<string, byte[]> found = new Dictionary<string, byte[]>();

    public HostFiles(params string[] paths)
    {
        foreach (string path in paths)
        {
            Keep(path);
        }
    }

    private void Keep(string path)
    {
        if (!found.ContainsKey(path))
        {
            found[path] = File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }

    public static string Host(string name) => Path.Combine(HostDir, name);

    public static string Library(string name) => Path.Combine(LibraryDir, name);

    /// <summary>The Settings.ini shipped beside BelvaVik.dll, put beside the host as well.</summary>
    public HostFiles WithSettingsBesideHost()
    {
        Keep(Host("Settings.ini"));
        if (HostDir != LibraryDir)
        {
            File.Copy(Library("Settings.ini"), Host("Settings.ini"), true);
        }
        return this;
    }

    public void Dispose()
    {
        foreach (KeyValuePair<string, byte[]> file in found)
        {
            if (file.Value == null)
            {
                File.Delete(file.Key);
            }
            else
            {
                File.WriteAllBytes(file.Key, file.Value);
            }
        }
    }
}

/// <summary>
/// The registry keys a test changes under HKEY_CURRENT_USER (Mono's registry). Disposing puts
/// their values back as they were found, and deletes the keys that were not there.
/// </summary>
public sealed class KeptRegistry : IDisposable
{
    private readonly Dictionary<string, Dictionary<string, object>> found = new Dictionary<string, Dictionary<string, object>>();

    public KeptRegistry(params string[] keys)
    {
        foreach (string key in keys)
        {
            using (Microsoft.Win32.RegistryKey opened = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key))
            {
                Dictionary<string, object> values = null;
                if (opened != null)
                {
                    values = new Dictionary<string, object>();
                    foreach (string name in opened.GetValueNames())
                    {
                        values[name] = opened.GetValue(name);
                    }
                }
                found[key] = values;
            }
        }
    }

    public void Dispose()
    {
        foreach (KeyValuePair<string, Dictionary<string, object>> key in found)
        {
            if (key.Value == null)
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(key.Key, false);
                continue;
            }
            using (Microsoft.Win32.RegistryKey opened = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key.Key))
            {
                foreach (string name in opened.GetValueNames())
                {
                    opened.DeleteValue(name);
                }
                foreach (KeyValuePair<string, object> value in key.Value)
                {
                    opened.SetValue(value.Key, value.Value);
                }
            }
        }
    }
}
