// Stand-in for the Windows network-share connection (Mpr.dll): no share server here, the SMB path names a local folder.
namespace TReX
{
	public static class PinvokeWindowsNetworking
	{
		/// <summary>Would log on to the share; a local folder needs no log-on, so the copy just goes on.</summary>
		public static void connectToRemote(string remoteUNC, string username, string password)
		{
		}

		/// <summary>Would drop the share connection; there is none to drop.</summary>
		public static void disconnectRemote(string remoteUNC)
		{
		}
	}
}
