// Stand-in for the licence service, which is not here: it always answers "not internal".

namespace QuavaNex.VisualStudio.CATSCMBase
{
	public static class CatLicenseManager
	{
		public static bool IsInternal()
		{
			return false;
		}
	}
}
