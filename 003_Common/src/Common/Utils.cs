/*
 * Gathers static helpers that the other assemblies call. Typed settings live under HKCU at
 * AppHive: each property reads through GetSetting with its own default and writes through
 * SetSetting. An online version check downloads an XML document, remembers the version it read and
 * compares it with the entry assembly's major and minor. Further helpers cover per-provider
 * registration keys under the Plugins hive, message boxes marshalled to their owner's thread,
 * template argument substitution, and enum and attribute lookups. Settings and registrations open
 * a new registry key on every call and keep nothing in memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Common
{
    /// <summary>
    /// Helpers shared by the package, the wizard and the language providers:
    /// services, settings (HKCU\AppHive), language provider registration, messages and enum utilities.
    /// </summary>
    public static class Utils
    {
        #region VS
        /// <summary>
        /// AppHive holds the settings, and VSYear also names the per-provider subkey used by
        /// LangProviderRegistration.
        /// </summary>
        public const string AppHive = @"Software\DesignPatterns\VS2019";
        public const string VSVersion = "16.0";
        public const string VSYear = "2019";

        /// <summary>the running devenv</summary>
        public static string VSPath
        {
            // The first command-line argument is the running executable; GetFullPath makes it
            // absolute when the process was started with a relative path.
            get { return Path.GetFullPath(Environment.GetCommandLineArgs()[0]); }
        }
        #endregion

        #region IServiceProvider
        public static T GetAsService<T>(this IServiceProvider isp) where T : class
        {
            // A null provider, or a service that is not a T, gives null instead of throwing.
            return isp == null ? null : isp.GetService(typeof(T)) as T;
        }
        #endregion

        #region Settings
        public static T GetSetting<T>(string name, T defaultValue)
        {
            // OpenSubKey returns null while the hive has never been written, and that case yields
            // the default just like a missing value.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AppHive))
            {
                object val = key == null ? null : key.GetValue(name);
                if (val == null)
                {
                    return defaultValue;
                }
                try
                {
                    // Registry values come back as int, string and so on; ChangeType converts them
                    // with the invariant culture, so a stored DWORD 1 becomes true for a bool
                    // setting and the text written by LastOnlineCheck parses back to a DateTime
                    // whatever the user's locale.
                    return (T)Convert.ChangeType(val, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    // A value that cannot be converted, such as text in an int setting, is logged
                    // as a warning and replaced by the default, so a damaged setting never stops
                    // the caller.
                    Logging.Instance.Log((int)LogOption.WARNING, "Setting {0} has the invalid value '{1}': {2}", name, val, ex.Message);
                    return defaultValue;
                }
            }
        }

        public static void SetSetting(string name, object value)
        {
            // CreateSubKey opens the hive for writing and creates it the first time.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AppHive))
            {
                if (value is bool)
                {
                    // Booleans are stored as 1 or 0, which GetSetting turns back into a bool;
                    // other values are written as given, and SetValue picks the registry kind from
                    // the runtime type, an int as a DWORD and a string as text.
                    value = (bool)value ? 1 : 0;
                }
                key.SetValue(name, value);
            }
        }

        public static bool AddPatternDescrition
        {
            get { return GetSetting("AddPatternDescrition", true); }
            set { SetSetting("AddPatternDescrition", value); }
        }

        public static bool HideOnlineLink
        {
            get { return GetSetting("HideOnlineLink", false); }
            set { SetSetting("HideOnlineLink", value); }
        }

        public static bool CollapseHeaders
        {
            get { return GetSetting("CollapseHeaders", true); }
            set { SetSetting("CollapseHeaders", value); }
        }

        public static bool StartExpanded
        {
            get { return GetSetting("StartExpanded", false); }
            set { SetSetting("StartExpanded", value); }
        }

        public static bool SortPatternsOnLoad
        {
            get { return GetSetting("SortPatternsOnLoad", true); }
            set { SetSetting("SortPatternsOnLoad", value); }
        }

        /// <summary>0 none, 1 external browser, 2 IDE</summary>
        public static int OnlineResourcesDestination
        {
            get { return GetSetting("OnlineResourcesDestination", 0); }
            set { SetSetting("OnlineResourcesDestination", value); }
        }

        /// <summary>1 browser, 2 IDE</summary>
        public static int OnlineSearchDestination
        {
            get { return GetSetting("OnlineSearchDestination", 1); }
            set { SetSetting("OnlineSearchDestination", value); }
        }

        public static DateTime LastOnlineCheck
        {
            get { return GetSetting("LastOnlineCheck", DateTime.MinValue); }
            // Written in the sortable "s" format with the invariant culture, so the getter's
            // ChangeType can parse it back.
            set { SetSetting("LastOnlineCheck", value.ToString("s", CultureInfo.InvariantCulture)); }
        }

        /// <summary>"9.9" while never checked</summary>
        public static string LastOnlineVer
        {
            get { return GetSetting("LastOnlineVer", "9.9"); }
            set { SetSetting("LastOnlineVer", value); }
        }
        #endregion

        #region Online version
        /// <summary>
        /// Reads the latest version and its download address from the document at the UpdateUrl setting
        /// (&lt;LatestVersion Version="x.y" Url="..."/&gt;) and remembers the version as LastOnlineVer.
        /// </summary>
        public static bool NewOnlineVersionExists(out string url, out float version)
        {
            url = null;
            version = 0.0f;
            // With no UpdateUrl setting there is no check and no download at all.
            string updateUrl = GetSetting<string>("UpdateUrl", null);
            if (string.IsNullOrEmpty(updateUrl))
            {
                return false;
            }
            try
            {
                using (WebClient client = new WebClient())
                {
                    // The root element of the downloaded text is read directly; a missing Version
                    // attribute throws and is caught below, while a missing Url attribute leaves
                    // url null through the explicit string cast.
                    XElement latest = XElement.Parse(client.DownloadString(updateUrl));
                    version = float.Parse(latest.Attribute("Version").Value, CultureInfo.InvariantCulture);
                    url = (string)latest.Attribute("Url");
                }
                // Stored before the comparison, so LastOnlineVer follows every version that was
                // read successfully, even one that is not newer.
                LastOnlineVer = version.ToString(CultureInfo.InvariantCulture);
                return IsNewerThanCurrent(version);
            }
            catch (Exception ex)
            {
                // Any download, parse or comparison failure is logged and reported as no new
                // version; the out values keep whatever was assigned before the failure, for
                // example 0 and null when the download itself fails.
                Logging.Instance.Log((int)LogOption.WARNING, "Can't read the online version from '{0}': {1}", updateUrl, ex.Message);
                return false;
            }
        }

        public static bool IsNewerThanCurrent(float version)
        {
            // Only Major and Minor of the entry assembly's version take part in the comparison.
            Version current = MEFController.Instance.DPEntryAssembly.GetName().Version;
            string[] online = version.ToString(CultureInfo.InvariantCulture).Split('.');
            // Both sides become major*100+minor: the float 1.1 prints as "1.1", giving 1*100+1 =
            // 101, against 101 for an installed 1.1, so it is not newer, while 1.2 gives 102 and
            // is; a whole number such as 2 prints as "2" and counts minor 0.
            return int.Parse(online[0]) * 100 + (online.Length > 1 ? int.Parse(online[1]) : 0) > current.Major * 100 + current.Minor;
        }
        #endregion

        #region Language providers' registration
        /// <summary>
        /// The registrations that BaseLanguageProvider.CommonLPRegistration writes:
        /// HKCU\Software\DesignPatterns\Plugins\{ProviderName}\VS{VSYear} with InUse and Location.
        /// </summary>
        public static class LangProviderRegistration
        {
            /// <summary>
            /// Each provider has its own key under this hive, with one subkey per VS year holding
            /// its values.
            /// </summary>
            private const string PluginsHive = @"Software\DesignPatterns\Plugins";

            public static string[] GetRegisteredLPNames()
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(PluginsHive))
                {
                    // Null while the Plugins hive is absent; otherwise only provider names with a
                    // subkey for this VS year are returned, so a provider registered only for
                    // other years is left out.
                    return rk == null ? null : rk.GetSubKeyNames().Where(n => GetLanguageProviderRegistration(n) != null).ToArray();
                }
            }

            public static ILangProviderRegistration GetLanguageProviderRegistration(string lpName)
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(VSNode(lpName)))
                {
                    // A registration exists exactly when this year's subkey exists; Location is
                    // null if that value is missing or is not a string.
                    return rk == null ? null : new Registration(lpName, rk.GetValue("Location") as string);
                }
            }

            public static bool UnregisterLanguageProvider(ILanguageProviderMetaData ilpmd)
            {
                ILangProviderRegistration registration = ilpmd == null ? null : GetLanguageProviderRegistration(ilpmd.ProviderName);
                // False for null metadata or a missing registration, otherwise whatever Purge
                // reports.
                return registration != null && registration.Purge();
            }

            private static string VSNode(string lpName)
            {
                // For example, "Default VB" maps to Software\DesignPatterns\Plugins\Default
                // VB\VS2019.
                return PluginsHive + "\\" + lpName + "\\VS" + VSYear;
            }

            private sealed class Registration : ILangProviderRegistration
            {
                internal Registration(string lpName, string location)
                {
                    CodeLangProviderName = lpName;
                    Location = location;
                }

                public string Location { get; private set; }

                public string CodeLangProviderName { get; private set; }

                public bool InUse
                {
                    get
                    {
                        // Read from the registry on every access, never cached, so a change made
                        // through another Registration object shows at once; a missing key or
                        // value counts as not in use.
                        using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(VSNode(CodeLangProviderName)))
                        {
                            return rk != null && Convert.ToInt32(rk.GetValue("InUse", 0)) != 0;
                        }
                    }
                    set
                    {
                        // CreateSubKey re-creates the key if it is gone, so setting InUse after a
                        // purge brings back a registration holding only InUse.
                        using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(VSNode(CodeLangProviderName)))
                        {
                            rk.SetValue("InUse", value ? 1 : 0, RegistryValueKind.DWord);
                        }
                    }
                }

                /// <summary>removes this VS version's registration, and the provider's key once no version is left</summary>
                public bool Purge()
                {
                    string lpKey = PluginsHive + "\\" + CodeLangProviderName;
                    bool bEmpty;
                    // Opened writable because this year's subkey is deleted through it.
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(lpKey, true))
                    {
                        if (rk == null)
                        {
                            return false;
                        }
                        // The false argument makes a subkey that is already missing no error.
                        rk.DeleteSubKeyTree("VS" + VSYear, false);
                        // The count is taken while the key is still open, and the provider's own
                        // key is deleted only after it has been closed; values stored directly on
                        // it do not count as content.
                        bEmpty = rk.SubKeyCount == 0;
                    }
                    if (bEmpty)
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(lpKey, false);
                    }
                    Logging.Instance.Log((int)LogOption.INFORM, "Unregistered the language provider {0}", CodeLangProviderName);
                    // True even when this year's subkey was already gone, provided the provider's
                    // key existed.
                    return true;
                }
            }
        }
        #endregion

        #region Messages
        /// <summary>shows the message on the owner's UI thread</summary>
        public static DialogResult ShowMessageBox(IWin32Window owner, string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            Control ctrl = owner as Control;
            // Invoke runs the box on the thread that created the control and blocks the caller
            // until it closes, passing its result back; an owner that is not a Control, or a call
            // already on the UI thread, shows the box directly.
            if (ctrl != null && ctrl.InvokeRequired)
            {
                return (DialogResult)ctrl.Invoke(new Func<DialogResult>(() => MessageBox.Show(owner, text, caption, buttons, icon)));
            }
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult ShowModalDlg(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Form.ActiveForm is null when no form of this application is active, and the box then
            // has no owner.
            return MessageBox.Show(Form.ActiveForm, text, caption, buttons, icon);
        }
        #endregion

        #region Templates
        public static T Attr2Enum<T>(this XElement el, string attrName, T defaultValue) where T : struct
        {
            XAttribute attr = el == null ? null : el.Attribute(attrName);
            T result;
            // The name is matched without regard to case; a null element, a missing attribute or a
            // name that does not parse gives the default.
            return attr != null && Enum.TryParse(attr.Value, true, out result) ? result : defaultValue;
        }

        /// <summary>the file template's content with every $ArgumentName$ replaced by the argument's value</summary>
        public static string ExecuteArgSubstitution(ITemplateFile itf, IEnumerable<ITemplateArgument> args)
        {
            string content = itf.FileTemplateContent;
            if (content == null || args == null)
            {
                // With no content or no arguments the content comes back unchanged, null included.
                return content;
            }
            foreach (ITemplateArgument ita in args)
            {
                // Each argument replaces every occurrence of its $Name$, matched with case, so
                // "$ClassName$" with the value AppLogger becomes AppLogger; a placeholder with no
                // matching argument stays in the text, and a null Value removes it.
                content = content.Replace("$" + ita.ArgumentName + "$", ita.Value);
            }
            return content;
        }

        public static void RemoveReadOnlyAttribute(DirectoryInfo di, SearchOption so)
        {
            foreach (FileInfo fi in di.GetFiles("*", so))
            {
                // Clears only the read-only flag and keeps the other attributes; directories
                // themselves are left as they are.
                fi.Attributes &= ~FileAttributes.ReadOnly;
            }
        }
        #endregion

        #region Enums & attributes
        public static IEnumerable<T> GetAllEnumValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>the single flags that are set in the value</summary>
        public static IEnumerable<T> GetSpecificAllFlags<T>(T flags) where T : struct
        {
            // Converts the enum's underlying value so it can be masked bit by bit.
            ulong lflags = Convert.ToUInt64(flags);
            return GetAllEnumValues<T>().Where(f =>
            {
                ulong lf = Convert.ToUInt64(f);
                // A member counts only if it is nonzero, has a single bit set (lf & (lf-1) == 0)
                // and is fully set in flags: for flags 6 with members 2, 4 and 6, only 2 and 4 are
                // returned, since 6 is a combination and 0 is never returned.
                return lf != 0 && (lf & (lf - 1)) == 0 && (lflags & lf) == lf;
            });
        }

        public static string GetDescription(this Enum value)
        {
            // A value that is not one named member, such as a combination of flags, has no field
            // and falls back to ToString.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute da = fi == null ? null : fi.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return da == null ? value.ToString() : da.Description;
        }

        public static T GetAssemblyAttribute<T>(Assembly asm) where T : Attribute
        {
            // Only attributes declared on the assembly itself are searched; the first is returned,
            // or null when there is none.
            return asm.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
        }
        #endregion
    }
}
