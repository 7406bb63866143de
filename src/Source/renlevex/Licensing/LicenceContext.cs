/*
 * Lists five licence kinds stored as bytes, numbered Enterprise 0 through Application 4.
 */
namespace Renlevex.Licensing
{
	enum LicenceContext : byte
	{
		Enterprise,
		Evaluation,
		Developer,
		Server,
		Application
	}
}
