namespace DevExpress.ZenmeRix.WebProjectInfo
{
	/// <summary>
	/// Told when a reference is added to or removed from a web site.
	/// </summary>
	public interface IWebSiteProjectEngineEventsListener
	{
		void ReferenceAdded(WebSiteReferenceInfo reference);
		void ReferenceRemoved(WebSiteReferenceInfo reference);
	}
}
