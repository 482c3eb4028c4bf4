/*
 * Adds the device model and the device name to a record through the Fill override.
 */
using UnityEngine;

public class FPSMemDataDevice : FPSMemDataAbstract
{
	protected override void Fill(FPSMemRecord record)
	{
		record.Add("deviceModel", SystemInfo.deviceModel);
		record.Add("deviceName", SystemInfo.deviceName);
	}
}
