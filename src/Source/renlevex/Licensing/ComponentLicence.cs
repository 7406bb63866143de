using System.ComponentModel;

namespace Renlevex.Licensing
{
	/// <summary>
	/// The licence that the Provider grants to a component: its context and the HTML summary shown in the licensing message.
	/// </summary>
	internal class ComponentLicence : License
	{
		private LicenceContext _Context;
		private string _HTMLSummary;

		/// <summary>
		/// Creates a licence for the given context, summarised by the given HTML.
		/// </summary>
		public ComponentLicence(LicenceContext aContext, string aHTMLSummary)
		{
			_Context = aContext;
			_HTMLSummary = aHTMLSummary;
		}

		/// <summary>
		/// Gets the context in which the licence was granted.
		/// </summary>
		public LicenceContext Context
		{
			get{ return _Context; }
		}

		/// <summary>
		/// Gets the HTML that summarises the licence, for the licensing message.
		/// </summary>
		public string HTMLSummary
		{
			get{ return _HTMLSummary; }
		}

		/// <summary>
		/// No licence key is made or held: always null.
		/// </summary>
		public override string LicenseKey
		{
			get{ return null; }
		}

		/// <summary>
		/// Releases the licence. It holds no resources.
		/// </summary>
		public override void Dispose()
		{
		}
	}
}
