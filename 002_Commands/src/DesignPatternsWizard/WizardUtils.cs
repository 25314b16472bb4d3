/*
 * Exposes the wizard's stored options as static properties over Utils.GetSetting and
 * Utils.SetSetting, so each read goes to the registry and falls back to its default. It also
 * checks whether the current Windows user holds a role and whether a language provider's
 * registration is marked in use.
 */
using System.Linq;
using System.Security.Principal;
using Common;

namespace DesignPatternsWizard
{
	/// <summary>
	/// The wizard's settings (under Utils.AppHive) and checks.
	/// </summary>
	public static class WizardUtils
	{
		public static bool HasEscalatedPrivileges(WindowsBuiltInRole role)
		{
			using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
				return new WindowsPrincipal(identity).IsInRole(role);
		}

		public static bool ShowFiltersPanel
		{
			get { return Utils.GetSetting("ShowFiltersPanel", true); }
			set { Utils.SetSetting("ShowFiltersPanel", value); }
		}

		/// <summary>the columns shown in the patterns' grid</summary>
		public static ColumnsEnum Columns
		{
			// With nothing stored, the default ORs every ColumnsEnum value together, so every
			// column is shown.
			get { return (ColumnsEnum)Utils.GetSetting("Columns", (int)Utils.GetAllEnumValues<ColumnsEnum>().Aggregate((acc, col) => acc | col)); }
			set { Utils.SetSetting("Columns", (int)value); }
		}

		public static int DaysToCheckOnline
		{
			get { return Utils.GetSetting("DaysToCheckOnline", 7); }
			set { Utils.SetSetting("DaysToCheckOnline", value); }
		}

		public static bool IsProviderInUse(ILanguageProviderMetaData ilpmd)
		{
			var registration = Utils.LangProviderRegistration.GetLanguageProviderRegistration(ilpmd.ProviderName);
			// A provider with no registration for this VS year counts as not in use.
			return registration != null && registration.InUse;
		}
	}
}
