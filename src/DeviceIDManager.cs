using System;
using UnityEngine;

/// <summary>
/// The id of this device, sent as the account's uuid: made once and kept in PlayerPrefs.
/// </summary>
public static class DeviceIDManager
{
    private const string KEY_DEVICE_ID = "key_device_id";

    public static string GetDeviceID()
    {
        string deviceID = PlayerPrefs.GetString(KEY_DEVICE_ID, string.Empty);
        if (string.IsNullOrEmpty(deviceID))
        {
            deviceID = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(KEY_DEVICE_ID, deviceID);
            PlayerPrefs.Save();
        }
        return deviceID;
    }
}
