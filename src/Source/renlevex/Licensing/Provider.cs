// Stand-in licensing provider: it makes and accepts no licence key, and grants only an
// Evaluation licence, in every context. No setting, key, date or switch lifts the evaluation.
using System;
using System.ComponentModel;

namespace Renlevex.Licensing
{
	/// <summary>
	/// The LicenseProvider that LicenseManager creates from the DateTimePicker's LicenseProvider attribute. It grants an Evaluation licence and nothing else.
	/// </summary>
	internal class Provider : LicenseProvider
	{
		/// <summary>
		/// Grants an Evaluation ComponentLicence for evaluation use only, whatever the context, type or instance.
		/// </summary>
		public override License GetLicense(LicenseContext aContext, Type aType, object aInstance, bool aAllowExceptions)
		{
			return new ComponentLicence(LicenceContext.Evaluation, "EVALUATION use only.");
		}
	}
}
