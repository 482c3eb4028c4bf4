using Zenmetor.Compatibility.Device;
using Zenmetor.Diagnostics;
using Zenmetor.Json;

namespace Services
{
	public class Compatibility : Service
	{
		public Compatibility()
		{}
		
		public bool CheckDeviceCompatibility()
		{	
			return true;
		}
	}
}
