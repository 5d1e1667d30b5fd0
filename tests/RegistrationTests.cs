/*
 * Checks the registration helpers against the real machine. They read the device code, refuse a
 * made-up serial, and read the key code and reg code from a product key under HKEY_LOCAL_MACHINE.
 * The registry test creates that key and deletes it again, which needs rights to write the machine
 * hive.
 */
using System;
using System.Text.RegularExpressions;
using DbUtilsModule;
using Microsoft.Win32;
using Xunit;

public class RegistrationTests
{
    [Fact]
    public void DeviceCodeIsReadAndEverySerialIsRefused()
    {
        string szDeviceCode = DbUtils.GetSerialHardDisk();

        Assert.Matches(new Regex("^[0-9a-f]{8}$"), szDeviceCode);
        // "KEY" and "REG" are not codes issued for this device, so registration is refused.
        Assert.False(DbUtils.CheckCallenorRegisterSoftware("DbUtilsTest", "KEY", szDeviceCode, "REG"));
    }

    [Fact]
    public void KeyCodeAndRegCodeComeFromTheProductKey()
    {
        string szKeyCode = null, szRegCode = null;
        // No key exists for this product name, so the call returns false.
        Assert.False(DbUtils.GetKeyCodeRegCode("DbUtilsNoProduct", ref szKeyCode, ref szRegCode));

        RegistryKey regKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Callenor\\Register\\DbUtilsTest");
        regKey.SetValue("KeyCode", "dummy-key");
        regKey.SetValue("RegCode", "dummy-reg");
        regKey.Close();
        try
        {
            Assert.True(DbUtils.GetKeyCodeRegCode("DbUtilsTest", ref szKeyCode, ref szRegCode));
        }
        finally
        {
            // The key is deleted in finally so that a failed assertion leaves nothing behind in
            // the machine hive.
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Callenor\\Register\\DbUtilsTest");
        }

        Assert.Equal("dummy-key", szKeyCode);
        Assert.Equal("dummy-reg", szRegCode);
    }
}
