using Microsoft.Win32;
using System;

namespace EvteTo.ViewClient.Utilities;

internal class FIPS
{
    const String FIPS_reg_key = @"System\CurrentControlSet\Control\Lsa\FIPSAlgorithmPolicy";
    /// <summary>
    /// Tries the 32-bit registry view first, then the 64-bit one. True only when Enabled converts
    /// to 1. A missing value converts to 0, which gives false.
    /// </summary>
    public static Boolean Check_FIPS_On_System()
    {
        //Read the Windows Registry to determine if the machine is in FIPS mode or not
        //HKLM\system\currentcontrolset\control\lsa\fipsalgorithmpolicy\enabled=1
        RegistryKey resultRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(FIPS_reg_key)
                                ?? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(FIPS_reg_key);

        if (resultRegistry != null)
        {
            //Get the value
            var resultKey = resultRegistry.GetValue("Enabled");
            var resultValue = Convert.ToInt32(resultKey);
            if (resultValue == 1)
                return true;
        }

        return false;
    }
}
