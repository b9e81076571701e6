/*
 * Collects the IPv4 unicast addresses of all network interfaces as strings and skips every other
 * address family.
 */
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CommonLib.Net
{
	/// <summary>
	/// NetTools の概要の説明です。
	/// </summary>
	public class NetTools
	{
		/// <summary>
		/// このマシンのIPv4アドレスを文字列で返します。ループバックは最後に並べます。
		/// </summary>
		public ArrayList GetMyIpList()
		{
			ArrayList ar = new ArrayList();
			ArrayList loopback = new ArrayList();
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
				{
					if (ua.Address.AddressFamily != AddressFamily.InterNetwork)
						continue;
					if (IPAddress.IsLoopback(ua.Address))
						loopback.Add(ua.Address.ToString());
					else
						ar.Add(ua.Address.ToString());
				}
			}
			// Loopback addresses are gathered separately and appended here, so index 0 is a
			// non-loopback address whenever the machine has one.
			ar.AddRange(loopback);
			return ar;
		}
	}
}
